/*
 * Declares Windows hook interop types: an EVENTMSG struct, a HookType enum of standard hook ids,
 * and an internal interface that installs, removes and routes a hook's events.
 */
using System;
using System.Runtime.InteropServices;

namespace libAdaptiveUIWPF.Helpers
{
	/// <summary>
	/// Sequential layout keeps the field order for marshalling to the native record.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct EVENTMSG
	{
		public UInt32 message;
		public UInt32 paramL;
		public UInt32 paramH;
		public UInt32 time;
		public IntPtr hWnd;
	}


	public delegate void HookEventHandler(HookEventArgs e);

	public enum HookType : int
	{
		WH_MSGFILTER = -1,
		WH_JOURNALRECORD = 0,
		WH_JOURNALPLAYBACK = 1,
		WH_KEYBOARD = 2,
		WH_GETMESSAGE = 3,
		WH_CALLWNDPROC = 4,
		WH_CBT = 5,
		WH_SYSMSGFILTER = 6,
		WH_MOUSE = 7,
		WH_DEBUG = 9,
		WH_SHELL = 10,
		WH_FOREGROUNDIDLE = 11,
		WH_CALLWNDPROCRET = 12,
		WH_KEYBOARD_LL = 13,
		WH_MOUSE_LL = 14,
	}

	interface IHostPopupHook
	{
		void UninstallHook();
		void InstallHook();
		void SetEventHandler(HookEventHandler eventHandler);
	}
}
