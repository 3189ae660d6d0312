/*
 * A toggle button that opens a popup panel supplied by ContentProvider. A click builds a HostPopup
 * around a new CVPopup, docks the provider's PopupPanel in it, links the panel and its
 * IPopupNotifier children to the popup, and asks PopupController to show it. The Opened handler
 * places the popup arrow and publishes a notification; the Closed handler reverses the links,
 * hands the panel back through ReleasePanel and clears the references. While visible, the button
 * listens to the layout controller's PreviewLayout to dismiss an open popup, and it raises
 * PropertyChanged for its theme properties, which its own XAML binds to.
 */
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Widgets;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using libAdaptiveUIWPF.Marshalling;
using System.Collections.Specialized;

namespace libAdaptiveUIWPF.Controls
{
    /// <summary>
    /// Interaction logic for PanelButton.xaml
    /// </summary>
    public partial class PanelButton : ToggleButton, INotifyPropertyChanged, IPanelWidgetTheme
    {
        /// <summary>
        /// Set together in PanelButton_Click and cleared together in _popupElement_Closed.
        /// </summary>
        private HostPopup _popupElement;
        private CVPopup _overflowPopup;
        private CVPanel _currentPanel;

        public PanelButton()
        {
            // Bindings in the XAML resolve the Widget* properties on this instance.
            DataContext = this;
            InitializeComponent();
            // Both events re-raise WidgetInteriorFill because its value depends on IsMouseOver.
            MouseEnter += PannelButton_MouseEnterOrLeave;
            MouseLeave += PannelButton_MouseEnterOrLeave;
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(PanelButton_IsVisibleChanged);
            Click += new RoutedEventHandler(PanelButton_Click);
        }

        public IPopupContentProvider ContentProvider { get; set; }

