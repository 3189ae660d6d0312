/*
 * Hosts a contextual-view toolbar: child elements arrive through AddChildElement and are routed by
 * kind into a dictionary of widget groups, a single customize dialog, an optional right-aligned
 * panel in the last grid column, or the main ContentHolder. The width left for ContentHolder is
 * recomputed on each size change and arrange pass, and ContentHolder then fills the overflow state
 * held by the shared GlobalOverflowController, which also decides whether btnOverflow is shown.
 * Attribute updates through ReplaceAttribute drive right-to-left flow, customize mode, popup
 * dismissal, top or bottom colouring and forced redraws. Customize mode ties the dialog, the
 * DragDropHelper drop context and ElementClicked notifications into one cycle that opens on
 * "customize" and closes when the dialog's visibility changes.
 */
namespace libAdaptiveUIWPF.Widgets
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using libAdaptiveUIWPF.Marshalling;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Widgets;
using libAdaptiveUIWPF.Controllers;

//* Representing a toolbar element in contextual view
public partial class CVToolBar : Grid, ICVRootElement, INotifyPropertyChanged, IPopupContentProvider, IDragDropContext
{
    #region Constructors

    public CVToolBar()
    {
        // DataContext is the control itself, so bindings resolve against properties such as
        // TopColorOffset and OverflowVisibility.
        DataContext = this;
        InitializeComponent();
    }
	
    public CVToolBar(XElementData data) : base()
    {
        DataContext = this;
        
        // _elementData must be set before InitializeCommonAttributes, which reads it; that call
        // runs before InitializeComponent, so SetRightToLeft has to tolerate a null ContentHolder.
        _elementData = data;
        InitializeCommonAttributes();
		
        InitializeComponent();

        // btnOverflow exists only after InitializeComponent, so the content provider can be
        // assigned only here.
        btnOverflow.ContentProvider = this;
    }

    #endregion Constructors

    #region Properties
    
    public float TopColorOffset
    {
        get
        {
            // The two offsets are always opposite (one 0, one 1) and are flipped by the
            // "control_position" attribute, which raises change notifications for both.
            if (!_positionedTop)
                return 1.0f;
            else
                return 0.0f;
        }
    }
    public float BottomColorOffset
    {
        get
        {
            if (_positionedTop)
                return 1.0f;
            else
                return 0.0f;
        }
    }

    public IEnumerable<CVWidgetsGroup> Groups {
        get {
            // Groups are kept only in this dictionary, keyed by element name, and never enter the
            // visual tree or the child count.
            return _widgetsGroup.Values;
        }
    }
	
    #region Customization support

    public Visibility OverflowVisibility
    {
        get
        {
            // Hidden while customizing even when overflow items exist; callers assign the result
            // to btnOverflow.Visibility after each change that could affect it.
            if (GlobalOverflowController.Instance.HasOverflowItems && !IsCustomizing)
                return Visibility.Visible;

            return Visibility.Collapsed;
        }
    }

    #endregion Customization support
	
    #region ICVParent Interface

    /// The right aligned panel
    private ICVElement RightAlignedPanel
    {
        // Set only by AddChildElement for a CVPanel with IsRightAligned and cleared by
        // RemoveChildElement; null when there is none.
        get; set;  
    }

    public ICVParent ParentElement
    {
        get
        {
            // The toolbar is a root element, so it reports no parent and ignores assignments.
            return null;
        }

        set
        {            
        }

    }

    public ICVRootElement RootElement
    {
        get
        {
            return ContextualViewHelper.GetRoot(this);
        }
    }

