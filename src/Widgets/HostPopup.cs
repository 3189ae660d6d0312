using System;

using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using libAdaptiveUIWPF.Marshalling;
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;

namespace libAdaptiveUIWPF.Widgets
{
    /// <summary>
    /// Implements the popup concept 
    /// </summary>
    public class HostPopup : System.Windows.Controls.Primitives.Popup, ICVRootElement
    {
        #region private helper methods 

        /// <summary>
        /// The native library resolved by the imports below. These calls throw DllNotFoundException
        /// if it cannot be loaded.
        /// </summary>
        private const string DLL_NAME = "libAdaptiveUI.dll";
       
        
        /// <summary>
        /// marks an input id that is not valid
        /// </summary>
        public const uint INVALID_INPUT_ID = 0xffffffff;

        // Extern API's
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern uint GetLastReceivedInputID();

        /// <summary>
        /// The bool marshalled as one byte matches a C++ bool return. InstanceExists below uses the
        /// default four-byte BOOL marshalling.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern  uint GetLastReceivedPointerID();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsMouse(uint pointerId);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool InstanceExists();

        /// <summary>
        /// indicates whether this popup has been registered for closing on click away
        /// </summary>
        private bool _registered;

        /// <summary>
        /// indicates the element responsible for dismissing popup control to this popup
        /// </summary>
        private ICVElement _lastDismissNotifier;

      
 

        #endregion
       

        #region ICVParent interface 

        /// <summary>
        /// Get the canvas that contains this element
        /// </summary>
        public ICVParent ParentElement { get; set; }

        /// <summary>
        /// Get the root canvas
        /// </summary>
        public ICVRootElement RootElement
        {
            // The popup is only a host for a CVPopup child. The tree-related members below throw
            // or return empty values, so callers should go through Child.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Add an UI element to the canvas. 
        /// </summary>
        /// <param name="element">The UI element to be added.</param>
        /// <param name="sibling">Sibling element after which the new element will be added. If null, the element is added at the end.</param>
        /// <param name="location">Location where the element is to be added with respect to the sibling.</param>
        /// <returns>true, if the operation succeeds.</returns>
        public bool AddChildElement(ICVElement element, ICVElement sibling, int location)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Remove the specified child element
        /// </summary>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public ICVElement RemoveChildElement(string elementName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replace the specified child element
        /// </summary>
        /// <param name="elementName">Name of the element</param>
        /// <param name="element">Replacement element</param>
        /// <returns>Element that was replaced</returns>
        public ICVElement ReplaceChildElement(string elementName, ICVElement element)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// does this elements have any child elements in it?
        /// </summary>
        /// <returns>returns if this element has child elements</returns>
        public bool HasChildren()
        {
            return false;
        }

        public bool HasVisibleContent
        {
            get { return false; }
        }

        /// <summary>
        /// Get the total number of children in the canvas
        /// </summary>
        /// <returns>total number of child elements in the canvas</returns>
        public int GetChildCount()
        {
            return 0;
        }

        /// <summary>
        /// Get the specified child element
        /// </summary>
        /// <param name="index">0 based index</param>
        /// <returns>Child element at the specified index</returns>
        public ICVElement GetChild(int index)
        {
            return null;
        }

        /// <summary>
        /// Replace a attribute in parent and reinitialize it with new value. This method should be implemented by specific children based on 
        /// what atributes they support to reinitialize
        /// </summary>
        /// <param name="attribute">New attribute value</param>
        public void ReplaceAttribute(XAttributeData attribute)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Find an UI element within the hahc of chidren of this Canvas based on its name. If bImmediateDescendent is true only searches the children of this canvas.
        /// </summary>
        /// <param name="name">Name of the element to be found</param>
        /// <param name="bImmediateDescendent">If true seach only children of this canvas.</param>
        /// <returns>Found element or null.</returns>
        public ICVElement FindElementByName(string name, bool bImmediateDescendent)
        {
            throw new NotSupportedException();
        }

        public ICVElement FindElementById(string id, bool bImmediateDescendent)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Finalize the initialization. This method is called by the parent once the entire view is loaded
        /// </summary>
        public void FinialInitialization()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// set right to left rendering of the view on UI elements
        /// </summary>
        /// <param name="isR2L">true, if R2L, otherwise false</param>
        public void SetRightToLeft(bool isR2L)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Invoked when the customize mode of the application changes
        /// </summary>
        public void OnCustomizeMode(object sender, CustomizeEventArgs args)
        {
        }

        #region ICVElement interface 

        /// <summary>
        /// Get the recommended size in device independent pixels for this UI element
        /// </summary>
        public Size RecommendedSize
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Get the name of this Xml element
        /// </summary>
        public string ElementName
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Get the Xml declarartion object  of this element
        /// </summary>
        public XElementData ElementData
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Initialize all the commons attributes and behaviors of this element
        /// </summary>
        public void InitializeCommonAttributes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True if the UI element is enabled, i.e. IsEnabled == true
        /// </summary>
        public bool EnableElement
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }

        }

