/*
 * Low-level keyboard and mouse hooks, each forwarding notifications to one replaceable HookInvoked
 * handler. When a custom HookProc is passed, that handler is reached only if the procedure raises
 * the event.
 */
namespace libAdaptiveUIWPF.Helpers
{
	class HostPopupKeyBoardHook : DotNetWindowsHookBase, IHostPopupHook
	{
		HookEventHandler _eventHandler;
		public HostPopupKeyBoardHook(bool isGlobal, HookEventHandler eventHandler) : base(HookType.WH_KEYBOARD_LL, isGlobal)
		{
			_eventHandler = eventHandler;
			HookInvoked += _eventHandler;
		}

		public HostPopupKeyBoardHook(DotNetWindowsHookBase.HookProc func, bool isGlobal, HookEventHandler eventHandler) : base(HookType.WH_KEYBOARD_LL, func, isGlobal)
		{
			if (eventHandler != null)
			{
				_eventHandler = eventHandler;
				HookInvoked += _eventHandler; 
			}
		}

		/// <summary>
		/// Detaches the previous handler before attaching the new one, so at most one handler added
		/// here is subscribed; passing null just detaches.
		/// </summary>
		public void SetEventHandler(HookEventHandler eventHandler)
		{
			if(_eventHandler != null)
			{
				HookInvoked -= _eventHandler;
			}
			_eventHandler = eventHandler;
			if(_eventHandler != null)
			{
				HookInvoked += _eventHandler;
			}
		}
	}

	class HostPopupMouseHook : DotNetWindowsHookBase, IHostPopupHook
	{
		HookEventHandler _eventHandler;
		public HostPopupMouseHook(bool isGlobal, HookEventHandler eventHandler) : base(HookType.WH_MOUSE_LL, isGlobal)
		{
			_eventHandler = eventHandler;
			HookInvoked += _eventHandler;
		}

		public HostPopupMouseHook(DotNetWindowsHookBase.HookProc func, bool isGlobal, HookEventHandler eventHandler) : base(HookType.WH_MOUSE_LL, func, isGlobal)
		{
			if (eventHandler != null)
			{
				_eventHandler = eventHandler;
				HookInvoked += _eventHandler;
			}
		}

		/// <summary>
		/// Same handler swap as the keyboard hook.
		/// </summary>
		public void SetEventHandler(HookEventHandler eventHandler)
		{
			if (_eventHandler != null)
			{
				HookInvoked -= _eventHandler;
			}
			_eventHandler = eventHandler;
			if (_eventHandler != null)
			{
				HookInvoked += _eventHandler;
			}
		}
	}
}