    public bool AddChildElement(ICVElement element, ICVElement sibling, int location)
    {
        // Flow direction is applied before routing, so every kind of child, including groups and
        // the right-aligned panel, starts with the toolbar's direction.
        element.SetRightToLeft(IsFlowR2L);

        if (element is CVWidgetsGroup)
		{
            CVWidgetsGroup group = (CVWidgetsGroup)element;
            group.ParentElement = this;
			// Dictionary.Add throws if a group with the same element name is already registered.
			_widgetsGroup.Add(element.ElementName, group);
			return true;
		}
        else if (element is CVCustomizeDialog)
        {
            // A second dialog replaces the first one without returning it.
            _customizeDialog = (CVCustomizeDialog)element;
            _customizeDialog.ParentElement = this;
            return true;
        }
        else if (element is CVPanel && ((CVPanel)element).IsRightAligned)
        {
            // The panel goes into the last column of gridLayout rather than ContentHolder; for
            // example, with four column definitions it lands in column 3.
            RightAlignedPanel = element;
            ((FrameworkElement)element).SetValue(Grid.ColumnProperty, gridLayout.ColumnDefinitions.Count - 1);
            ContextualViewHelper.AddChildElement(gridLayout.Children, this, element, sibling, location);
            return true;
        }
        else
        {
            bool addResult = ContextualViewHelper.AddChildElement(ContentHolder.Elements, this, element, sibling, location);
            btnOverflow.Visibility = OverflowVisibility; //we need to keep the overflow button up-to-date
            return addResult;
        }
    }

    public ICVElement RemoveChildElement(string elementName)
    {
        // Lookup order mirrors where AddChildElement placed the element: dialog, groups,
        // right-aligned panel, then ContentHolder; the first match wins.
        if (_customizeDialog != null && _customizeDialog.ElementName == elementName)
        {
            CVCustomizeDialog removed = _customizeDialog;
            _customizeDialog = null;
            return removed;   
        }

        // Groups and the right-aligned panel are not kept in ContentHolder.
        if (_widgetsGroup.ContainsKey(elementName))
        {
            CVWidgetsGroup removedGroup = _widgetsGroup[elementName];
            _widgetsGroup.Remove(elementName);
            // The parent link set in AddChildElement is cleared so the detached group no longer
            // points at this toolbar.
            removedGroup.ParentElement = null;
            return removedGroup;
        }

        if (RightAlignedPanel != null && RightAlignedPanel.ElementName == elementName)
        {
            ICVElement removedPanel = ContextualViewHelper.RemoveChildElement(gridLayout.Children, this, elementName);
            RightAlignedPanel = null;
            return removedPanel;
        }

        return ContextualViewHelper.RemoveChildElement(ContentHolder.Elements, this, elementName);
    }

    public ICVElement ReplaceChildElement(string elementName, ICVElement element)
    {
        if (_customizeDialog != null && _customizeDialog.ElementName == elementName)
        {
            // The dialog slot accepts only another CVCustomizeDialog, and every other replacement
            // must be a CVPanel; groups and the right-aligned panel are not searched here.
            if (!(element is CVCustomizeDialog))
                throw new Exception("Cannot replace the customize dialog with a non-customize dialog widget");

            CVCustomizeDialog removed = _customizeDialog;
            _customizeDialog = element as CVCustomizeDialog;

            return removed;
        }
        
        if (!(element is CVPanel))
            throw new Exception("Cannot replace a child of the toolbar with a non-panel element");

        return ContextualViewHelper.ReplaceChildElement(ContentHolder.Elements, this, elementName, element);
    }

    public bool HasChildren()
    {
        // Counts only ContentHolder items plus the right-aligned panel, so a toolbar holding just
        // groups or a dialog reports no children.
        return GetChildCount() != 0;
    }

    public bool HasVisibleContent
    {
        get
        {
            // Check if the right aligned panel has any real children visible
            if (RightAlignedPanel is ICVParent)
            {
                if ((RightAlignedPanel as ICVParent).HasVisibleContent)
                    return true;
            }

            foreach (object child in ContentHolder.Elements) // Don't Count the Overflow Button
            {
                // Dont count empty panels
                if (child is ICVElement && (child as ICVElement).ShowElement)
                {
                    // Panels count only if they themselves contain something visible; plain
                    // elements count as soon as ShowElement is true.
                    if (!(child is ICVParent) || (child as ICVParent).HasVisibleContent)
                        return true;
                }
            }
            return false;
        }
    }

    public int GetChildCount()
    {
        int childCount = ContentHolder.Elements.Count;

        // Example: three ContentHolder elements plus a right-aligned panel give a count of 4.
        childCount += (RightAlignedPanel == null ? 0 : 1);

        return childCount;
    }

    public ICVElement GetChild(int index)
    {
		if(index >= GetChildCount() )
			return null;
        
        //* Return the right aligned panel as the last element
        if (index == ContentHolder.Elements.Count)
            return RightAlignedPanel;

        return ContentHolder.Elements[index] as ICVElement;
    }

