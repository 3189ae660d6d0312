using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using libAdaptiveUIWPF.Marshalling;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Interfaces;

namespace libAdaptiveUIWPF.Widgets
{
    /// <summary>
    /// Interaction logic for CVPopup.xaml
    /// </summary>
    public partial class CVPopup : Grid, ICVRootElement
    {
        /// <summary>
        /// Popup data object
        /// </summary>
        XElementData _elementData;

        /// <summary>
        /// Arrow side read from the "arrow" attribute. It stays at the enum's default value when
        /// the attribute is absent.
        /// </summary>
        Constants.popupArrowConvexAt _arrowPos;
        Constants.popupArrowConvexAt _originalArrowPos;

        #region object life cycle
        /// <summary>
        /// default constructor
        /// </summary>
        public CVPopup()
        {
            // Only the XAML parts are built here. _elementData stays null, so ElementName and
            // InitializeCommonAttributes need the data constructor.
            InitializeComponent();
        }

        /// <summary>
        /// Contructor that takes a popup declaration as an parameter
        /// </summary>
        /// <param name="data"></param>
        public CVPopup(XElementData data)
        {
            // The data must be set before InitializeCommonAttributes, which reads it.
            _elementData = data;

            VerticalAlignment = VerticalAlignment.Stretch;
            // Common attributes are applied before InitializeComponent creates the named parts.
            // Any attribute handling that touches _dockPanel or the arrow grids would meet null
            // fields at this point.
            InitializeCommonAttributes();
            InitializeComponent();
            // This needs _elementData, and it runs after the parts exist.
            InitializePopupProperties();
         
        }

        void InitializePopupProperties()
        {
            XAttributeData arrowPos = XElementData.GetAttribute("arrow", _elementData.Attributes);
            if (arrowPos != null)
            {
                // int.Parse throws on a non-numeric value. Any integer is accepted and cast, even
                // one outside the defined enum members.
                _originalArrowPos = (Constants.popupArrowConvexAt)int.Parse(arrowPos.Value);
            }
            // _arrowPos is the value used for sizing. _originalArrowPos keeps the declared value
            // so the working one can be reset.
            _arrowPos = _originalArrowPos;
        }
        #endregion

        #region ICVParent interface

        /// <summary>
        /// Add an UI element to the canvas. 
        /// </summary>
        /// <param name="element">The UI element to be added.</param>
        /// <param name="sibling">Sibling element after which the new element will be added. If null, the element is added at the end.</param>
        /// <param name="location">Location where the element is to be added with respect to the sibling.</param>
        /// <returns>true, if the operation succeeds.</returns>
        public bool AddChildElement(ICVElement element, ICVElement sibling, int location)
        {
            //set the popup notifier popup in the child element
            if (element is IPopupNotifier)
                (element as IPopupNotifier).ParentPopup = ParentElement as HostPopup;

            // Children go into the inner grid, not into this root grid, so the arrow parts never
            // count as content.
            return ContextualViewHelper.AddChildElement<UIElementCollection>(_dockPanel.Children, this, element, sibling, location);

        }

        /// <summary>
        /// Remove the specified child element
        /// </summary>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public ICVElement RemoveChildElement(string elementName)
        {
            return ContextualViewHelper.RemoveChildElement<UIElementCollection>(_dockPanel.Children, this, elementName);
        }

        public ICVElement ReplaceChildElement(string elementName, ICVElement element)
        {
            return ContextualViewHelper.ReplaceChildElement<UIElementCollection>(_dockPanel.Children, this, elementName, element);

        }

        /// <summary>
        /// does this elements have any child elements in it?
        /// </summary>
        /// <returns>returns if this element has child elements</returns>
        public bool HasChildren()
        {
            // Counts every child, hidden ones included. Use HasVisibleContent to test for visible
            // content.
            return GetChildCount() > 0;
        }

