/*
 * Wraps a Win32 hook installed with SetWindowsHookEx. The constructor fixes the hook type,
 * callback and scope. InstallHook and UninstallHook register and remove the hook, guarded by the
 * installed flag. The default callback, CoreHookProc, raises HookInvoked for each notification and
 * then passes the notification to the next hook in the chain.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;


namespace libAdaptiveUIWPF.Helpers
{
	class DotNetWindowsHookBase
	{
		public delegate Int32 HookProc(Int32 code, IntPtr wParam, IntPtr lParam);
		protected IntPtr _hHook = IntPtr.Zero;

		[DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		protected static extern IntPtr SetWindowsHookEx(HookType code, HookProc func, IntPtr hInstance, Int32 threadID);

		[DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		protected static extern Int32 UnhookWindowsHookEx(IntPtr hHook);

		[DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		protected static extern Int32 CallNextHookEx(IntPtr hHook, Int32 code, IntPtr wParam, IntPtr lParam);

		[DllImport("kernel32.dll")]
		protected static extern Int32 GetCurrentThreadId();

		/// <summary>
		/// The field keeps the delegate given to native code reachable while this object lives, so
		/// it is not collected while Windows can still call it.
		/// </summary>
		protected DotNetWindowsHookBase.HookProc _filterFunc;
		protected HookType _hookType;
		protected bool _isGlobal;
		protected bool _installed;

		public event HookEventHandler HookInvoked;

		protected void OnHookInvoked(HookEventArgs e)
		{
			if (HookInvoked != null)
				HookInvoked(e);
		}

		public DotNetWindowsHookBase(HookType hook, bool isGlobal)
		{
			_hookType = hook;
			_filterFunc = new HookProc(CoreHookProc);

			SetScope(hook, isGlobal);
		}

		public DotNetWindowsHookBase(HookType hook, HookProc func, bool isGlobal)
		{
			_hookType = hook;
			_filterFunc = func;

			SetScope(hook, isGlobal);
		}

		/// <summary>
		/// Negative codes are passed straight on without processing. Other codes raise HookInvoked
		/// first, and the chain call always follows so later hooks still see the message.
		/// </summary>
		public Int32 CoreHookProc(Int32 code, IntPtr wParam, IntPtr lParam)
		{
			if (code < 0)
				return CallNextHookEx(_hHook, code, wParam, lParam);

			HookEventArgs hea = new HookEventArgs();
			hea.code = code;
			hea.wParam = wParam;
			hea.lParam = lParam;


			OnHookInvoked(hea);
			return CallNextHookEx(_hHook, code, wParam, lParam);
		}

		/// <summary>
		/// The flag is set before the native call, so repeated calls install nothing more.
		/// </summary>
		public void InstallHook()
		{
			if (!_installed)
			{
				_installed = true;

				// Global hooks need a module handle and thread 0; thread hooks pass the native
				// thread id.
				if (_isGlobal)
					_hHook = SetWindowsHookEx(_hookType, _filterFunc, Process.GetCurrentProcess().MainModule.BaseAddress, 0);
				else
					_hHook = SetWindowsHookEx(_hookType, _filterFunc, IntPtr.Zero, GetCurrentThreadId());
			}
		}

		public void UninstallHook()
		{
			if (_installed)
			{
				_installed = false;

				UnhookWindowsHookEx(_hHook);
			}
		}

		protected void SetScope(HookType type, bool isGlobal)
		{
			//these are global hooks, always set to global scope
			if (type == HookType.WH_JOURNALPLAYBACK || type == HookType.WH_JOURNALRECORD || type == HookType.WH_KEYBOARD_LL || type == HookType.WH_MOUSE_LL || type == HookType.WH_SYSMSGFILTER)
				_isGlobal = true;
			else
				_isGlobal = isGlobal;
		}
	}
}