    public void ReplaceAttribute(XAttributeData attribute)
    {
        if (attribute == null)
            return;

        // The shared helper is called first for every attribute; the switch then adds the
        // toolbar's own handling for the names it knows.
        ContextualViewHelper.ReplaceAttribute(this, attribute);
        
        switch (attribute.Name)
        {
            case "R2L":
                bool bRightToLeft = false;
                
                if (bool.TryParse(attribute.Value, out bRightToLeft))
                {
                    SetRightToLeft(bRightToLeft);
                }

                break;

            case "customize":
                // Any "customize" attribute enters customize mode, whatever its value.
                this.IsCustomizing = true;

                break;

            case "dismiss_popup":
                
                uint dwInputId = uint.MaxValue;
                // uint.TryParse assigns its out value in every case, so an unparsable value leaves
                // dwInputId at 0 rather than uint.MaxValue.
                uint.TryParse(attribute.Value, out dwInputId);

                // Only popups added through RegisterPopup are checked, and only open ones that
                // match the input id are dismissed.
                foreach (HostPopup popup in _myPopups)
                {
                    if (popup.IsOpen && popup.ShouldDismissByInputID(dwInputId))
                        PopupController.Instance.ChangePopupVisibility(popup, PopupAction.POPUP_DISMISS, popup, null);
                }

                break;
            
            case "control_position":
                // Any value other than "bottom" (including a missing one) puts the toolbar at the
                // top.
                _positionedTop = attribute.Value != "bottom";
                NotifyPropertyChanged("TopColorOffset");
                NotifyPropertyChanged("BottomColorOffset");
                break;

            case "redraw":
                ForcePopulateGlobalOverflow();
                break;
        }
    }

    public ICVElement FindElementByName(string elementName, bool bImmediateDescendent)
    {
        // Search order: groups, the customize dialog, the right-aligned panel and, unless only
        // immediate children are wanted, its descendants, then ContentHolder.
        foreach (string strControlName in _widgetsGroup.Keys)
        {
            if (String.Compare(strControlName, elementName) == 0)
                return _widgetsGroup[elementName];
        }

        if (_customizeDialog != null && _customizeDialog.ElementName == elementName)
            return _customizeDialog;

        if (RightAlignedPanel is CVPanel)
        {
            if (RightAlignedPanel.ElementName == elementName)
                return RightAlignedPanel;

            if (!bImmediateDescendent)
            {
                ICVElement foundElement = ContextualViewHelper.FindElementByName(((CVPanel)RightAlignedPanel).ContentHolder.Elements, RightAlignedPanel, elementName, bImmediateDescendent);
                if (foundElement != null)
                    return foundElement;
            }
        }

        return ContextualViewHelper.FindElementByName(ContentHolder.Elements, this, elementName, bImmediateDescendent);
    }

    public ICVElement FindElementById(string id, bool bImmediateDescendent)
    {
        // Only ContentHolder is searched; groups, the dialog and the right-aligned panel are not
        // reached by id.
        return ContextualViewHelper.FindElementById(ContentHolder.Elements, this, id, bImmediateDescendent);
    }
	
    public ICVElement FindElementInGroupByName(string elementName)
    {
        // Searches only the direct children of each group, in dictionary enumeration order,
        // returning the first match.
        foreach (CVWidgetsGroup group in this._widgetsGroup.Values)
        {
            ICVElement foundElement = group.FindElementByName(elementName, true);
            if (foundElement != null)
                return foundElement;
        }

        return null;
    }

    #endregion ICVParent Interface

    #region ICVElement Interface

    public String ElementName
    {
        get { return _elementData.ElementName.Value; }
    }

    public XElementData ElementData
    {
        get
        {
            return _elementData;
        }
    }
	
