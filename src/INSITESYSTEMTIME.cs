namespace Elneto.Utilities
{
	/// <summary>
	/// API structure for GetLocalTime & SetLocalTime calls
	/// </summary>
	public struct INSITESYSTEMTIME
	{
		/// <summary>
		/// Field order and 16-bit sizes must stay as they are to match the native SYSTEMTIME
		/// layout.
		/// </summary>
		public short wYear;
		public short wMonth;
		public short wDayOfWeek;
		public short wDay;
		public short wHour;
		public short wMinute;
		public short wSecond;
		public short wMilliseconds;
	}
}
