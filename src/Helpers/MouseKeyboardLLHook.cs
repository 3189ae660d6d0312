/*
 * Declares native point and low-level mouse hook structs, both sequentially laid out, plus Windows
 * key and mouse message codes.
 */
using System;
using System.Runtime.InteropServices;

namespace libAdaptiveUIWPF.Helpers
{
	[StructLayout(LayoutKind.Sequential)]
	public struct INTPOINT
	{
		public Int32 x;
		public Int32 y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct MOUSELLHOOKSTRUCT
	{
		public INTPOINT pt;
		public UInt32 mouseData;
		public UInt32 flags;
		public UInt32 time;
		/// <summary>
		/// Because this field is an IntPtr, the struct's size differs between 32-bit and 64-bit
		/// processes.
		/// </summary>
		public IntPtr dwExtraInfo;
	}

	public enum KeyBoardMessages : int
	{
		WM_KEYDOWN = 0x0100,
		WM_KEYUP = 0x0101,
	}

	public enum MouseMessages : int
	{
		WM_MOUSEMOVE = 0x0200,
		WM_LBUTTONDOWN = 0x0201,
		WM_LBUTTONUP = 0x0202,
		WM_RBUTTONDOWN = 0x0204,
		WM_RBUTTONUP = 0x0205,
	}
}
