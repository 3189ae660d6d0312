/*
 * Carries a hook notification's code and raw wParam and lParam to HookInvoked handlers.
 */
using System;

namespace libAdaptiveUIWPF.Helpers {
	public class HookEventArgs : System.EventArgs {
		public Int32 code;
		public IntPtr wParam;
		public IntPtr lParam;
	}
}