        private void Instance_PreviewLayout(object sender, EventArgs e)
        {
            if ((_popupElement != null) && (_popupElement.IsOpen))
            {
                // If we change the layout when the popup is showing, then dismiss the popup (this breaks when there is more than one dynamic CV node
                // which is fairly edge case)
                PopupStatusShouldChange(_popupElement, PopupAction.POPUP_DISMISS);
            }
        }
        private void PannelButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateThemeProperties();
        }
        private void PannelButton_MouseEnterOrLeave(object sender, MouseEventArgs e)
        {
            NotifyPropertyChanged("WidgetInteriorFill");
        }
        private void PanelButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The PreviewLayout handler is attached only while the button is visible and
                // detached when it hides.
                LayoutController.Instance.PreviewLayout += Instance_PreviewLayout;
                UpdateThemeProperties();
            }
            else
            {
                LayoutController.Instance.PreviewLayout -= Instance_PreviewLayout;
            }

            if ((_popupElement != null) && (_popupElement.IsOpen))
            {
                // Can not be visible and open at the same time (happens when list is re-generated)
                PopupStatusShouldChange(_popupElement, PopupAction.POPUP_DISMISS);
            }  
        }

        private void PanelButton_Click(object sender, RoutedEventArgs e)
        {
            // The click does nothing without an ICVParent ancestor, while its root element is
            // customizing, or without a ContentProvider.
            var panelButtonFrame = DependencyObjectHelper.FindParentOfType<ICVParent>(this) as ICVParent;
            if ((panelButtonFrame == null) || (panelButtonFrame.RootElement.IsCustomizing))
            {
                return;
            }
            if (ContentProvider == null)
            {
                return;
            }

            // A click while the popup is open closes it instead of opening a new one.
            if ((_popupElement != null) && (_popupElement.IsOpen))
            {
                PopupStatusShouldChange(_popupElement, PopupAction.POPUP_DISMISS);
                return;
            }
            if (_currentPanel != null)
            {
                // A panel left from an earlier popup is torn down by running the Closed handler
                // directly before a new popup is built.
                _popupElement_Closed(this, new EventArgs());
            }

            _overflowPopup = new CVPopup(panelButtonFrame.ElementData);

            _popupElement = new HostPopup();
            _popupElement.AllowsTransparency = true;
            _popupElement.PlacementTarget = this;
            // With StaysOpen true the popup does not close on outside clicks; closing goes through
            // PopupController.
            _popupElement.StaysOpen = true;
            _popupElement.ParentElement = panelButtonFrame;
            _popupElement.HostButton = this;
            
            _popupElement.Opened += new EventHandler(_popupElement_Opened);
            _popupElement.Closed += new EventHandler(_popupElement_Closed);
            
            _popupElement.Child = _overflowPopup;
            _overflowPopup.ParentElement = _popupElement;

            _currentPanel = ContentProvider.PopupPanel;
            // Without a panel from the provider, nothing is shown.
            if (_currentPanel == null)
            {
                return;
            }
            _currentPanel.ParentElement = _overflowPopup;
            // The dock panel is emptied so it hosts only the current panel.
            _overflowPopup._dockPanel.Children.Clear();
            _overflowPopup._dockPanel.Children.Add(_currentPanel);
            _currentPanel.ParentPopup = _popupElement;
            // Each IPopupNotifier child gets the popup reference; _popupElement_Closed sets it
            // back to null.
            foreach (var child in _currentPanel.ContentHolder.Elements)
            {
                if (child is IPopupNotifier)
                {
                    (child as IPopupNotifier).ParentPopup = _popupElement;
                }
            }

            this.PopupStatusShouldChange(_popupElement, PopupAction.POPUP_SHOW);
        }

        private void _popupElement_Opened(object sender, EventArgs e)
        {
            HostPopup parentPopup = sender as HostPopup;
            if (parentPopup == null)
            {
                return;
            }
            CVPopup cvPopup = parentPopup.Child as CVPopup;
            if (cvPopup == null)
            {
                return;
            }

            // The arrow is aimed at the placement target, which is this button.
            cvPopup.SetPopupArrowPlacement(parentPopup.PlacementTarget as FrameworkElement);

            // This controls the touch-room shield - this should be dismissed if the popup is open.
            PublishPopupNotification(true);
        }

        void _popupElement_Closed(object sender, EventArgs e)
        {
            // After one teardown _currentPanel is null, so further calls return here and do
            // nothing.
            if ((_currentPanel == null) || (_overflowPopup == null) || (ContentProvider == null))
            {
                return;
            }

            // This controls the touch-room shield - this should be dismissed if the popup is open.
            PublishPopupNotification(false);

            foreach (var child in _currentPanel.ContentHolder.Elements)
            {
                if (child is IPopupNotifier)
                {
                    (child as IPopupNotifier).ParentPopup = null;
                }
            }
            _currentPanel.ParentPopup = null;
            _currentPanel = null;
            // Removing the panel from the dock panel detaches it from the visual tree before it
            // goes back through ContentProvider.ReleasePanel.
            _overflowPopup._dockPanel.Children.Clear();
            ContentProvider.ReleasePanel();
            _overflowPopup = null;
            _popupElement = null;

        }

        private void PublishPopupNotification(bool bVisible)
        {
            HybridDictionary moreMarshalledAttributes = new HybridDictionary();
            // The text is the inverse of bVisible: opening sends "false", closing sends "true".
            XAttributeData dismiss = new XAttributeData("bool", "dismiss", bVisible ? "false" : "true");
            moreMarshalledAttributes.Add("popupdismiss", dismiss);
            moreMarshalledAttributes.Add("name_override", new XAttributeData("UnicodeString", "name", "com.melvinor.feature.popup.dismiss"));
            // The notification is sent as an element click from the provider, with the extra
            // attributes passed along.
            ContentProvider.Controller.OnElementClick(ContentProvider, moreMarshalledAttributes);            
        }
        
        public void PopupStatusShouldChange(HostPopup popup, PopupAction action)
        {
            // All showing and dismissing goes through PopupController with this button's
            // ContentProvider.
            PopupController.Instance.ChangePopupVisibility(popup, action, ContentProvider, null);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        public Thickness WidgetMargins
        {
            get
            {
                return PanelWidgetThemeHelper.DefaultWidgetMargins(this);
            }
        }

        public CornerRadius WidgetCorners
        {
            get
            {
                return PanelWidgetThemeHelper.DefaultWidgetCorners(this);
            }
        }

        public Thickness WidgetPanelBorders
        {
            get
            {
                return PanelWidgetThemeHelper.DefaultWidgetPanelBorders(this);
            }
        }

        public Brush WidgetPanelBorderBrush
        {
            get
            {
                return PanelWidgetThemeHelper.DefaultWidgetPanelBorderBrush(this);
            }
        }

        public Thickness WidgetInteriorBorders
        {
            get
            {
                return PanelWidgetThemeHelper.DefaultWidgetInteriorBorders(this);
            }
        }

        public Brush WidgetInteriorBorderBrush
        {
            get
            {
                return PanelWidgetThemeHelper.DefaultWidgetInteriorBorderBrush(this);
            }
        }

        public Brush WidgetInteriorFill
        {
            get
            {
                // Mouse-over takes precedence over pressed; FindResource throws if either resource
                // key cannot be found.
                if (IsMouseOver)
                {
                    return FindResource("FillMouseOver") as Brush;
                }
                if (IsPressed)
                {
                    return FindResource("FillPressed") as Brush;
                }
                return PanelWidgetThemeHelper.DefaultWidgetInteriorFill(this);
            }
        }
        /// <summary>
        /// Raising all seven names makes every theme binding re-read its value; this runs on
        /// becoming visible and on resize.
        /// </summary>
        public void UpdateThemeProperties()
        {
            NotifyPropertyChanged("WidgetCorners");
            NotifyPropertyChanged("WidgetMargins");
            NotifyPropertyChanged("WidgetPanelBorders");
            NotifyPropertyChanged("WidgetPanelBorderBrush");
            NotifyPropertyChanged("WidgetInteriorBorders");
            NotifyPropertyChanged("WidgetInteriorBorderBrush");
            NotifyPropertyChanged("WidgetInteriorFill");
        }

    }
}
