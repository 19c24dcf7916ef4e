/*
 * Declares the COM message filter interface under its fixed interface ID, so managed code can
 * supply callbacks that COM uses for incoming, rejected and pending cross-process calls.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elneto.Utilities
{
	/// <summary>
	/// COM message filter interface used to handle rejected and pending cross-process calls
	/// </summary>
	[ComImport]
	[Guid("00000016-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IOleMessageFilter
	{
		/// <summary>
		/// PreserveSig makes each method hand back its raw integer result code, rather than turning
		/// failure codes into exceptions.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int HandleInComingCall(int dwCallType, nint hTaskCaller, int dwTickCount, nint lpInterfaceInfo);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int RetryRejectedCall(nint hTaskCallee, int dwTickCount, int dwRejectType);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int MessagePending(nint hTaskCallee, int dwTickCount, int dwPendingType);
	}
}