    public void InitializeCommonAttributes()
    {
        // Badge images are loaded once here; a missing or unloadable badge leaves the matching
        // field null.
        ContextualViewHelper.InitializeElementAttributes(_elementData, this);
        // load images for the pen and finger
        XAttributeData fingerBadge = XElementData.GetAttribute("fingerBadge", _elementData.Attributes);
        if (fingerBadge != null)
        {
            _fingerImage = loadImage(fingerBadge.Value);
        }
        XAttributeData penBadge = XElementData.GetAttribute("penBadge", _elementData.Attributes);
        if (penBadge != null)
        {
            _penImage = loadImage(penBadge.Value);
        }

        XAttributeData isRightToLeft = XElementData.GetAttribute("R2L", _elementData.Attributes);
        if (isRightToLeft != null)
        {
            bool bRightToLeft = false;

            if (bool.TryParse(isRightToLeft.Value, out bRightToLeft))
            {
                SetRightToLeft(bRightToLeft);
            }
        }
    }
	
    private BitmapImage loadImage(String imagePath)
    {
        BitmapImage b = null;
        try
        {
        // A relative or malformed path makes the Uri constructor throw, which the catch turns into
        // a null result.
        Uri uri = new Uri(imagePath);
        b = new BitmapImage();
        b.BeginInit();
        // OnLoad reads the whole image into memory at EndInit, so the source is not kept open
        // afterwards.
        b.CacheOption = BitmapCacheOption.OnLoad;
        b.UriSource = uri;

        b.EndInit();
        }
        catch (Exception)
        {
            b = null; // will get caught later
        }
        return b;
    }

    public BitmapImage GetAdornerImage(String value)
    {
        // Matching is exact and case-sensitive; any other value, or a badge that failed to load,
        // yields null.
        if (value == "PEN")
            return this._penImage;
        else if (value == "FINGER")
            return this._fingerImage;

        return null;
    }

    public bool EnableElement
    {
        get { 
            // Enable, select and show state are fixed for the toolbar; all three setters discard
            // the value.
            return true; 
        }

        set 
        {
            /* do nothing */
        }
    }

    public bool? SelectElement
    {
        get 
        { 
            return false; 
        }

        set 
        {
            /* do nothing */
        }
    }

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

    public Size RecommendedSize
    {
        get
        {
            // Width and Height are the values OnSizeChanged writes back at 96 DPI, so before the
            // first size change this reflects whatever was set explicitly.
            return new Size(this.Width, this.Height);
        }
    }
    
    event EventHandler ICVElement.ElementSelected
    {
        // Subscriptions are discarded, so handlers attached through the interface are never
        // called.
        add { }
        remove { }
    }

    public void FinialInitialization()
    {
    }

    public void SetRightToLeft(bool isR2L)
    {
        this.FlowDirection = isR2L ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        if (ContentHolder != null)
        {
            // Every ContentHolder child is cast to ICVElement, so each item added there must
            // implement it.
            foreach (UIElement child in ContentHolder.Elements)
            {
                ((ICVElement)child).SetRightToLeft(isR2L);
            }
        }

        if (_customizeDialog != null)
            _customizeDialog.FlowDirection = this.FlowDirection;
    }

    public void OnCustomizeMode(object sender, CustomizeEventArgs args)
    {
        return;
    }

    public String WidgetStyle { get; set; }
    
    #endregion ICVElement Interface

    // called when a child becomes visible after being hidden
    public void ChildVisibilityChanged(ICVElement child)
    {
        // nothing needs to be done here
    }

    public bool ValidateUpdateData(XUpdateData updateData)
    {
        return true;
    }

    #region Event Handlers

    public void OnSizeChanged(Object sender, SizeChangedEventArgs e)
    {
        // The new size is stored back in 96-DPI units so RecommendedSize reports
        // device-independent values.
        this.Height = DPIConverter.ValueAt96DPI(this, e.NewSize.Height, true);
        this.Width = DPIConverter.ValueAt96DPI(this, e.NewSize.Width, true);

        ColumnDefinition firstColumn = gridLayout.ColumnDefinitions[0];
        // Example: new width 800, padding 8 on each side, a right-aligned panel 100 wide: 800 - 16
        // - 100 - 4 - 24 gives a MaxWidth of 656 for the content column.
        firstColumn.MaxWidth = e.NewSize.Width - MainPanelBorder.Padding.Right - MainPanelBorder.Padding.Left;

        if (RightAlignedPanel is UIElement)
        {
            firstColumn.MaxWidth -= ((UIElement)RightAlignedPanel).RenderSize.Width;
            firstColumn.MaxWidth -= 4; // Subtract 4 for the margin around it. 
        }
        firstColumn.MaxWidth -= 24; // width of the overflow button...

        //* Recalculate the overflow
        ForcePopulateGlobalOverflow();
    }