        /// <summary>
        /// True if the UI element is selected, i.e. IsSelected == true
        /// </summary>
        public bool? SelectElement
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// True if the UI element is Visible
        /// </summary>
        public bool ShowElement
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }

        }

        /// <summary>
        /// This event will be fired when the tile is clicked
        /// </summary>
        public event EventHandler ElementSelected
        {
            add { }
            remove { }
        }

        /// <summary>
        /// This event will be fired when the tile is clicked
        /// </summary>
        public event ElementClickedHandler ElementClicked
        {
            add { }
            remove { }
        }

        /// <summary>
        /// This event will be fired when the element becomes visible (i.e. ShowElement == true)
        /// or becomes invisible (i.e. ShowElement == false)
        /// </summary>
        public event ElementVisibilityChangedHandler ElementVisibilityChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        ///  Widget style of the UI element
        /// </summary>
        public string WidgetStyle
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        /// <summary>
        /// True if this element should layout its child elements Right 2 Left
        /// </summary>
        public bool IsFlowR2L
        {
            get { return false; }
        }


        /// <summary>
        /// True if the application is in customizing mode, othwise False
        /// </summary>
        public bool IsCustomizing
        {
            get { return false; }
        }

        /// <summary>
        /// Validate update data for this widget. This method should be implemented by widgets that support register and update XML commands.
        /// If this method fails, the framework will remove this element and registers a discard updates command for this element 
        /// </summary>
        /// <param name="updateData">Update data</param>
        /// <returns>true for success, false for failure</returns>
        public bool ValidateUpdateData(XUpdateData updateData)
        {
            return true;
        }

        /// <summary>
        /// Invoke when the size of the root element has changed.  This method should be called once the root canvas is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Customize UI element to show/hide based on certain application state change
        /// </summary>
        /// <param name="changeset">Name value pairs of application state</param>
        public void DoCustomizeView(object sender, string changeset)
        {
        }

        /// <summary>
        /// Raise the drag/drop start event. This method will be called by child elements
        /// </summary>
        /// <param name="e"></param>
        public void DoDragStarted(DragStartEventArgs e)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Customize UI element to show/hide based on certain application state change
        /// </summary>
        /// <remarks>All Root Elements (ICVRootElement) must raise this event when CustomizeView() is called on it </remarks>
        public event CustomizeViewHandler CustomizeView
        {
            add { }
            remove { }
        }


        /// <summary>
        /// Indiate whether the application needs to changed to customize mode.
        /// </summary>
        public event EventHandler<CustomizeEventArgs> CustomizeMode
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Indicates that some widget's drag drop started
        /// </summary>
        event EventHandler<DragStartEventArgs> ICVRootElement.DragStarted
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Invoked by a child of root element when a child becomes visible/invisible
        /// </summary>
        /// <param name="child"></param>
        public void ChildVisibilityChanged(ICVElement child)
        {            
        }

   
        public DragDropHelper DragDropHelper
        {
            get { return null; }
        }

        /// <summary>
        /// Get the flag that indicates whether this popup has the mouse or not
        /// </summary>
        public bool MouseInside
        {
            get;
            private set;
        }

        /// <summary>
        /// Input that last showed this popup. INVALID_INPUT_ID means unknown, and then any input
        /// may dismiss it.
        /// </summary>
        public uint ShownByInputID { get; set; }

        /// <summary>
        /// gets or sets the hostbutton associated with the popup
        /// </summary>
        public UIElement HostButton { get; set; }
       
        #region object lifecycle
        /// <summary>
        /// default constructor
        /// </summary>
        public HostPopup()
        {
            // Until the popup is shown, dismissal is not tied to any input.
            ShownByInputID = INVALID_INPUT_ID;
            // These subscriptions to singletons keep this popup alive and are never removed here.
            AnimationController.Instance.OnAnimationFinished += OnLayoutOrAnimationFinished;
            GlobalOverflowController.Instance.OnOverflowCalculationCompleted += OnLayoutOrAnimationFinished;
            MouseInside = false;
            MouseEnter += HostPopup_MouseEnter;
            MouseLeave += HostPopup_MouseLeave;
            
        }

        void HostPopup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseInside = false;
        }

        void HostPopup_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseInside = true;
        }

        #endregion

        /// <summary>
        /// gets or sets the element responsible for dismissing this popup
        /// </summary>
        public ICVElement LastDismissNotifier
        {
            get { return _lastDismissNotifier; }
            set { _lastDismissNotifier = value; }
        }


        /// <summary>
        /// Dismiss and show are the only actions handled; any other value does nothing. parent is
        /// used only when registering a shown popup.
        /// </summary>
        public void ChangePopupOpenState(PopupAction action, ICVElement notifier, HostPopup parent)
        {
            if (action == PopupAction.POPUP_DISMISS)
            {
                // The notifier is recorded even when the dismissal is then ignored.
                LastDismissNotifier = notifier;
                if (IsOpen)
                {
                    //Check whether it is opened using a freeform surface input such as a pen from desktop.
                    ToggleButton toggle = ParentElement as ToggleButton;

                    // The dismissal is ignored while the mouse hovers the unpressed owner toggle
                    // and the last native pointer is a mouse. This stops the same click that
                    // toggles the button from closing and reopening the popup. InstanceExists is
                    // checked first so IsMouse is queried only when the native side is up.
                    if ((toggle != null)&& (toggle.IsMouseOver && !toggle.IsPressed) && 
                        InstanceExists() && IsMouse(GetLastReceivedPointerID()))
                    {
                        //a mouse input opened mouse, we should ignore this dismissal.
                        return;
                    }
                    // After a dismissal the popup is always unregistered, even when it was already
                    // closed.
                    IsOpen = false;
                }
                // Reached only when the early return above did not happen, so an ignored dismissal
                // stays registered.
                PopupController.Instance.UnregisterPopup(this);
            }
            else if (action == PopupAction.POPUP_SHOW)
            {
                // The arrow is cleared before opening, so an old position does not flash. The
                // child must be a CVPopup, or this throws NullReferenceException.
                if (!IsOpen)
                {
                    (Child as CVPopup).SetPopupArrowPlacement(null);
                    IsOpen = true;
                }
                // Taken on every show, including a re-show while already open, so the latest input
                // becomes the owner.
                ShownByInputID = GetLastReceivedInputID();

                PopupController.Instance.RegisterOpenPopup(this,parent);


                // Registers with the toolbar only once per instance, even across many show and
                // dismiss cycles.
                if (!_registered)
                {
                    _registered = true;
                    //register with the toolbar to disable tooltips on show, left mouse button down anywhere
                    CVToolBar toolBar = GetToolbar();
                    if (toolBar != null)
                    {
                        toolBar.RegisterPopup(this);
                    }
                }
            }
        }
        

        /// <summary>
        /// Dismissal is allowed when the input is unknown, when it matches the input that showed
        /// the popup, or when the showing input is unknown.
        /// </summary>
        public bool ShouldDismissByInputID(uint inputID)
        {
            return ((INVALID_INPUT_ID == inputID) || (ShownByInputID == inputID) || ((INVALID_INPUT_ID == ShownByInputID)));
        }

        #region helpers

        /// <summary>
        /// Tests whether this popup needs to update its position due to parent's size or position change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLayoutOrAnimationFinished(object sender, EventArgs e)
        {
            // Runs after any animation or overflow pass, for every popup instance. Only an open
            // popup with a CVPopup child is affected.
            if (IsOpen && this.Child is CVPopup)
            {       
                // If the host button has left the visual tree or is hidden, the popup is dismissed
                // instead of being realigned. A null HostButton here throws.
                if ((PresentationSource.FromVisual(HostButton) == null) || (HostButton.IsVisible == false))
                {
                    PopupController.Instance.ChangePopupVisibility(this, PopupAction.POPUP_DISMISS, this, null);
                    return;
                }
                //the offset reset is used to shift the popup to adjust to the new size (pop betwen visible or collapsed states)

                HorizontalOffset +=0.01;
                // Nudging the offset forces the Popup to recompute its placement against the
                // target's new size or position. The net offset is unchanged.
                HorizontalOffset -= 0.01;

                (this.Child as CVPopup).SetPopupArrowPlacement(PlacementTarget as FrameworkElement);
            }
        }

        /// <summary>
        /// helper method to get the toolbar from the ancestor elements of the popup
        /// </summary>
        /// <returns></returns>
        internal CVToolBar GetToolbar()
        {
            // Without a host button there is no ancestor chain to search.
            if (HostButton == null)
            {
                return null;
            }
            // The nearest root ancestor of the host button. Null is returned when that root is
            // some other root type, such as a CVPopup for a nested popup.
            ICVRootElement rootElement = DependencyObjectHelper.FindParentOfType<ICVRootElement>(HostButton) as ICVRootElement;

            //return null, if the root element is not a toolbar
            return rootElement as CVToolBar;
        }
        /// <summary>
        /// Notify the toolbar to remove all the popups
        /// </summary>
        public void NotifyToolbarToUnRegisterAllPopups()
        {
            // Does nothing when no toolbar is found.
            CVToolBar toolbar = GetToolbar();
            if (toolbar != null)
                toolbar.UnRegisterAllPopups();
        }
        #endregion
       
    }
}
