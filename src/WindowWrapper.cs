using System.Windows.Forms;

namespace Elneto.Utilities
{
	/// <summary>
	/// Lets a raw Win32 handle serve as the owner passed to ShowDialog or MessageBox.Show, which
	/// accept any IWin32Window.
	/// </summary>
	public class WindowWrapper : IWin32Window
	{
		#region Private Data Members

		private nint _hwnd;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor - Beaware that the winod handle is not an .NET Window but an Win32 Handle
		/// </summary>
		/// <param name="handle">Win32 Handle (can be retrieved using Process.MainWindowHandle)</param>
		public WindowWrapper(nint handle)
		{
			_hwnd = handle;
		}

		#endregion

		#region IWin32Window Interface Implementation

		/// <summary>
		/// Window's Win32 Handle
		/// </summary>
		public nint Handle
		{
			get { return _hwnd; }
		}

		#endregion
	}
}