    public bool IsFlowR2L
    {
        get
        {
            return this.FlowDirection == FlowDirection.RightToLeft;
        }
    }

    #region Customization Support

    public bool IsCustomizing
    {
        get
        {
            // Customize mode is defined by this toolbar being the registered drop context, so the
            // getter needs no separate flag.
            return DragDropHelper.DropContext == this;
        }
        set
        {
            // Without a dialog the setter returns before updating btnOverflow.
            if (_customizeDialog == null) // absent a _customizeDialog, we have no customization we can do
                return;

            if (value)
            {
                // Requesting customize mode while the dialog is already visible only brings the
                // dialog forward; no events are raised again.
                if (_customizeDialog.Visibility == Visibility.Visible)
                {
                    _customizeDialog.Activate();
                    return;
                }

                DragDropHelper.RegiseterDropContext(this);

                if (CustomizeMode != null)
                    CustomizeMode(this, new CustomizeEventArgs(true));

                _customizeDialog.Show();
                // The handler is attached after Show; when the dialog's visibility later changes,
                // OnFinishCustomDialog ends customize mode.
                _customizeDialog.IsVisibleChanged += OnFinishCustomDialog;
            }
            else
            {
                DragDropHelper.UnregisterDropContext();

                if (CustomizeMode != null)
                    CustomizeMode(this, new CustomizeEventArgs(false));

                // The handler is detached before Hide so the visibility change caused by hiding
                // does not call OnFinishCustomDialog and re-enter this setter.
                _customizeDialog.IsVisibleChanged -= OnFinishCustomDialog;
                _customizeDialog.Hide();
                // Leaving customize mode may have changed the set of elements, so the overflow is
                // recalculated.
                ForcePopulateGlobalOverflow();
            }
            btnOverflow.Visibility = OverflowVisibility; // keep the overflow button up-to-date
        }
    }

    public DragDropHelper DragDropHelper
    {
        get
        {
            return _dragDropHelper;
        }
    }

    #endregion Customization Support

    #region ICViewController implementation

    public event CustomizeViewHandler CustomizeView;
    //* Notifications for when the element enters or exit cutomization mode
    public event EventHandler<CustomizeEventArgs> CustomizeMode;

    public void DoCustomizeView(object sender, String data)
    {
        if (CustomizeView != null)
            CustomizeView(this, data);
    }
	
    public event EventHandler<DragStartEventArgs> DragStarted;

    /// used to directly raise the DragStarted from the MainWindow... please don't use for other purposes
    public void DoDragStarted(DragStartEventArgs e)
    {
        if (DragStarted != null)
            DragStarted(this, e);
    }

    public event ElementClickedHandler ElementClicked;
    
    public event ElementVisibilityChangedHandler ElementVisibilityChanged
    {
        // Subscriptions are discarded, so this event never reaches a handler.
        add { }
        remove { }
    }

    #endregion ICViewController implementation
    
    #endregion Event Handlers

    #endregion Properties

    #region Customize Mode Support
    private void OnCustomizeClick(object sender, RoutedEventArgs e)
    {
        // Notifies the host through ElementClicked with command_id "customize".
        this.SendCustomizeUpdate("customize");
    }

    private void OnFinishCustomDialog(object sender, DependencyPropertyChangedEventArgs e)
    {
        // "customized" is sent before customize mode is left, so listeners are notified while the
        // drop context is still registered.
        this.SendCustomizeUpdate("customized");
        this.IsCustomizing = false;
    }

    private void SendCustomizeUpdate(String command)
    {
        HybridDictionary data = new HybridDictionary();

        foreach (DictionaryEntry o in this.ElementData.Attributes)
        {
            XAttributeData attribute = o.Value as XAttributeData;

            if (attribute == null)
                continue;

            // Every attribute of the element is forwarded, keyed by its name; an existing
            // attribute named command_id would make the Add below throw.
            data.Add(attribute.Name, attribute);
        }

        data.Add("command_id", new XAttributeData("UnicodeString", "command_id", command));

        // Nothing is sent when no handler is attached.
        if (ElementClicked != null)
            ElementClicked(this, data);
    }
    #endregion  Customize Mode Support