        /// <summary>
        /// True if any child element is visible or holds visible content
        /// </summary>
        public bool HasVisibleContent
        {
            get
            {
                // A nested parent counts only through its own visible content. A leaf counts
                // through ShowElement. Children that are neither are ignored, so an empty panel
                // returns false.
                foreach (UIElement child in _dockPanel.Children)
                {
                    if (child is ICVParent)
                    {
                        if ((child as ICVParent).HasVisibleContent)
                            return true;
                    }
                    else if (child is ICVElement && (child as ICVElement).ShowElement)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Get the total number of children in the canvas
        /// </summary>
        /// <returns>total number of child elements in the canvas</returns>
        public int GetChildCount()
        {
            return _dockPanel.Children.Count;
        }

        /// <summary>
        /// Get the specified child element
        /// </summary>
        /// <param name="index">0 based index</param>
        /// <returns>Child element at the specified index</returns>
        public ICVElement GetChild(int index)
        {
            // Only the upper bound is checked. A negative index throws from the collection.
            if (index >= GetChildCount())
                return null;

            // Returns null for a child that is not an ICVElement.
            return _dockPanel.Children[index] as ICVElement;
        }

        public void ReplaceAttribute(XAttributeData attribute)
        {
            ContextualViewHelper.ReplaceAttribute(this, attribute);

        }

        public ICVElement FindElementByName(string elementName, bool bImmediateDescendent)
        {
            return ContextualViewHelper.FindElementByName(_dockPanel.Children, this, elementName, bImmediateDescendent);

        }

        public ICVElement FindElementById(string id, bool bImmediateDescendent)
        {
            return ContextualViewHelper.FindElementById(_dockPanel.Children, this, id, bImmediateDescendent);

        }

        #endregion

        #region ICVElement interface
        /// <summary>
        /// Get the canvas that contains this element
        /// </summary>
        public ICVParent ParentElement { get; set; }

        /// <summary>
        /// Get the root canvas
        /// </summary>
        public ICVRootElement RootElement
        {
            get { return this; }
        }

        /// <summary>
        /// Get the name of this Xml element
        /// </summary>
        public string ElementName
        {
            get
            {
                return _elementData.ElementName.Value;
            }
        }

        /// <summary>
        /// Get the recommended size in device independent pixels for this UI element
        /// </summary>
        public Size RecommendedSize
        {
            get
            {
                double width = 0;
                double height = 0;

                // Every child is cast to ICVElement, so a plain UIElement in the panel throws
                // InvalidCastException here.
                foreach (ICVElement child in _dockPanel.Children)
                {
                    Size size = child.RecommendedSize;

                    // Children stack vertically: the widest child sets the width and the heights
                    // add up. With no children the content is 0 by 0 and only the padding remains.
                    if (size.Width > width)
                        width = size.Width;
                    height += size.Height;
                }

                double newWidth = 0;
                double newHeight = 0;

                //depending on popup arrow position with respect to the popup canvas extend the size accordingly
                if (_arrowPos == Constants.popupArrowConvexAt.arrow_top_left
                    || _arrowPos == Constants.popupArrowConvexAt.arrow_top_right
                    || _arrowPos == Constants.popupArrowConvexAt.arrow_bottom_right
                    || _arrowPos == Constants.popupArrowConvexAt.arrow_bottom_left)
                {
                    // Corner arrows add 2 of border and 20 beside the content. For example,
                    // content of 100 by 50 gives 122 by 52.
                    newWidth = width + 2 + 20;
                    newHeight = height + 2;
                }
                else
                {
                    // Any other arrow value pads 10 each way plus 20 of height. For example,
                    // content of 100 by 50 gives 110 by 80.
                    newWidth = width + 10;
                    newHeight = height + 10 + 20;
                }
               
                return new Size(newWidth, newHeight);
            }
        }
        /// <summary>
        /// Widget style of the UI element
        /// </summary>
        public string WidgetStyle { get; set; }

        /// <summary>
        /// Finalize the initialization. This method is called by the parent once the entire view is loaded
        /// </summary>
        public void FinialInitialization()
        {
        }

        #endregion

        #region ICVRootElement interface

        public void ChildVisibilityChanged(ICVElement child)
        {

        }

        public bool IsFlowR2L
        {
            // Reflects the direction last set through SetRightToLeft or inherited.
            get { return this.FlowDirection == System.Windows.FlowDirection.RightToLeft; }
        }


        public bool IsCustomizing
        {
            get { return false; }
        }
        event CustomizeViewHandler ICVRootElement.CustomizeView
        {
            add { }
            remove { }
        }
        event EventHandler<CustomizeEventArgs> ICVRootElement.CustomizeMode
        {
            add { }
            remove { }
        }
        event EventHandler<DragStartEventArgs> ICVRootElement.DragStarted
        {
            add { }
            remove { }
        }

        public DragDropHelper DragDropHelper
        {
            get { return null; }
        }

        public void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            throw new NotSupportedException();
        }

        public void DoCustomizeView(object sender, string changeset)
        {
            throw new NotSupportedException();
        }

        public void DoDragStarted(DragStartEventArgs e)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// set right to left rendering of the view on UI elements
        /// </summary>
        /// <param name="isR2L"></param>
        public void SetRightToLeft(bool isR2L)
        {
            // Children are updated explicitly, because each child may also do its own
            // right-to-left work.
            FlowDirection = isR2L ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            foreach (ICVElement child in _dockPanel.Children)
            {
                child.SetRightToLeft(isR2L);
            }
        }

        public void OnCustomizeMode(object sender, CustomizeEventArgs args)
        {

        }

        event ElementClickedHandler ICVElement.ElementClicked
        {
            add { }
            remove { }
        }
        event EventHandler ICVElement.ElementSelected
        {
            add { }
            remove { }
        }

        event ElementVisibilityChangedHandler ICVRootElement.ElementVisibilityChanged
        {
            add { }
            remove { }
        }

        #endregion

        #region ICVElement interface

        /// <summary>
        /// True if the UI element is enabled, i.e. IsEnabled == true
        /// </summary>
        public bool EnableElement
        {
            get
            {
                return true;
            }
            set
            {

            }

        }

        /// <summary>
        /// True if the UI element is selected, i.e. IsSelected == true
        /// </summary>
        public bool? SelectElement
        {
            get
            {
                return false; ;
            }
            set
            {

            }
        }

        /// <summary>
        /// True if the UI element is Visible
        /// </summary>
        public bool ShowElement
        {
            get
            {
                return true;
            }
            set
            {

            }

        }

        /// <summary>
        /// Initialize all the commons attributes and behaviors of this element
        /// </summary>
        public void InitializeCommonAttributes()
        {
            ContextualViewHelper.InitializeElementAttributes(_elementData, this);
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
        #endregion


        #region internal helper methods 

        /// <summary>
        /// Get the XML declaration object  of this element
        /// </summary>
        public XElementData ElementData { get { return _elementData; } }


        /// <summary>
        /// Points the arrow at the horizontal centre of the target's top edge. The arrow is drawn
        /// at the bottom when the target lies below this panel, otherwise at the top.
        /// </summary>
        internal void SetPopupArrowPlacement(FrameworkElement placementTarget)
        {
            //Clean previous arrow position.
            SetArrowPosition(PART_TOP_ARROW, 0);
            // Margins are reset first, so a null target or a detached visual leaves no stale arrow
            // offset.
            SetArrowPosition(PART_BOTTOM_ARROW, 0);
            // The arrow margins are reset but visibility is left as it was, so an arrow shown
            // earlier stays visible at offset 0.
            if (placementTarget == null)
                return;

            //set the position of the arrow to the current corrected container which is possible because of offset adjustment
            //get the arrow position relative to the current container

            if (PresentationSource.FromVisual(this) == null)
                return;

            // PointToScreen and PointFromScreen throw when a visual is not connected to a
            // PresentationSource. That is why the check above must come first.
            Point arrowRelToScreen = placementTarget.PointToScreen(new Point(placementTarget.ActualWidth / 2, 0));

            Point arrowRelToContainer = this.PointFromScreen(arrowRelToScreen);

            double height = ActualHeight;
            // Y of the target's bottom edge in this panel's coordinates.
            double targetHeight = arrowRelToContainer.Y + placementTarget.ActualHeight;

            Grid arrow = null;

            //adjust the placement of the new arrow
            if (height < targetHeight)
            {
                SetArrowVisibility(PART_TOP_ARROW, false, 0);
                arrow = PART_BOTTOM_ARROW;
            }
            else
            {
                SetArrowVisibility(PART_BOTTOM_ARROW, false, 0);
                arrow = PART_TOP_ARROW;
            }

            // The 10 offset centres an arrow about 20 wide on the target. The result is clamped to
            // the range 0 to ActualWidth-10. For example, X=5 gives 0, and X=300 with width 200
            // gives 190.
            double position = Math.Min(Math.Max(0, arrowRelToContainer.X - 10), ActualWidth - 10);
            SetArrowVisibility(arrow, true, position);


        }

        /// <summary>
        /// Shifts every element inside the arrow grid horizontally by position.
        /// </summary>
        private void SetArrowPosition(Grid arrow, double position)
        {
            foreach (FrameworkElement element in arrow.Children)
            {
                if (element != null)
                {
                    element.Margin = new Thickness(position, 0, 0, 0);
                }
            }
        }

        private void SetArrowVisibility(Grid arrow, bool visible, double position)
        {
            arrow.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            SetArrowPosition(arrow, position);
        }

        #endregion
    }
}
