/*
 * Hosts a group of widgets in the `ContentHolder` part of a WPF `Grid` and configures it from
 * element data attributes: bound, h_bound, orientation, resizable, separated, right_align,
 * customization_visibility and style. Margin, separator and overflow properties that XAML binds to
 * are refreshed by raising PropertyChanged whenever size, visibility, layout or those attributes
 * change. Visibility requests through `ShowElement` only record a target state and register with
 * `AnimationController`. `Animate` then applies that state, sliding the panel in or out on its X
 * scale when the root is a `CVToolBar`. Items that `ContentHolder` reports as overflow are copied
 * into a lazily built popup panel served through `PopupPanel`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

using libAdaptiveUIWPF.Marshalling;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Controls;

namespace libAdaptiveUIWPF.Widgets
{
    /// <summary>
    ///     This widget is to hold all widget elements in a panel.
    /// </summary>
    public partial class CVPanel : Grid, ICVElement, INotifyPropertyChanged,
                                   ICVParent, IPopupNotifier, IPopupContentProvider,
                                   ICVAnimatable
    {
        /// <summary>
        /// Element description that drives every attribute read. Only the data constructor sets it,
        /// so members that read it, such as `ElementName`, `WidgetStyle`'s setter and `ToString`,
        /// expect that constructor to have been used.
        /// </summary>
        private XElementData _elementData;

        /// <summary>
        /// Right margin reserved when the panel is resizable and has visible content.
        /// `DealAvailableWidth` also uses it as the gap after the separator and after the overflow
        /// button.
        /// </summary>
        public const double RESIZABLE_MARGIN = 4;
        private bool _resizeable = false;
        public bool IsRightAligned { get; private set; }

        public CVPanel()
        {
            // Binding the panel to itself lets the XAML bind directly to `SeparatorVisibility`,
            // `OverflowVisibility`, `PanelMargins` and `WidgetStyle`.
            DataContext = this;
            DependencyObjectHelper.FindDescendentOfType<CVToolBar>(this);
            InitializeComponent();
        }

        public CVPanel(XElementData data)
        {
            // Order matters here. `InitializePanelProperties` touches `ContentHolder`,
            // `btnOverflow` and `panelSeparator`, which exist only after `InitializeComponent`,
            // and the handlers are hooked after the properties are set.
            DataContext = this;
            _elementData = data;
            InitializeCommonAttributes();
            InitializeComponent();
            InitializePanelProperties();
            SizeChanged += new SizeChangedEventHandler(CVPanel_SizeChanged);
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(CVPanel_IsVisibleChanged);
            // Gives the overflow button this panel as its popup content provider, the role
            // `PopupPanel` fills.
            btnOverflow.ContentProvider = this;
        }

        private void InitializePanelProperties()
        {
            // Each parse call receives the current value as its default, so a missing attribute
            // leaves the XAML or field default in place.
            ContentHolder.Bound = AttributeValueParser.ParseInt(_elementData, "bound", ContentHolder.Bound);
            ContentHolder.HBound = AttributeValueParser.ParseInt(_elementData, "h_bound", ContentHolder.HBound);
            ContentHolder.OnLayoutCompleted += new EventHandler<EventArgs>(ContentHolder_OnLayoutCompleted);

            // Orientation is only changed when the attribute is present. Otherwise `ContentHolder`
            // keeps its own orientation.
            XAttributeData orientation = XElementData.GetAttribute("orientation", _elementData.Attributes);
            if (orientation != null)
                ContentHolder.Orientation = ParseOrientation(orientation.Value);

            // Setting `Resizeable` and `Separated` through their setters raises the binding
            // notifications right away.
            Resizeable = AttributeValueParser.ParseBool(_elementData, "resizable", Resizeable);
            Separated = AttributeValueParser.ParseBool(_elementData, "separated", Separated);
            IsRightAligned = AttributeValueParser.ParseBool(_elementData, "right_align", false);
            VisibilityCustomizable = AttributeValueParser.ParseString(_elementData, "customization_visibility", "none");
            // Applied last, so children already present in `ContentHolder` receive the style
            // unless it is panel-specific.
            UpdateWidgetStyle(_elementData.GetElementValue("style"));
        }

        public override string ToString()
        {
            return "Panel: " + ElementData.ElementName + "; " + base.ToString();
        }

        private void CVPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Separator placement and visibility depend on `IsVisible` of this panel and its
            // ancestors, so every dependent binding is re-evaluated here.
            NotifyPropertyChanged("Resizeable");
            NotifyPropertyChanged("PanelMargins");
            NotifyPropertyChanged("Separated");
            NotifyPropertyChanged("SeparatorVisibility");
            NotifyPropertyChanged("OverflowVisibility");
        }

        private void CVPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            NotifyPropertyChanged("Resizeable");
            NotifyPropertyChanged("PanelMargins");
            NotifyPropertyChanged("Separated");
            NotifyPropertyChanged("SeparatorVisibility");
            NotifyPropertyChanged("OverflowVisibility");
            // A size change can move the separator relative to the right edge or show the overflow
            // button, so child theming is redone as well.
            UpdateTheme();
        }

        private void ContentHolder_OnLayoutCompleted(object sender, EventArgs e)
        {
            // A finished layout can change the set of overflow items, so the separator and
            // overflow button bindings are refreshed.
            NotifyPropertyChanged("Separated");
            NotifyPropertyChanged("SeparatorVisibility");
            NotifyPropertyChanged("OverflowVisibility");
        }

        private int ParseOrientation(string p)
        {
            // Only the first character is examined, case-insensitively. For example "Vertical"
            // gives 0, "horizontal" gives 1 and "1" gives 1, while an empty string or any other
            // text gives 0.
            if (p.Length == 0)
                return 0;

            p = p.ToLower();
            p = p.Substring(0, 1);
            switch (p)
            {
                case "0":
                    return 0;
                case "1":
                    return 1;
                case "v":
                    return 0;
                case "h":
                    return 1;
                default:
                    return 0;
            }
        }

        private bool IsStylePanelSpecific()
        {
            // Panels styled "toolbar" or "presets" keep that style to themselves.
            // `UpdateWidgetStyle` and `AddChildElement` then do not push it down to children.
            return "toolbar" == WidgetStyle || "presets" == WidgetStyle;
        }

        #region HostPopup methods
        /// <summary>
        /// When set, `AddChildElement` passes this popup on to each added child that implements
        /// `IPopupNotifier`.
        /// </summary>
        public HostPopup ParentPopup
        {
            get;
            set;
        }
        #endregion

        #region Visibility properties
        public bool Resizeable 
        { 
            get {return _resizeable;}
            private set
            {
                 // All five notifications are raised because `PanelMargins`, `SeparatorVisibility`
                 // and `DealAvailableWidth` read this flag.
                 _resizeable = value;
                 // Update display margin. So the separator will show at the right location.
                 NotifyPropertyChanged("Resizeable");
                 NotifyPropertyChanged("PanelMargins");
                 NotifyPropertyChanged("Separated");
                 NotifyPropertyChanged("SeparatorVisibility");
                 NotifyPropertyChanged("OverflowVisibility");

            } 
        }
        
        private bool _separated = false;
        public bool Separated 
        { 
            get {return _separated;}
            private set
            {
                 // Same set of notifications as `Resizeable`, since separator visibility and
                 // margins are computed from both flags.
                 _separated = value;
                 // Update display margin. So the separator will show at the right location.
                 NotifyPropertyChanged("Resizeable");
                 NotifyPropertyChanged("PanelMargins");
                 NotifyPropertyChanged("Separated");
                 NotifyPropertyChanged("SeparatorVisibility");
                 NotifyPropertyChanged("OverflowVisibility");
            } 
        }

        private string _visibilityCustomizable = "none";
        public string VisibilityCustomizable
        {
            get { return _visibilityCustomizable; }
            set
            {
                _visibilityCustomizable = value;
                // Only "hidden" acts, and only when the panel is currently meant to be shown. It
                // then clears the target state, queues the hide animation and tells the parent so
                // it can relayout and re-animate. Any other value does not bring a hidden panel
                // back.
                if (_visibilityCustomizable == "hidden")
                {
                    if (_postAnimationVisibility)
                    {
                        _postAnimationVisibility = false;
                        AnimationController.Instance.RegisterForAnimation(this);

                        if (ParentElement != null)
                            ParentElement.ChildVisibilityChanged(this);
                    }
                }
            }
        }

        public Visibility SeparatorVisibility
        {
            get
            {
                // A separator that would sit on the panel's right edge is suppressed regardless of
                // the `Separated` flag.
                if (PanelWidgetThemeHelper.IsAlongRightPanelEdge(panelSeparator))
                    return Visibility.Collapsed;

                // A separator also disappears when this panel or any `CVPanel` above it is not
                // visible.
                if (!Separated || !IsOnVisiblePanel())
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        public Visibility OverflowVisibility
        {
            get
            {
                // The overflow button appears as soon as `ContentHolder` has at least one item
                // that did not fit.
                if (ContentHolder.OverflowItems.Count > 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Thickness PanelMargins
        {
            get
            {
                // For example, a resizable panel with at least one shown child gets a right margin
                // of 4. A resizable panel whose children are all hidden gets no margin.
                if (Resizeable && HasVisibleContent)
                    return new Thickness(0, 0, RESIZABLE_MARGIN, 0);
                else
                    return new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Starts unbounded. The setter stores the raw value, and `DealAvailableWidth` works from
        /// this raw field rather than from the DPI-converted value the getter returns.
        /// </summary>
        double _availableWidth = double.PositiveInfinity;
        public double AvailableWidth
        {
            get
            {
                return DPIConverter.ValueAt96DPI(this, _availableWidth, true);
            }
            set
            {
                _availableWidth = value;
                // Recomputes the width handed to `ContentHolder` immediately on each assignment.
                DealAvailableWidth();
            }
        }

        #endregion


        private bool IsOnVisiblePanel()
        {   
            // The walk checks only `CVPanel` ancestors. Other parent types are stepped through
            // without testing their visibility.
            if (!IsVisible)
                return false;

            ICVElement parentElement = ParentElement;
            while (parentElement != null)
            {
                if (parentElement is CVPanel && !(parentElement as CVPanel).IsVisible)
                    return false;
                parentElement = parentElement.ParentElement;
            }

            return true;
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on the UI thread of the caller. Nothing is raised when no binding
        /// is attached.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion //INotifyPropertyChanged implementation

        #region ICVElement implementation
        /// <returns>
        /// Our parent container
        /// </returns>
        public ICVParent ParentElement { get; set; }
        public ICVRootElement RootElement 
        { 
            get 
            {
                // Resolved on every access. The animation code checks it to decide whether it runs
                // inside a `CVToolBar`.
                return ContextualViewHelper.GetRoot(this); 
            } 
        }

        public Size RecommendedSize
        {
            get
            {
                // With orientation 1 the shown children are stacked. For children of 30x20 and
                // 40x25 the result is width 40 (the maximum) and height 45 (the sum).
                if (ContentHolder.Orientation == 1)
                {
                    double nMaxWidth = 0;
                    double nTotalHeight = 0;
                    foreach (ICVElement child in ContentHolder.Elements)
                    {
                        if (child.ShowElement)
                        {
                            Size size = child.RecommendedSize;
                            if (size.Width > nMaxWidth)
                                nMaxWidth = size.Width;
                            nTotalHeight += size.Height;
                        }
                    }
                    return new Size(nMaxWidth, nTotalHeight);
                }
                else if (ContentHolder.Orientation == 0)
                {
                    double nMaxHeight = 0;
                    double nTotalWidth = 0;
                    foreach (ICVElement child in ContentHolder.Elements)
                    {
                        if (child.ShowElement)
                        {
                            Size size = child.RecommendedSize;
                            if (size.Height > nMaxHeight)
                                nMaxHeight = size.Height;
                            nTotalWidth += size.Width;
                        }
                    }
                    return new Size(nTotalWidth, nMaxHeight);
                }

                // Any other orientation value falls back to the panel's own `Width` and `Height`,
                // which are NaN in WPF unless they were set.
                return new Size(this.Width, this.Height);
            }
        }
        #endregion


        #region ICVParent implementation
        public bool AddChildElement(ICVElement element, ICVElement sibling, int location)
        {
            // The child inherits this panel's style unless the style is panel-specific. The
            // child's own `WidgetStyle` setter may still ignore it.
            if (!IsStylePanelSpecific())
                element.WidgetStyle = this.WidgetStyle;

            if (ParentPopup != null && element is IPopupNotifier)
            {
                (element as IPopupNotifier).ParentPopup = ParentPopup;
            }

            // The child takes this panel's flow direction at insertion time.
            element.SetRightToLeft((FlowDirection.Equals(FlowDirection.RightToLeft)));
            // The parent panel is set Hidden while `ShowElement` still holds true. When its
            // animation pass runs, `SlideAnimation` sees a shown panel that is not Visible and
            // shows it again, animated inside a toolbar.
            if (ParentElement is CVPanel)
            {
                ((ParentElement as CVPanel).Visibility) = Visibility.Hidden;
                AnimationController.Instance.RegisterForAnimation(ParentElement as CVPanel);
            }

            // Insertion relative to `sibling` and `location` is left to the shared helper, whose
            // result is returned.
            return ContextualViewHelper.AddChildElement<Collection<UIElement>>(this.ContentHolder.Elements, this, element,
                                                                        sibling, location);            
        }

        public ICVElement RemoveChildElement(string elementName)
        {
            // An overflow popup panel that currently holds items is emptied and discarded before
            // removal. The next `PopupPanel` access then rebuilds it from current overflow items.
            if (_overflowPanel != null)
            {
                if (_overflowPanel.ContentHolder.Elements.Count > 0)
                {
                    _overflowPanel.ContentHolder.Elements.Clear();
                    _overflowPanel = null;
                }
            }

            // The lookup covers immediate children only, as the true flag requests.
            ICVElement element = ContextualViewHelper.FindElementByName(ContentHolder.Elements, this, elementName, true);
            ContentHolder.Elements.Remove(element as UIElement);
            element.ParentElement = null;
            return element;
        }

        public ICVElement ReplaceChildElement(string elementName, ICVElement element)
        {
            return ContextualViewHelper.ReplaceChildElement<Collection<UIElement>>(ContentHolder.Elements, this, elementName, element);
        }

        public bool HasChildren()
        {
            // Counts every element in `ContentHolder`, including hidden ones.
            return GetChildCount() != 0;
        }

        public bool HasVisibleContent
        {
            get
            {
                // The check recurses. A child counts only if it is shown and is either a leaf or a
                // parent that itself has visible content. For example, a panel whose only child is
                // a shown but empty sub-panel reports false. Elements that are not `ICVElement`
                // are ignored.
                if (!ShowElement)
                    return false;

                foreach (UIElement el in ContentHolder.Elements)
                {
                    if ((el is ICVElement) && (el as ICVElement).ShowElement)
                    {
                        if (!(el is ICVParent && !(el as ICVParent).HasVisibleContent))
                            return true;
                    }
                }

                return false;
            }
        }

        public int GetChildCount()
        {
            return this.ContentHolder.Elements.Count;
        }

        public ICVElement GetChild(int index)
        {
            // Indices past the end return null. So does an element that does not implement
            // `ICVElement`.
            if (index >= GetChildCount())
                return null;

            return this.ContentHolder.Elements[index] as ICVElement;
        }

        public void ReplaceAttribute(XAttributeData attribute)
        {
            // Common attribute handling happens first. The switch then handles four panel-specific
            // names, and any other name gets no further handling here.
            ContextualViewHelper.ReplaceAttribute(this, attribute);

            try
            {
                switch (attribute.Name)
                {
                    case "bound":
                        ContentHolder.Bound = int.Parse(attribute.Value);
                        break;
                    case "h_bound":
                        ContentHolder.HBound = int.Parse(attribute.Value);
                        break;
                    case "style":
                        UpdateWidgetStyle(attribute.Value);
                        break;
                    case "customization_visibility":
                        VisibilityCustomizable = attribute.Value;
                        break;
                }

            }
            catch (Exception)
            {
                // simply ignore
            }
        }

        public ICVElement FindElementByName(String elementName, bool bImmediateDescendent)
        {
            return ContextualViewHelper.FindElementByName(ContentHolder.Elements, this, elementName, bImmediateDescendent);
        }

        public ICVElement FindElementById(string id, bool bImmediateDescendent)
        {
            return ContextualViewHelper.FindElementById(this.ContentHolder.Elements, this, id, bImmediateDescendent);
        }
        #endregion //ICVParent implementation


        #region ICVElement implementation

        public String ElementName
        {
            get { return _elementData.ElementName.Value; }
        }

        public XElementData ElementData
        {
            get { return _elementData; }
        }

        public void InitializeCommonAttributes()
        {
            ContextualViewHelper.InitializeElementAttributes(_elementData, this);
        }

        public bool EnableElement
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool? SelectElement
        {
            // Panels are never selectable. Reads always give false and writes are discarded.
            get { return false; }
            set { }
        }

        public bool ShowElement
        {
            // Returns the target visibility. The actual `Visibility` only follows once
            // `SlideAnimation` runs for this panel.
            get { return _postAnimationVisibility; }
            set
            {
                // While customization visibility is "hidden", every request to show is turned into
                // a request to hide.
                if (_visibilityCustomizable == "hidden")
                    value = false;

                // Only a real change queues an animation, so repeated assignments of the same
                // value do nothing.
                if (_postAnimationVisibility != value)
                {
                    _postAnimationVisibility = value;
                    AnimationController.Instance.RegisterForAnimation(this);
                }
            }
        }

        private string _widgetStyle;

        private void UpdateWidgetStyle(string newStyle)
        {
            // The style is stored and announced even for panel-specific styles. Only propagation
            // to children is skipped.
            _widgetStyle = newStyle;

            NotifyPropertyChanged("WidgetStyle");

            if (IsStylePanelSpecific())
                return;
            foreach (UIElement element in ContentHolder.Elements)
                (element as ICVElement).WidgetStyle = _widgetStyle;
        }

        public string WidgetStyle
        {
            get { return _widgetStyle; }
            set
            {
                // A style given in the panel's own element data wins. For example, a panel
                // declaring "toolbar" ignores the style its parent tries to push.
                String style = _elementData.GetElementValue("style");
                if (style != null && style.Length > 0)
                    return;

                UpdateWidgetStyle(value);
            }
        }

        #region Event handler not supported

        // ICVElement implementation
        event ElementClickedHandler ICVElement.ElementClicked
        {
            // Panels raise no click or selection events, so subscriptions are silently dropped.
            add { /* do nothing */ }
            remove { /* do nothing */ }
        }

        // ICVElement implementation
        event EventHandler ICVElement.ElementSelected
        {
            add { /* do nothing */ }
            remove { /* do nothing */ }
        }
        #endregion

        public void FinialInitialization()
        {
        }

        public void SetRightToLeft(bool isR2L)
        {
            // Applied recursively, so every nested widget follows the same direction.
            FlowDirection = (isR2L) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            foreach (UIElement element in ContentHolder.Elements)
                (element as ICVElement).SetRightToLeft(isR2L);
        }

        public void OnCustomizeMode(object sender, CustomizeEventArgs args)
        {
            // While this flag is set, `SlideAnimation` switches visibility immediately instead of
            // animating.
            _isCustomizing = args.IsCustomizing;
        }
        #endregion // ICVElement implementation

        public void ChildVisibilityChanged(ICVElement child)
        {
            // A child's visibility change affects layout, so the layout owner is asked to refresh
            // this holder.
            ContentHolder.LayoutOwner.RegisterForLayoutRefresh(ContentHolder);

            // Non-panel children also re-queue this panel for animation, so that `SlideAnimation`
            // re-applies its target visibility. Nested panels do not trigger it.
            if (!(child is CVPanel))
                AnimationController.Instance.RegisterForAnimation(this);
        }

        #region ICVAnimatable
        public void Animate()
        {
            // Called for panels queued through
            // `AnimationController.Instance.RegisterForAnimation`. It applies the pending target
            // visibility.
            SlideAnimation();
        }

        public void StopAnimation()
        {
            // Stopping only applies inside a toolbar root and while this panel owns a running
            // animation.
            if (RenderTransform != null && RootElement is CVToolBar)
                if (IsSelfAnimating())
                {
                    if (!RenderTransform.IsFrozen)
                        RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                    // The transform type identifies which animation was running. Hide uses a
                    // `TransformGroup` and show uses a bare `ScaleTransform`. The matching
                    // completion handler is then run directly to finish the transition.
                    if (RenderTransform is TransformGroup)
                        slideAni_HideCompleted(this, new EventArgs());
                    else
                        slideAni_ShowCompleted(this, new EventArgs());
                }
        }
        #endregion

        #region Animation
        /// <summary>
        /// Target visibility awaiting animation. It starts true so a new panel counts as shown.
        /// </summary>
        private bool _postAnimationVisibility = true;
        private bool _isCustomizing = false;

        private void SlideAnimation()
        {
            // 1) Exclude ToolBar panel, else it may cause layout problem for item already been layout
            // 2) customize mode is not supported due to drawing problem
            if (!(RootElement is CVToolBar) || IsAnyOneAnimating() || _isCustomizing)
            {
                if (IsSelfAnimating())
                    StopAnimation();
                // The immediate path collapses a hidden panel, while the animated path leaves it
                // Hidden.
                Visibility = _postAnimationVisibility ? Visibility.Visible : Visibility.Collapsed;
                return;
            }

            if (_postAnimationVisibility)
            {
                // Show... (a hidden panel is Hidden or Collapsed)
                if (Visibility != Visibility.Visible)
                {
                    Visibility = Visibility.Visible;

                    // Show grows the X scale from 0 to 1 over 0.2 seconds, with 10% acceleration
                    // and 10% deceleration.
                    DoubleAnimation Da = new DoubleAnimation();
                    Da.From = 0;
                    Da.To = 1;
                    Da.AutoReverse = false;
                    Da.Duration = new Duration(TimeSpan.FromSeconds(0.2));
                    Da.AccelerationRatio = 0.1;
                    Da.DecelerationRatio = 0.1;

                    Da.Completed += new EventHandler(slideAni_ShowCompleted);

                    ScaleTransform st = new ScaleTransform();
                    RenderTransform = st;

                    // Horizontal expanding, we can't use height here as it will:
                    // 1) needs extra handling for wpfsurfaceholder before animation.
                    // 2) Combining with padding, width may miss some pixel (not sure about height)
                    // 3) Every panel have different height. Using the same scale time, height will animate in 
                    //    different time. This will lead to visual problem
                    // As all width will use the available width given by parent, it will not have the same issue
                    st.BeginAnimation(ScaleTransform.ScaleXProperty, Da);

                    // Marks both this panel and the shared controller as animating until
                    // `slideAni_ShowCompleted` runs.
                    UpdateAnimationStatus(true);
                }
            }
            else
            {
                // Hide...
                if (Visibility == Visibility.Visible)
                {
                    // A panel being hidden inside a parent panel is moved out of the parent's
                    // `ContentHolder` into the parent's outer `Grid`, column 0. The guard skips
                    // this move if the panel is already there. While it shrinks there, the holder
                    // can lay out the remaining items without it.
                    if (ParentElement is CVPanel && !(ParentElement as CVPanel).Children.Contains(this))
                    {
                        this.SetValue(Grid.ColumnProperty, 0);
                        (ParentElement as CVPanel).ContentHolder.Children.Remove(this);
                        (ParentElement as CVPanel).Children.Add(this);

                        // Hide shrinks the X scale from 1 to 0 over 0.15 seconds, with the same
                        // easing ratios as show.
                        DoubleAnimation Da = new DoubleAnimation();
                        Da.From = 1;
                        Da.To = 0;
                        Da.AutoReverse = false;
                        Da.Duration = new Duration(TimeSpan.FromSeconds(0.15));
                        Da.AccelerationRatio = 0.1;
                        Da.DecelerationRatio = 0.1;

                        Da.Completed += new EventHandler(slideAni_HideCompleted);

                        TransformGroup tg = new TransformGroup();

                        ScaleTransform st = new ScaleTransform();
                        tg.Children.Add(st);

                        // The panel's origin offset relative to the parent panel is applied as a
                        // horizontal translation after the scale, so the shrinking panel is drawn
                        // at that X position.
                        Point pt = TransformToAncestor(ParentElement as CVPanel).Transform(new Point(0, 0));
                        tg.Children.Add(new TranslateTransform(pt.X, 0));

                        RenderTransform = tg;
                        st.BeginAnimation(ScaleTransform.ScaleXProperty, Da);

                        UpdateAnimationStatus(true);

                        // We need to update layout here as we have moved the item
                        // to the parent panel. This may lead to wrong layout of new inserted item.
                        (RootElement as CVToolBar).InvalidateArrange();
                    }
                    else
                        Visibility = Visibility.Hidden;
                }
            }
        }

        private void slideAni_ShowCompleted(object sender, EventArgs e)
        {
            // The guard makes the handler run once, whether it is reached from the animation's
            // Completed event or from `StopAnimation`.
            if (!IsSelfAnimating())
                return;
            
            UpdateAnimationStatus(false);
            this.RenderTransform = null;

            NotifyPropertyChanged("Resizeable");
            NotifyPropertyChanged("PanelMargins");
            NotifyPropertyChanged("Separated");
            NotifyPropertyChanged("SeparatorVisibility");
            NotifyPropertyChanged("OverflowVisibility");

            // The parent is re-themed when there is one, since the reappearance may change which
            // siblings sit at its edges.
            if (ParentElement is CVPanel)
                (ParentElement as CVPanel).UpdateTheme();
            else
                UpdateTheme();

            if (RootElement is CVToolBar)
                (RootElement as CVToolBar).InvalidateArrange(); 
        }

        private void UpdateTheme()
        {
            // Walks `ContentHolder` recursively. Themed widgets update themselves, and nested
            // panels recurse.
            foreach (UIElement element in ContentHolder.Children)
            {
                if (element is IPanelWidgetTheme)
                    (element as IPanelWidgetTheme).UpdateThemeProperties();
                else if (element is CVPanel)
                    (element as CVPanel).UpdateTheme();
            }
            // The overflow button is themed only while it is actually visible.
            if (btnOverflow.IsVisible)
                btnOverflow.UpdateThemeProperties();
        }

        private void slideAni_HideCompleted(object sender, EventArgs e)
        {
            if (!IsSelfAnimating())
                return;

            this.RenderTransform = null;
            UpdateAnimationStatus(false);

            // If a show was requested while the hide was running, the panel's removal is skipped.
            // It still sits in the parent's outer `Grid`.
            if (_postAnimationVisibility)
                return;

            //Remove it from invisible parent if it was added in hide
            Visibility = Visibility.Hidden;
            if (ParentElement != null)
            {
                (ParentElement as CVPanel).Children.Remove(this);
                if (ParentElement is CVPanel)
                    (ParentElement as CVPanel).UpdateTheme();
            }

            // We need to update here as we have moved the item to the parent.
            // We need this to update buddy margin. Or button margin will be too large!
            if (RootElement is CVToolBar)
                (RootElement as CVToolBar).InvalidateArrange();
        }

        private void UpdateAnimationStatus(bool isRunning)
        {
            // The controller's flag is shared by every panel. Finishing here clears it for all
            // panels, not only this one.
            _isSelfAnimating = isRunning;
            AnimationController.Instance.AnimationIsRunning = isRunning;
        }

        private bool _isSelfAnimating = false;
        private bool IsSelfAnimating()
        {
            return _isSelfAnimating;
        }

        private bool IsAnyOneAnimating()
        {
            return AnimationController.Instance.AnimationIsRunning;
        }
        #endregion

        #region Popup Support
        public void PopupStatusShouldChange(HostPopup popup,
                                            PopupAction action, HostPopup parent)
        {
            // Forwards the request to the popup controller with this panel as the source.
            PopupController.Instance.ChangePopupVisibility(popup, action, this, null);
        }

        public CVController Controller { get; set; }

        // Overflow Panel
        private CVPanel _overflowPanel = null;
        public CVPanel PopupPanel
        {
            get
            {
                // Built once from the same element data, so it parses the same attributes. Its
                // layout is handed to the global overflow controller, and an HBound of -1 is set.
                if (_overflowPanel == null)
                {
                    _overflowPanel = new CVPanel(_elementData);
                    _overflowPanel.ContentHolder.LayoutOwner = GlobalOverflowController.Instance;
                    _overflowPanel.ContentHolder.HBound = -1;
                    _overflowPanel.SetRightToLeft(FlowDirection.Equals(FlowDirection.RightToLeft));
                }

                // Every access refills the popup panel from the current overflow items and lays it
                // out again, so it always reflects the latest layout.
                if (_overflowPanel.ContentHolder.Elements.Count > 0)
                    _overflowPanel.ContentHolder.Elements.Clear();
                    
                foreach (UIElement element in ContentHolder.OverflowItems)
                    _overflowPanel.ContentHolder.Elements.Add(element);

                _overflowPanel.ContentHolder.Layout();
                return _overflowPanel;
            }
        }

        public void ReleasePanel()
        {
            // An empty popup panel is kept for reuse. Only a populated one is emptied, laid out
            // and dropped.
            if (_overflowPanel != null && _overflowPanel.ContentHolder.Elements.Count > 0)
            {
                _overflowPanel.ContentHolder.Elements.Clear();
                _overflowPanel.ContentHolder.Layout();
                _overflowPanel = null;
            }
        }
        #endregion // Popup Support

        public bool CanDragOff()
        {
            // Dragging off requires at least two countable items. For example, one button plus a
            // sub-panel holding one non-filler button gives 2, so the result is true.
            return NumberOfNonePanelActiveChildren() > 1;
        }

        /// <summary>
        /// Nested panels add their own counts instead of counting as one item. Filler `CVButton`s
        /// are excluded, and every other child counts once whether or not it is shown.
        /// </summary>
        public int NumberOfNonePanelActiveChildren()
        {
            int nCount = 0;

            for (int i=0; i<GetChildCount(); ++i)
            {
                ICVElement child = GetChild(i);
                if (child is CVPanel)
                {
                    CVPanel panel = child as CVPanel;
                    nCount += panel.NumberOfNonePanelActiveChildren();
                }
                else if (child is CVButton)
                {
                    if (!(child as CVButton).IsFiller)
                        nCount++;
                }
                else
                    nCount++;
            }

            return nCount;
        }

        private void DealAvailableWidth()
        {
            // A hidden panel gives its holder unlimited width.
            if (!ShowElement)
            {
                ContentHolder.AvailableWidth = double.PositiveInfinity;
                return;
            }

            // Worked example: available width 200 with a margin of 4 leaves 196. A 2-pixel
            // separator plus a margin of 4 leaves 190. A 16-pixel overflow button plus 4 leaves
            // 170. `RenderSize` widths are 0 before the parts are first rendered.
            double rest = _availableWidth - PanelMargins.Right;
            if (Separated)
                rest -= panelSeparator.RenderSize.Width + PanelMargins.Right;
            if (OverflowVisibility == Visibility.Visible)
                rest -= btnOverflow.RenderSize.Width + RESIZABLE_MARGIN;

            // A negative remainder is clamped to 0.
            ContentHolder.AvailableWidth = (rest > 0) ? rest : 0;
        }
    }
}