    //* The size of this element has changed to we must recalculate the overflow items 
    protected override Size ArrangeOverride(Size arrangeSize)
    {
        Size returnSize = base.ArrangeOverride(arrangeSize);

        // Runs after every arrange pass; PopulateGlobalOverflow itself returns early while
        // overflow items exist.
        PopulateGlobalOverflow();

        return returnSize;
    }

    public void PopulateGlobalOverflow()
    {
        //* if we already have overflow items, then exit
        if (GlobalOverflowController.Instance.HasOverflowItems)
            return; // We should not recalculate

        if (AnimationController.Instance.AnimationIsRunning)
        {
            // A running animation does not stop this pass; it also schedules one forced
            // recalculation once the animation finishes.
            AnimationController.Instance.OnAnimationFinished += Instance_OnAnimationFinished;
        }

        ColumnDefinition firstColumn = gridLayout.ColumnDefinitions[0];
        // Available width is the content column's MaxWidth minus the actual widths of columns 2
        // and 3 and the border padding, converted to 96 DPI.
        ContentHolder.AvailableWidth = DPIConverter.ValueAt96DPI(this, firstColumn.MaxWidth - gridLayout.ColumnDefinitions[3].ActualWidth - gridLayout.ColumnDefinitions[2].ActualWidth - MainPanelBorder.Padding.Right - MainPanelBorder.Padding.Left, true);
        
        ContentHolder.PopulateGlobalOverflow();
        
        //* Notify the button that the overflow items have changed so that he may show hidden items by changing its layout
        btnOverflow.Visibility = OverflowVisibility;

        // Tells the shared controller that this pass is done.
        GlobalOverflowController.Instance.CalculationCompleted();
    }

    void Instance_OnAnimationFinished(object sender, EventArgs e)
    {
        // Unsubscribes first so the handler fires once per animation.
        AnimationController.Instance.OnAnimationFinished -= Instance_OnAnimationFinished;

        ForcePopulateGlobalOverflow();
    }

    private void ForcePopulateGlobalOverflow()
    {
        // Queues ContentHolder for a layout refresh and invalidates arrange, so ArrangeOverride
        // runs and calls PopulateGlobalOverflow again.
        LayoutController.Instance.RegisterForLayoutRefresh(ContentHolder);
        LayoutController.Instance.RefreshLayout();
        
        this.InvalidateArrange();
    }

    public libAdaptiveUIWPF.Controllers.CVController Controller { get; set; }

    #region Popup Content Provider Implementation
    public CVPanel PopupPanel
    {
        // The popup content comes from the shared GlobalOverflowController, not from this toolbar.
        get { return GlobalOverflowController.Instance.PopupPanel; }
    }

    public void ReleasePanel()
    {
        GlobalOverflowController.Instance.ReleasePanel();
    }
    #endregion

    #region INotifyProperty Changed

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged(string info)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(info));
    }

    #endregion

    public void RegisterPopup(HostPopup popup)
    {
        // Registered popups are the only ones the "dismiss_popup" attribute can close; duplicates
        // are not checked.
        _myPopups.Add(popup);
    }

    public void UnRegisterAllPopups()
    {
        // Clears the list only; open popups are not closed.
        _myPopups.Clear();
    }

    #region Data
    private DragDropHelper                          _dragDropHelper = new DragDropHelper();
    /// <summary>
    /// Keyed by element name; filled by AddChildElement and emptied by RemoveChildElement.
    /// </summary>
    private Dictionary<String, CVWidgetsGroup>      _widgetsGroup = new Dictionary<String, CVWidgetsGroup>();
    private CVCustomizeDialog                       _customizeDialog = null;

    private XElementData                            _elementData;
    private BitmapImage                             _fingerImage = null;
    private BitmapImage                             _penImage = null;

    /// <summary>
    /// True means top placement, which sets TopColorOffset to 0 and BottomColorOffset to 1.
    /// </summary>
    private bool                                    _positionedTop = true;
    private List<HostPopup>                         _myPopups = new List<HostPopup>();

    #endregion Data
}
}
