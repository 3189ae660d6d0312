using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Widgets;

namespace libAdaptiveUIWPF.Controllers
{
    /// <summary>
    /// This class acts as a dispatcher for popup windows.Popup Windows
    /// should call into the dispatcher when they want to open a Popup window,close a Popup window
    /// or are closing themselves due to one or more of the following events:
    /// 1. KeyBoard event - The ESC key is pressed
    /// 2. Mouse event - A mouse click occured and all the necessary rules / conditions
    /// for the mouse click are satisifed.
    /// </summary>
    class PopupController
    {
        /// <summary>
        /// Native library that provides pointer information for hooked mouse events.
        /// </summary>
        const string DLL_NAME = "libAdaptiveUI.dll";
        static PopupController _instance = null;
        IHostPopupHook _mouseHook;
        IHostPopupHook _keyBoardHook;
        CVToolBar _toolbar;

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint FetchLastMouseEventInfoAndUpdateSharedMemory(out uint pointerID, out uint inputID);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsMouse(uint pointerId);     

        /// <summary>
        /// Created on first use; the constructor builds both input hooks but does not install them.
        /// </summary>
        public static PopupController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PopupController();
                }
                return _instance;
            }
        }
      
        /// <summary>
        /// Each node links an open popup to the popup that opened it; null marks a top-level popup.
        /// </summary>
        HashSet<PopupNode> _openPopups = new HashSet<PopupNode>();       
        
        public bool IsHandlingMouseEvents = true;
        public bool IsHandlingKeyBoardEvents = true;       
        Queue<DismissalOrder> _pendingDismissal = new Queue<DismissalOrder>();
        /// <summary>
        /// default constructor
        /// </summary>
        PopupController()        
        {
            _mouseHook = new HostPopupMouseHook(true, HandleMouseEvent);
            
            _keyBoardHook = new HostPopupKeyBoardHook(true, HandleKeyBoardEvent);         
        }

        #region public helper methods

        /// <summary>
        /// Registers an open popup window
        /// </summary>
        public void RegisterOpenPopup(HostPopup popup, HostPopup parent)
        {     
            // Hooks are installed only when the first popup opens, and the toolbar is taken from
            // that popup.
            if (_openPopups.Count == 0 && popup != null)
            {               
                _mouseHook.InstallHook();                
                _keyBoardHook.InstallHook();
                _toolbar = popup.GetToolbar();
            }
            _openPopups.Add(new PopupNode(popup, parent));
        }
        /// <summary>
        /// UnRegisters a popup
        /// </summary>        
        public void UnregisterPopup(HostPopup popup)
        {
            PopupNode node = _openPopups.FirstOrDefault((PopupNode node1) => { return node1.Popup == popup; });
            if (node != null)
            {
                _openPopups.Remove(node);
            }
            // Hooks are removed whenever no popups are open, even if the popup was not registered.
            if (_openPopups.Count == 0)
            {
                _mouseHook.UninstallHook();
                _keyBoardHook.UninstallHook();
            }
        }

        #endregion

        #region breaking event functionality

        /// <summary>
        /// this method is invoked when windows delivers an input event
        /// to any window. It carries with it the data about when the event
        /// occured and where the event occured. We use this information
        /// to determine if we should dispatch a detach event to all open popup
        /// windows
        /// </summary>
        void HandleMouseEvent(HookEventArgs e)
        {
            // All exceptions are swallowed, so a failure never leaves the hook callback.
            try
            {
                // A negative hook code means the message must not be processed, per the Windows
                // hook rules.
                if (e == null || e.code < 0 || !IsHandlingMouseEvents)
                {
                    return;
                }

                MouseMessages message = (MouseMessages)((int)e.wParam);
                IntPtr hookStruct = e.lParam;   //e  is the evt argument we receive, we can use it here.
                // && binds tighter than ||, so this returns for anything other than a left or
                // right button down, and for a null hook struct.
                if ( message != MouseMessages.WM_LBUTTONDOWN && 
                     message != MouseMessages.WM_RBUTTONDOWN ||
                     hookStruct == IntPtr.Zero )
                {
                    return;
                }

                uint pointerID;
                uint inputID;
                FetchLastMouseEventInfoAndUpdateSharedMemory(out pointerID, out inputID);
                // Only clicks whose pointer ID IsMouse accepts go on.
                if (!IsMouse(pointerID))
                {
                    return;
                }

                Queue<HostPopup> dismissablePopups = new Queue<HostPopup>();
                foreach (PopupNode node in _openPopups)
                {
                    if (!node.Popup.MouseInside)
                    {
                        dismissablePopups.Enqueue(node.Popup);
                    }
                }
                // True when at least one open popup contains the mouse. In that case every popup
                // without the mouse is queued, subject to the descendant check in
                // RequestPopupVisibilityChange. Otherwise each popup decides through
                // ShouldDismissByInputID.
                bool notEmptyPopupActionstack = dismissablePopups.Count != _openPopups.Count;   

                foreach (HostPopup popup in dismissablePopups)
                {
                    if (notEmptyPopupActionstack || popup.ShouldDismissByInputID(inputID))
                    {
                        RequestPopupVisibilityChange(popup, PopupAction.POPUP_DISMISS, popup);
                    }
                }

                // When a popup holds the mouse, the queued orders are not run here and wait for
                // the next ShowDismissPopups call.
                if (!notEmptyPopupActionstack)
                {
                    ShowDismissPopups();
                }
            }
            catch (Exception)
            {                
            }
        }

        /// <summary>
        /// this method is invoked when windows delivers an input event
        /// to any window. It carries with it the data about when the event
        /// occured and where the event occured. We use this information
        /// to determine if we should dispatch a key board event to all open popup
        /// windows.Currently we only check for the key down event and handle it.
        /// </summary>
        void HandleKeyBoardEvent(HookEventArgs e)
        {
            try
            {
                if (e == null || e.code < 0 || !IsHandlingKeyBoardEvents)
                {
                    return;
                }

                int message = (int)e.wParam;
                IntPtr hookStruct = e.lParam;

                // Any key down message dismisses every open popup, whatever the key.
                if (message != (int)KeyBoardMessages.WM_KEYDOWN)
                {
                    return;
                }

                DismissAllPopups();
            }
            catch (Exception)
            {
            }
        }  

        #endregion       

        #region helper methods       

        /// <summary>
        /// Follows the chain from ancestorPopup down one child per level, taking the first match in
        /// set order. It is true when popup is reached, and false when a level has no child.
        /// </summary>
        bool IsFirstDescendantOfSecond(HostPopup popup, HostPopup ancestorPopup)
        {
            PopupNode node = null;
            try
            {
                node = _openPopups.First((PopupNode node1) => { return node1.Parent == ancestorPopup; });
            }
            catch (InvalidOperationException)
            {
                // First throws InvalidOperationException when no node matches; that ends the
                // chain.
                return false;
            }
            
            if (node.Popup != popup)
            {
                return IsFirstDescendantOfSecond(popup, node.Popup);
            }
            return true;

        }

        /// <summary>
        /// True when a popup along the first-child chain below this one contains the mouse, so
        /// clicking in a child popup keeps its parents open.
        /// </summary>
        bool PopupsDescendantsHaveMouse(HostPopup popup)
        {
            PopupNode node = null;
            try
            {
                node = _openPopups.First((PopupNode node1) => { return node1.Parent == popup; });
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            
            if (node.Popup.MouseInside)
            {
                return true;
            }
            return PopupsDescendantsHaveMouse(node.Popup);
        }

        /// <summary>
        /// Queues a show or dismiss order without running it; ShowDismissPopups runs the queue.
        /// </summary>
        void RequestPopupVisibilityChange(HostPopup popup, PopupAction action, ICVElement sender, HostPopup parent = null)
        {
            //cull any popups that are not the descendant
            if (PopupAction.POPUP_SHOW == action)
            {
                // Before a show, open popups below the given parent are queued for dismissal
                // first. With a null parent, that chain starts from the top-level popups.
                foreach(PopupNode node in _openPopups)
                {
                    if (node.Popup.IsOpen && IsFirstDescendantOfSecond(node.Popup, parent))
                    {
                        RequestPopupVisibilityChange(node.Popup, PopupAction.POPUP_DISMISS, sender, parent);
                    }
                }
            }
            if (PopupAction.POPUP_DISMISS == action)
            {
                // A popup is never queued for dismissal while one of its descendants has the
                // mouse.
                if (PopupsDescendantsHaveMouse(popup))
                {
                    return;
                }
            }
            foreach (DismissalOrder o in _pendingDismissal)
            {
                if (o.Action == action && o.Popup == popup)
                {
                    return;
                }
            }
            _pendingDismissal.Enqueue(new DismissalOrder(popup, action, sender, parent));
        }

        /// <summary>
        /// This method is invoked by the popup window with one of the following
        /// 1. If it is currently open but is closing itself
        /// 2. If it is currently closed but wants to show itself
        /// </summary>
        public void ChangePopupVisibility(HostPopup popup, PopupAction action, ICVElement sender, HostPopup parent = null)
        {
            RequestPopupVisibilityChange(popup, action, sender, parent);       
            ShowDismissPopups();
        }

        /// <summary>
        /// Closes all the open HostPopup windows by setting the IsOpen
        /// dependency property to false.
        /// </summary>
        public void DismissAllPopups()
        {   
            foreach (PopupNode node in _openPopups)
            {   
                RequestPopupVisibilityChange(node.Popup, PopupAction.POPUP_DISMISS, node.Popup);
            } 
            ShowDismissPopups();
        }     

        public void ShowDismissPopups()
        {   
            // The queue is copied and cleared before running, so orders queued by
            // ChangePopupOpenState callbacks go into a fresh queue and do not disturb this loop.
            Queue<DismissalOrder> pendingDismissalCopy = new Queue<DismissalOrder>(_pendingDismissal);
            _pendingDismissal.Clear();
            foreach (DismissalOrder order in pendingDismissalCopy)
            {   
                order.Popup.ChangePopupOpenState(order.Action, order.Sender, order.Parent);
            }
        }
        #endregion

        #region popup node

        /// <summary>
        /// An open popup together with the popup that opened it.
        /// </summary>
        class PopupNode
        {
            public PopupNode(HostPopup popup, HostPopup parent)
            {
                Popup = popup;
                Parent = parent;
            }

            public HostPopup Popup
            {
                get;
                private set;
            }

            public HostPopup Parent
            {
                get;
                private set;
            }
        }

        #endregion

        /// <summary>
        /// A queued show or dismiss request, with the arguments passed on to ChangePopupOpenState.
        /// </summary>
        class DismissalOrder
        {
            public DismissalOrder(HostPopup popup, PopupAction action, ICVElement sender, HostPopup parent)
            {
                Popup = popup;
                Action = action;
                Sender = sender;
                Parent = parent;
            }

            public HostPopup Popup
            {
                get;
                private set;
            }

            public PopupAction Action
            {
                get;
                private set;
            }

            public ICVElement Sender
            {
                get;
                private set;
            }

            public HostPopup Parent
            {
                get;
                private set;
            }
        }
    }
}
