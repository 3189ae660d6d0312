/*
 * Implements a toggle button for the adaptive toolbar whose look and behaviour come from an
 * XElementData config element. Icon path, tooltip, title, style and feature id are read at
 * construction and can be changed later through ReplaceAttribute. The checked state belongs to
 * SelectElement: the Checked/Unchecked handler pushes IsChecked back to that value. A click is
 * reported through ElementClicked with the element's attributes plus pointer and input ids from
 * the native library. A child added through AddChildElement is hosted in a HostPopup, and
 * PopupController shows and dismisses it. Most changes end in NotifyPropertyChanged and a
 * LayoutController theme refresh so the bound template re-reads the computed brushes, borders and
 * sizes. FinialInitialization must run once the button sits under a root element.
 */
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace libAdaptiveUIWPF.Widgets
{
    /// <summary>
    /// A button for the adaptive toolbar.
    /// </summary>
    public partial class CVButton : ToggleButton, ICVElement, INotifyPropertyChanged, IPanelWidgetTheme, ICVParent, IPopupNotifier
    {
        /// <summary>
        /// Native library used by both imports below; it must be loadable at runtime, or the first
        /// logging or click call throws DllNotFoundException.
        /// </summary>
        private const string DLL_NAME = "libAdaptiveUI.dll";

        /// <summary>
        /// Only the XElementData constructor assigns this; ElementName, ImagePath, SetRightToLeft
        /// and the WidgetStyle setter all dereference it.
        /// </summary>
        private XElementData _elementData;
        /// <summary>
        /// Cached icon. Null means not loaded yet or due for a reload, and TryLoadImage refills it
        /// on the next read of Image, ImageHeight or ImageWidth.
        /// </summary>
        private BitmapSource _image;
        private ICVParent _parentElement;
        private bool _isFiller;
        private bool _flipImageForR2L;
        /// <summary>
        /// Both badge adorners are created in FinialInitialization and added to or removed from the
        /// adorner layer by AddRemoveAdorner.
        /// </summary>
        private SelectedItemAdorner _penBadgeAdorner;
        private SelectedItemAdorner _fingerBadgeAdorner;
        /// <summary>
        /// Popup hosting this button's own child content, created by AddChildElement. When it is
        /// non-null, a click opens or closes it instead of raising ElementClicked.
        /// </summary>
        private HostPopup _popupElement;
        private bool _canDisplayPopup;
        private string _widgetStyle;
        private string _labelText;
        /// <summary>
        /// These two settings apply to the next icon load only: reload_icon sets them to bypass
        /// caches, and TryLoadImage resets them to defaults after a successful load.
        /// </summary>
        private BitmapCreateOptions _iconCreateOptions;
        private System.Net.Cache.RequestCacheLevel _iconCachePolicyLevel;
        /// <summary>
        /// Selection as set through SelectElement, where null means unknown.
        /// CVButton_CheckedChanged forces IsChecked back to this value after every toggle.
        /// </summary>
        private bool? _selected = false;
        /// <summary>
        /// Requested enabled state, kept apart from IsEnabled because customize mode forces
        /// IsEnabled on and later restores it from this field.
        /// </summary>
        private bool _enabledState = true;
        private string _tooltipText = string.Empty;

        /// <summary>
        /// Returns the pointer and input ids of the last mouse event through the out parameters.
        /// The click handler ignores the uint return value.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static private uint FetchLastMouseEventInfoAndUpdateSharedMemory(out uint pointerID, out uint inputID);

        /// <summary>
        /// Sends the message to the native log, marshalled as a BSTR.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        extern static private void Log([MarshalAs(UnmanagedType.BStr)]string msg);

        /// <summary>
        /// Constructs a CVButton
        /// </summary>
        public CVButton()
        {
            // Template bindings resolve against the button's own properties, which is why the
            // class raises PropertyChanged for its computed values.
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Constructs a CVButton
        /// </summary>
        /// <param name="data">An XML reference parsed from a config file</param>
        public CVButton(XElementData data)
        {
            // Properties are parsed before InitializeComponent so the template's first bindings
            // already see the config values.
            DataContext = this;
            InitializeButtonProperties(data);
            InitializeComponent();

            // Click and check handlers are attached only in this constructor, so a button built
            // with the parameterless constructor reacts to neither.
            Click += CVButton_Click;
            EnableCheckedEventHandlers();
        }

        /// <summary>
        /// Initialize the button properties.
        /// </summary>
        /// <param name="data">The XML reference parsed from a config file</param>
        private void InitializeButtonProperties(XElementData data)
        {
            _elementData = data;
            // Applies the attributes shared by all elements through ContextualViewHelper before
            // the button-specific ones are read.
            InitializeCommonAttributes();

            // WidgetStyle is not yet set here. A button with neither hiRes_icon nor tooltip is
            // disabled and marked as a filler.
            _tooltipText = AttributeValueParser.ParseString(data, "tooltip", _tooltipText);
            // At this point ToolTipText returns the raw tooltip, because WidgetStyle is still null
            // and so ShowLabel is false. For example, a config with no hiRes_icon and no tooltip
            // gives a disabled filler.
            if (ImagePath.Length == 0 && ToolTipText.Length == 0)
            {
                IsEnabled = false;
                IsFiller = true;
            }

            _labelText = AttributeValueParser.ParseString(data, "title", string.Empty);
            // Raised for any listener already attached; the template bindings created by
            // InitializeComponent read current values when they attach.
            NotifyPropertyChanged("ElementName");
            NotifyPropertyChanged("ToolTip");
            NotifyPropertyChanged("ImagePath");
            NotifyPropertyChanged("Image");
            NotifyPropertyChanged("ImageHeight");
            _canDisplayPopup = AttributeValueParser.ParseBool(_elementData, "canDisplayPopup", false);

            // A feature_id attribute makes the button active, which unlocks the unknown, selected,
            // mouse-over and pressed fills in WidgetInteriorFill. Without it, the default fill is
            // used unless the button is a filler.
            XAttributeData featureIdAttribute = _elementData.Attributes["feature_id"] as XAttributeData;
            IsActive = (featureIdAttribute != null);
            NotifyPropertyChanged("IsActive");

            MouseEnter += CVButton_MouseEnter;
            MouseLeave += CVButton_MouseLeave;

            // Visibility changes re-raise all theme properties so the borders and fill are
            // re-evaluated when the button appears.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(CVButton_IsVisibleChanged);
            // The config style goes through UpdateWidgetStyle directly, because the public
            // WidgetStyle setter refuses changes whenever a style element exists.
            UpdateWidgetStyle(_elementData.GetElementValue("style"));
        }


        public override string ToString()
        {

            // Prefixes the base ToggleButton text with the config element name, for diagnostics.
            return "Button: " + ElementData.ElementName + "; " + base.ToString();

        }

        /// <summary>
        /// This and the next three mouse overrides only log the event kind, the stylus id or mouse,
        /// the position relative to the button and the element name. They then defer to the base
        /// class, so toggle and click behaviour is unchanged.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            string msg = e.StylusDevice != null
                ? $"(stylus) id: {e.StylusDevice.Id}"
                : "(mouse)";
            Log($"MouseDown\t\t{msg}\t xy:{e.GetPosition(this)}\t {ElementName}");
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            string msg = e.StylusDevice != null
                ? $"(stylus) id: {e.StylusDevice.Id}"
                : "(mouse)";
            Log($"PreviewMouseUp\t{msg}\t xy:{e.GetPosition(this)}\t {ElementName}");
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            string msg = e.StylusDevice != null
                ? $"(stylus) id: {e.StylusDevice.Id}"
                : "(mouse)";
            Log($"PreviewMouseDown\t{msg}\t xy:{e.GetPosition(this)}\t {ElementName}");
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            string msg = e.StylusDevice != null
                ? $"(stylus) id: {e.StylusDevice.Id}"
                : "(mouse)";
            Log($"MouseUp\t\t\t{msg}\t xy:{e.GetPosition(this)}\t {ElementName}");
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnPreviewStylusDown(StylusDownEventArgs e)
        {
            // The stylus and touch overrides log the device id and position; the else branches log
            // events raised without a device.
            if (e.StylusDevice != null)
            {
                int stylusPenId = e.StylusDevice.Id;
                Log($"PreviewStylusDown ID:{stylusPenId} xy:{e.GetPosition(this)}, on {ElementName}");
            }
            else
            {
                Log($"PreviewStylusDown StylusDevice is null");
            }
            base.OnPreviewStylusDown(e);
        }

        protected override void OnPreviewStylusUp(StylusEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                int stylusPenId = e.StylusDevice.Id;
                Log($"PreviewStylusUp   ID:{stylusPenId} xy:{e.GetPosition(this)}, on {ElementName}");
            }
            else
            {
                Log($"PreviewStylusUp   StylusDevice is null");
            }
            base.OnPreviewStylusUp(e);
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            if (e.TouchDevice != null)
            {
                int touchDeviceId = e.TouchDevice.Id;
                Log($"PreviewTouchDown  ID:{touchDeviceId} xy:{e.GetTouchPoint(this).Position}, on {ElementName}");
            }
            else
            {
                Log($"PreviewTouchDown  TouchDevice is null");
            }
            base.OnPreviewTouchDown(e);
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            if (e.TouchDevice != null)
            {
                int touchDeviceId = e.TouchDevice.Id;
                Log($"PreviewTouchUp    ID:{touchDeviceId} xy:{e.GetTouchPoint(this).Position}, on {ElementName}");
            }
            else
            {
                Log($"PreviewTouchUp    TouchDevice is null");
            }
            base.OnPreviewTouchUp(e);
        }


        #region PopupOfButton
        /// <summary>
        /// Recursively follows LogicalTreeHelper parents and returns the topmost logical ancestor,
        /// or the element itself when it has no parent. The recursion depth equals the depth of the
        /// logical tree.
        /// </summary>
        static DependencyObject GetRootLogicalParent(DependencyObject element)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(element);
            if (parent != null)
            {
                return GetRootLogicalParent(parent);
            }
            return element;
        }
        #endregion

        /// <summary>
        /// A click is handled in one of three ways: in customize mode nothing more happens; with
        /// its own popup it only toggles that popup; otherwise it toggles the popup it sits in, if
        /// any, and then reports the click through ElementClicked.
        /// </summary>
        private void CVButton_Click(object sender, RoutedEventArgs e)
        {
            Log($"CVButton_Click start. " + ElementName);
            // Running animations are stopped before the customize-mode check, so they stop even
            // when the click is otherwise ignored.
            if (AnimationController.Instance.AnimationIsRunning)
            {
                AnimationController.Instance.StopAllAnimations();
            }

            if (IsInCustomizingMode)
            {
                return;
            }

            Log($"FetchLastMouseEventInfo start. " + ElementName);
            uint inputId;
            uint pointerId;
            // Called only after the customize-mode check, so the ids are fetched just for clicks
            // that go on to act.
            FetchLastMouseEventInfoAndUpdateSharedMemory(out pointerId, out inputId);
            Log($"FetchLastMouseEventInfo end. " + ElementName + " pointerId=" + pointerId + " inputId=" + inputId);
            // IsPressed is held true while PopupController is called and cleared afterwards. This
            // branch returns without raising ElementClicked.
            if (_popupElement != null)
            {
                //Temporary fix for sticky pop-up.
                IsPressed = true;

                if (_popupElement.IsOpen)
                {
                    PopupStatusShouldChange(_popupElement, PopupAction.POPUP_DISMISS);
                }
                else
                {
                    // When this button itself lives inside a popup, the root logical parent is
                    // that HostPopup and is passed as the parent of the new popup. Otherwise the
                    // cast yields null.
                    PopupStatusShouldChange(_popupElement, PopupAction.POPUP_SHOW, GetRootLogicalParent(this) as HostPopup);
                }

                //Temporary fix for sticky pop-up.
                IsPressed = false;
                return;
            }

            // A button inside a popup toggles that popup and still goes on to report the click
            // below.
            if (ParentPopup != null)
            {
                if (ParentPopup.IsOpen)
                {
                    PopupStatusShouldChange(ParentPopup, PopupAction.POPUP_DISMISS);
                }
                else
                {
                    PopupStatusShouldChange(ParentPopup, PopupAction.POPUP_SHOW);
                }
            }

            // Return an internal message containing all the xml attributes with this button's data.
            HybridDictionary buttonActionArguments = new HybridDictionary();
            // Config attributes are added first under their own names. A config attribute named
            // selection, pointer_id or input_id would make a later Add throw, because
            // HybridDictionary rejects duplicate keys.
            PrepButtonActionArguments(ref buttonActionArguments);
            XAttributeData pointerIdData = new XAttributeData("int", "pointer_id", pointerId.ToString());
            buttonActionArguments.Add("pointer_id", pointerIdData);
            XAttributeData inputIdData = new XAttributeData("int", "input_id", inputId.ToString());
            buttonActionArguments.Add("input_id", inputIdData);
            Log($"CVButton_Click pre-end. " + ElementName);
            // The event is invoked directly, so at least one ElementClicked subscriber must exist
            // by the time of a click.
            ElementClicked(this, buttonActionArguments);
            Log($"CVButton_Click end. " + ElementName);
        }

        /// <summary>
        /// The check state follows SelectElement only, so any toggle from user input is reverted to
        /// _selected here. Setting IsChecked raises Checked or Unchecked again, but the second call
        /// finds the values equal and stops. Each pass still asks LayoutController for a theme
        /// refresh.
        /// </summary>
        private void CVButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (IsChecked != _selected)
            {
                IsChecked = _selected;
            }
            LayoutController.Instance.RegisterForThemeRefresh(this);
        }

        /// <summary>
        /// The first three notifications depend on the button's size and label state.
        /// </summary>
        private void CVButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            NotifyPropertyChanged("ShowToolTip");
            NotifyPropertyChanged("TextRowHeight");
            NotifyPropertyChanged("IconWidth");

            // Outside a popup, the width snaps to the large or normal toolbar width through
            // IsDoubleHigh, which reads ActualHeight, so a height change can change the width.
            if (ParentPopup == null)
            {
                if (IsDoubleHigh())
                {
                    Width = Constants.ToolBarLargeButtonWidth;
                }
                else
                {
                    Width = Constants.ToolBarButtonWidth;
                }
            }

            UpdateThemeProperties();
        }

        /// <summary>
        /// Show the tooltip label for the button when the mouse cursor hovers over it.
        /// </summary>
        /// <param name="sender">The button containing the tooltip.</param>
        /// <param name="e">Mouse event arguments.</param>
        private void CVButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip is enabled only when ToolTipText is non-empty, which is never the case
            // while the label is shown. It opens below the button.
            ToolTipService.SetIsEnabled(this, ToolTipText.Length != 0);
            ToolTipService.SetPlacement(this, PlacementMode.Bottom);

            NotifyPropertyChanged("WidgetInteriorFill");
        }

        /// <summary>
        /// Hide the tooltip label when the mouse cursor leaves the button.
        /// </summary>
        /// <param name="sender">The button containing the tooltip.</param>
        /// <param name="e">Mouse event arguments.</param>
        private void CVButton_MouseLeave(object sender, MouseEventArgs e)
        {
            // When the selection is null or false, leaving clears checked and pressed; a true
            // selection keeps both. Setting IsChecked false passes through
            // CVButton_CheckedChanged, which restores the selection value. For example, with a
            // null selection IsChecked briefly becomes false and then returns to null.
            ToolTipService.SetIsEnabled(this, false);
            if (!SelectElement.HasValue)
            {
                IsChecked = false;
                IsPressed = false;
            }

            if (SelectElement.HasValue)
            {
                // we used to reset state to unchecked automatically, but not if mouse leaves
                // button while still pressed
                if (!SelectElement.Value)
                {
                    IsPressed = false;
                    IsChecked = false;
                }
            }

            NotifyPropertyChanged("WidgetInteriorFill");
        }

        private void CVButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Re-raises every theme property when the button is shown or hidden.
            UpdateThemeProperties();
        }

        #region Properties
        /// <summary>
        /// The specified Popup element.
        /// </summary>
        public HostPopup ParentPopup { get; set; }

        /// <summary>
        /// The image for the button
        /// </summary>
        public BitmapSource Image
        {
            // Reading the image triggers a lazy load, so the first binding read performs the file
            // or URI access.
            get
            {
                TryLoadImage();
                return _image;
            }
        }

        /// <summary>
        /// The height of the specified Image.
        /// </summary>
        public double ImageHeight
        {
            get
            {
                TryLoadImage();
                // Returns pixel size, not device-independent size, and 0 when no image is loaded
                // or loading failed.
                return _image != null ? _image.PixelHeight : 0;
            }
        }

        /// <summary>
        /// The width of the specified Image.
        /// </summary>
        public double ImageWidth
        {
            get
            {
                TryLoadImage();
                return _image != null ? _image.PixelWidth : 0;
            }
        }

        /// <summary>
        /// The width of the icon image.
        /// </summary>
        public double IconWidth
        {
            // Returns 0 without an image. Labeled buttons always use the normal width, leaving the
            // rest to the label. Unlabeled ones use the large width when IsDoubleHigh holds.
            get
            {
                if (ImageWidth == 0)
                {
                    return 0;
                }

                if (IsLabeled)
                {
                    return Constants.ToolBarButtonWidth;
                }

                if (IsDoubleHigh())
                {
                    return Constants.ToolBarLargeButtonWidth;
                }
                else
                {
                    return Constants.ToolBarButtonWidth;
                }
            }
        }

        /// <summary>
        /// Set only by SetRightToLeft, and only when reverse_image_r2l is true; TryLoadImage reads
        /// it to mirror the icon.
        /// </summary>
        public bool FlipImageInR2L
        {
            get { return _flipImageForR2L; }
        }

        public double MaxImageSize
        {
            get { return Constants.ToolBarButtonMaxImageSize; }
        }

        public double MaxButtonWidth
        {
            get { return Constants.ToolBarLargeButtonWidth; }
        }

        /// <summary>
        /// Returns the measured width of the template's PART_Label plus 50 of padding, or 0 when no
        /// label is shown. It requires an applied template that contains a Label of that name.
        /// </summary>
        public double LabelWidth
        {
            get
            {
                if (!IsLabeled || !ShowLabel)
                {
                    return 0;
                }

                Label labelControl = this.Template.FindName("PART_Label", this) as Label;
                return labelControl.ActualWidth + 50;
            }
        }

        /// <summary>
        /// The path to the image to be displayed on the button.
        /// </summary>
        public string ImagePath
        {
            // Read from the hiRes_icon element value on every access, not cached.
            get { return _elementData.GetElementValue("hiRes_icon"); }
        }

        /// <summary>
        /// Button has an image.
        /// </summary>
        public bool HasImage
        {
            // Reflects only whether the cache is filled; unlike Image, it does not trigger a load.
            get { return _image != null; }
        }

        /// <summary>
        /// Check if the tooltip when mouse hovers over the button.
        /// </summary>
        public bool ShowToolTip
        {
            // True only when there is tooltip text and no visible label; the label case is already
            // covered by ToolTipText returning empty.
            get { return (!ShowLabel && ToolTipText.Length > 0); }
        }

        /// <summary>
        /// The tooltip label for the button.
        /// </summary>
        public string ToolTipText
        {
            // Returns empty while the label is shown, so tooltip and label never appear together.
            // ReplaceAttribute still updates the stored text meanwhile.
            get
            {
                if (ShowLabel)
                {
                    return "";
                }
                else
                {
                    return _tooltipText;
                }
            }
        }

        /// <summary>
        /// Is button labeled.
        /// </summary>
        public bool IsLabeled
        {
            // Exact, case-sensitive match against the one labeled style; null or any other style
            // counts as unlabeled.
            get { return WidgetStyle == "label:basic"; }
        }

        /// <summary>
        /// Should the label be shown.
        /// </summary>
        public bool ShowLabel
        {
            // The label shows only for the labeled style with non-empty title text.
            get { return IsLabeled && LabelText != null && LabelText.Length > 0; }
        }

        /// <summary>
        /// The text used for the buttons label.
        /// </summary>
        public string LabelText
        {
            get
            {
                return _labelText;
            }

            // Notifications and a theme refresh happen only while labeled. An unlabeled button
            // stores the text silently, and a later switch to the labeled style raises only
            // WidgetStyle.
            set
            {
                _labelText = value;

                if (IsLabeled)
                {
                    NotifyLabelChanged();
                    LayoutController.Instance.RegisterForThemeRefresh(this);
                }
            }
        }

        /// <summary>
        /// The button label font size.
        /// </summary>
        public double LabelFontSize
        {
            // Font size and family are fixed values and are not read from the config.
            get { return 12.0; }
        }

        /// <summary>
        /// The button label font family
        /// </summary>
        public string LabelFontFamily
        {
            get { return "Verdana"; }
        }

        /// <summary>
        /// Is this element flagged as a filler item.
        /// </summary>
        public bool IsFiller
        {
            get { return _isFiller; }
            set
            {
                // Raises the notification and requests a theme refresh, because WidgetInteriorFill
                // gives filler buttons their own fill first.
                _isFiller = value;
                NotifyPropertyChanged("IsFiller");
                LayoutController.Instance.RegisterForThemeRefresh(this);
            }
        }

        /// <summary>
        /// Is this element part of a badged group.
        /// </summary>
        public bool IsActive { get; private set; }

        public bool CheckedOrUnknown
        {
            // True when checked or indeterminate (null) and false only when IsChecked is false. It
            // selects the thicker, selected-colour panel border.
            get { return (IsChecked.HasValue == false || (IsChecked == true)); }
        }

        /// <summary>
        /// If this button toggles a popup then return Visibility.Visible otherwise Visibility.Collapsed
        /// This prevents the arrow from showing up in buttons that do not have a popup
        /// </summary>
        public System.Windows.Visibility ShowPopupArrow
        {
            get
            {
                // Depends only on whether any child was added, not on whether the popup exists or
                // is open.
                return _contentChildren.Count == 0 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// If we are in customizing mode.  In this mode we allow dropping on the button.
        /// </summary>
        private bool IsInCustomizingMode { get; set; }

        #endregion

        #region PrivateMethods
        /// <summary>
        /// Reports a popup opening or closing through ElementClicked; the dismiss value is the
        /// inverse of visibility, so bVisible true sends "false". The name_override entry is added
        /// after the button's attributes under its own key, so the config's name attribute is kept
        /// alongside it.
        /// </summary>
        private void PublishPopupNotification(bool bVisible)
        {
            HybridDictionary buttonActionArguments = new HybridDictionary();

            XAttributeData isDismissed = new XAttributeData("bool", "dismiss", bVisible ? "false" : "true");
            buttonActionArguments.Add("popupdismiss", isDismissed);

            // Add the passed in argument to buttons meant to dismiss this popup.
            PrepButtonActionArguments(ref buttonActionArguments);
            buttonActionArguments.Add(
                "name_override", new XAttributeData("UnicodeString", "name", "com.melvinor.feature.popup.dismiss"));

            ElementClicked(this, buttonActionArguments);
        }

        /// <summary>
        /// Copies each XAttributeData value of the config by its Name and skips other value types.
        /// It then adds a selection flag that is the inverse of IsChecked: false gives "true", true
        /// gives "false" and null gives "unknown". Since IsChecked is held at the SelectElement
        /// value, the flag is the opposite of the current selection.
        /// </summary>
        private void PrepButtonActionArguments(ref HybridDictionary args)
        {

            foreach (DictionaryEntry de in ElementData.Attributes)
            {
                XAttributeData dataElement = de.Value as XAttributeData;
                if (dataElement != null)
                {
                    args.Add(dataElement.Name, dataElement);
                }
            }

            string flow = "unknown";
            if (IsChecked.HasValue)
            {
                // bool.ToString yields "True" or "False", so it is lowered to the lowercase text
                // used by the other bool attributes.
                flow = IsChecked.Value == false ? true.ToString().ToLower() : false.ToString().ToLower();
            }

            XAttributeData selection = new XAttributeData("bool", "selection", flow);
            args.Add("selection", selection);
        }

        /// <summary>
        /// Requires the adorners from FinialInitialization. It returns early when the badge is
        /// already in the requested state or no adorner layer exists yet. In the second case
        /// _showBadge stays unchanged, so a later call can still add the badge.
        /// </summary>
        private void AddRemoveAdorner(SelectedItemAdorner adorner, bool showBadge)
        {
            if (adorner._showBadge == showBadge)
            {
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }

            adorner._showBadge = showBadge;
            if (showBadge)
            {
                layer.Add(adorner);
            }
            else
            {
                layer.Remove(adorner);
            }
        }

        /// <summary>
        /// The path for the image icon.
        /// </summary>
        private void TryLoadImage()
        {
            // Loads only when the cache is empty and a path exists. OnLoad caching decodes the
            // whole image during EndInit, so the source is not kept open.
            if (this._image == null && ImagePath.Length > 0)
            {
                try
                {
                    var iconUri = new Uri(ImagePath);
                    BitmapImage br = new BitmapImage();
                    br.BeginInit();
                    br.CacheOption = BitmapCacheOption.OnLoad;
                    br.CreateOptions = this._iconCreateOptions;
                    br.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(this._iconCachePolicyLevel);
                    br.UriSource = iconUri;
                    br.EndInit();

                    // ScaleTransform(-1, 1) mirrors the bitmap horizontally for right-to-left
                    // layouts.
                    if (FlipImageInR2L)
                    {
                        this._image = new TransformedBitmap(br, new System.Windows.Media.ScaleTransform(-1, 1));
                    }
                    else
                    {
                        this._image = br;
                    }

                    // Cache bypass settings are one-shot: after a successful load the next reload
                    // uses the normal caches again.
                    _iconCachePolicyLevel = System.Net.Cache.RequestCacheLevel.Default;
                    _iconCreateOptions = BitmapCreateOptions.None;
                }
                catch (Exception)
                {
                    this._image = null;
                }
            }
        }

        private void EnableCheckedEventHandlers()
        {
            // Both events share one handler, because either direction of toggle must be reverted
            // to the SelectElement value.
            Checked += CVButton_CheckedChanged;
            Unchecked += CVButton_CheckedChanged;
        }

        private void DisableCheckedEventHandlers()
        {
            Checked -= CVButton_CheckedChanged;
            Unchecked -= CVButton_CheckedChanged;
        }

        /// <summary>
        /// The icon is double high if the ActualHeight that should be allocated to the button does not fit the icon 
        /// with at least 12 pixels for the icon.
        /// </summary>
        private bool IsDoubleHigh()
        {
            // Converts 12 to native DPI units and checks whether the height left after the maximum
            // image size reaches it. For example, suppose ActualHeight is 60 and MaxImageSize is
            // 40: 20 is at least 12, so the result is true.
            double extraPadding = DPIConverter.ValueAtNativeDPI(this, 12.0, true);

            return ((ActualHeight - MaxImageSize) >= extraPadding);
        }
        #endregion

        #region Implementing INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // With no subscriber, the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Implementing ICVElement
        /// <summary>
        /// Gets/Sets the parent element
        /// </summary>
        public ICVParent ParentElement
        {
            get
            {
                return _parentElement;
            }
            set
            {
                _parentElement = value;
            }
        }

        public ICVRootElement RootElement
        {
            get
            {
                // Recomputed by ContextualViewHelper on every access, so it reflects the button's
                // current position in the hierarchy.
                return ContextualViewHelper.GetRoot(this);
            }
        }

        /// <summary>
        /// As we mainly act on UIElements, we need to return these children as such.
        /// </summary>
        private List<UIElement> _contentChildren = new List<UIElement>();

        /// <summary>
        /// Add an XML config element as a child (supports menu button)
        /// </summary>
        public bool AddChildElement(ICVElement element, ICVElement sibling, int location)
        {
            // The helper inserts the child into the content list relative to sibling and location.
            // Each call then builds a new HostPopup and replaces _popupElement, so the popup the
            // button toggles hosts only the most recently added child.
            ContextualViewHelper.AddChildElement(_contentChildren, this, element, sibling, location);

            if (element != null)
            {
                // The child inherits the button's current flow direction; later changes reach it
                // through SetRightToLeft.
                element.SetRightToLeft(this.FlowDirection.Equals(FlowDirection.RightToLeft));
                _popupElement = new HostPopup();
                _popupElement.AllowsTransparency = true;
                _popupElement.PlacementTarget = this;
                _popupElement.Child = element as UIElement;
                // StaysOpen keeps the popup open on outside clicks, so closing relies on
                // PopupController calls and on this button's own code.
                _popupElement.StaysOpen = true;
                _popupElement.ParentElement = this;
                _popupElement.HostButton = this;
                _popupElement.Opened += PopupOpened;
                // The child's parent becomes the popup, not the button, so the child's parent
                // chain passes through the HostPopup.
                element.ParentElement = _popupElement;
                NotifyPropertyChanged("ShowPopupArrow");
            }
            else
            {
                throw new Exception("Can only integrate content of type ICVElement");
            }
            return true;
        }

        /// <summary>
        /// Closed is subscribed at each open and removed in PopupClosed or SetRightToLeft, keeping
        /// one subscription per open cycle. Only a CVPopup child gets arrow placement and an open
        /// notification; other children return early after the subscription.
        /// </summary>
        private void PopupOpened(object sender, EventArgs e)
        {
            _popupElement.Closed += PopupClosed;
            var popup = sender as HostPopup;
            if (popup == null) return;
            var child = popup.Child as CVPopup;
            if (child == null) return;
            child.SetPopupArrowPlacement(popup.PlacementTarget as FrameworkElement);
            PublishPopupNotification(true);
        }

        /// <summary>
        /// Only a top-level button, one with no ParentPopup, reports the close. Then, when the
        /// popup's LastDismissNotifier is set, is not this button's own popup and is not this
        /// button, a button inside a popup also dismisses its containing popup. That closes the
        /// chain upward.
        /// </summary>
        public void PopupClosed(object sender, EventArgs e)
        {
            _popupElement.Closed -= PopupClosed;

            if (ParentPopup == null)
            {
                PublishPopupNotification(false);
            }

            // This popup and its popup children must dismiss when a sibling or parent popup is opened.
            ICVElement dismissElement = _popupElement.LastDismissNotifier;
            if (dismissElement == null)
            {
                return;
            }
            if (_popupElement.Equals(dismissElement))
            {
                //Prevent all the stack of popups to close when the button that open the last popup is clicked
                return;
            }

            // We don't dismiss popups outside the tree
            if ((this != dismissElement) && (ParentPopup != null))
            {
                PopupStatusShouldChange(ParentPopup, PopupAction.POPUP_DISMISS);
            }
        }

        public ICVElement RemoveChildElement(string elementName)
        {
            // Removal and replacement are delegated to ContextualViewHelper on the same content
            // list used by AddChildElement.
            return ContextualViewHelper.RemoveChildElement(_contentChildren, this, elementName);
        }

        public ICVElement ReplaceChildElement(string elementName, ICVElement element)
        {
            return ContextualViewHelper.ReplaceChildElement(_contentChildren, this, elementName, element);
        }

        public bool HasChildren()
        {
            // Counts content children only; the popup itself is not counted.
            return GetChildCount() != 0;
        }

        public bool HasVisibleContent
        {
            // Same as ShowElement, so a collapsed button reports no visible content even when it
            // has children.
            get { return this.ShowElement; }
        }

        public int GetChildCount()
        {
            return _contentChildren.Count;
        }

        /// <summary>
        /// Returns null for an index at or beyond the count. A negative index reaches the List
        /// indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        public ICVElement GetChild(int index)
        {
            if (index >= GetChildCount())
            {
                return null;
            }
            return _contentChildren[index] as ICVElement;
        }

        /// <summary>
        /// Get the recommended size for the element.
        /// </summary>
        public Size RecommendedSize
        {
            // Height is the image pixel height plus 20, and width is 50. For a labeled button the
            // width is IconWidth plus LabelWidth; a labeled button with empty title has LabelWidth
            // 0, so the width is just IconWidth.
            get
            {
                Size singleRow = new Size(50, ImageHeight + 20);

                if (IsLabeled)
                {
                    singleRow.Width = IconWidth + LabelWidth;
                }

                return singleRow;
            }
        }

        /// <summary>
        /// The generic helper stores the new attribute first. The branches then refresh whatever
        /// depends on that name, and every call ends with a theme refresh request.
        /// </summary>
        public void ReplaceAttribute(XAttributeData attribute)
        {
            ContextualViewHelper.ReplaceAttribute(this, attribute);

            // Special case when we're dealing with a widget's internal message.
            if (attribute.Name == "fingerBadge")
            {
                // Convert.ToBoolean on a string accepts "true" or "false" in any case and throws
                // FormatException for other text.
                AddRemoveAdorner(_fingerBadgeAdorner, Convert.ToBoolean(attribute.Value));
            }
            else if (attribute.Name == "penBadge")
            {
                AddRemoveAdorner(_penBadgeAdorner, Convert.ToBoolean(attribute.Value));
            }
            else if (attribute.Name == "icon")
            {
                // Clearing the cache makes the next Image read reload from ImagePath.
                _image = null;
                NotifyPropertyChanged("ImagePath");
                NotifyPropertyChanged("Image");
            }
            else if (attribute.Name == "tooltip")
            {
                _tooltipText = attribute.Value;
                NotifyPropertyChanged("ToolTipText");
            }
            else if (attribute.Name == "style")
            {
                UpdateWidgetStyle(attribute.Value);
            }
            else if (attribute.Name == "title")
            {
                LabelText = attribute.Value;
            }
            else if (attribute.Name == "show_popup" && _popupElement != null)
            {
                if(attribute.Value.ToLower() == "true")
                {
                    if (DependencyObjectHelper.FindParentOfType<CVToolBar>(this) is CVToolBar)
                    {
                        this.PopupStatusShouldChange(this._popupElement, PopupAction.POPUP_SHOW);
                    }
                    else
                    {
                        // While the button is not inside a CVToolBar, showing is deferred until
                        // the next overflow calculation finishes.
                        GlobalOverflowController.Instance.OnOverflowCalculationCompleted += this.OnOverflowCalculationCompleted;
                    }
                }
                else
                {
                    this.PopupStatusShouldChange(this._popupElement, PopupAction.POPUP_DISMISS);
                }
            }
            else if (attribute.Name == "reload_icon")
            {
                // Forces the next load to skip both the WPF image cache and the request cache,
                // then clears the cached icon so a bound Image reload happens at once.
                _iconCreateOptions = BitmapCreateOptions.IgnoreImageCache;
                _iconCachePolicyLevel = System.Net.Cache.RequestCacheLevel.BypassCache;
                _image = null;
                NotifyPropertyChanged("Image");
            }

            LayoutController.Instance.RegisterForThemeRefresh(this);
        }

        /// <summary>
        /// Unsubscribes first so each request runs once. It shows the popup only if the button has
        /// since landed inside a CVToolBar; otherwise the request is dropped.
        /// </summary>
        private void OnOverflowCalculationCompleted(object sender, EventArgs e)
        {
            GlobalOverflowController.Instance.OnOverflowCalculationCompleted -= OnOverflowCalculationCompleted;
            if (DependencyObjectHelper.FindParentOfType<CVToolBar>(this) is CVToolBar && this._popupElement != null)
            {
                this.PopupStatusShouldChange(this._popupElement, PopupAction.POPUP_SHOW);
            }
        }

        public ICVElement FindElementByName(string elementName, bool bImmediateDescendent)
        {
            // Both lookups search the content children through ContextualViewHelper;
            // bImmediateDescendent limits the search depth.
            return ContextualViewHelper.FindElementByName(_contentChildren, this, elementName, bImmediateDescendent);
        }

        public ICVElement FindElementById(string id, bool bImmediateDescendent)
        {
            return ContextualViewHelper.FindElementById(_contentChildren, this, id, bImmediateDescendent);
        }

        public string ElementName
        {
            // Dereferences ElementName on the config element, so it requires the XElementData
            // constructor.
            get { return _elementData.ElementName.Value; }
        }

        public XElementData ElementData
        {
            get
            {
                return _elementData;
            }
        }

        /// <summary>
        /// Initializes the Element with common attributes.
        /// </summary>
        public void InitializeCommonAttributes()
        {
            ContextualViewHelper.InitializeElementAttributes(_elementData, this);
        }

        /// <summary>
        /// Enable or disable the button.
        /// </summary>
        public bool EnableElement
        {
            // In customize mode only _enabledState is recorded; IsEnabled stays forced on until
            // OnCustomizeMode restores it from this value.
            get
            {
                return _enabledState;
            }
            set
            {
                if (!IsInCustomizingMode)
                {
                    IsEnabled = value;
                    NotifyPropertyChanged("EnableElement");
                    NotifyPropertyChanged("ShowToolTip");
                }

                _enabledState = value;

                NotifyPropertyChanged("EnableElement");
                LayoutController.Instance.RegisterForThemeRefresh(this);
            }
        }

        /// <summary>
        /// Selects or unselects the button.
        /// </summary>
        public bool? SelectElement
        {
            // _selected is assigned before IsChecked, so the Checked handler sees equal values and
            // leaves IsChecked alone.
            get
            {
                return _selected;
            }
            set
            {

                _selected = value;
                IsChecked = value;
                // Selected buttons get ZIndex 1000 so they draw above their neighbours; false and
                // null both give 0.
                this.SetValue(Panel.ZIndexProperty, value.HasValue && value == true ? 1000 : 0);     // set to a high z index when selected
                LayoutController.Instance.RegisterForThemeRefresh(this);
                if(value == true)
                {
                    Log("CVButton.SelectElement " + ElementName);
                }
            }
        }

        /// <summary>
        /// Shows or hides the button.
        /// </summary>
        public bool ShowElement
        {
            // Hidden buttons are collapsed rather than hidden, so they free their layout space.
            get { return Visibility == Visibility.Visible; }
            set
            {
                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                NotifyPropertyChanged("ShowElement");
                NotifyPropertyChanged("ShowToolTip");
                LayoutController.Instance.RegisterForThemeRefresh(this);

                // Collapsing a button also dismisses its own open popup through PopupController,
                // so the popup does not stay detached from its target.
                if (Visibility == Visibility.Collapsed && _popupElement != null && _popupElement.IsOpen)
                {
                     PopupStatusShouldChange(_popupElement, PopupAction.POPUP_DISMISS);
                }
            }
        }

        /// <summary>
        /// Fired when the button is selected.
        /// </summary>
        public event EventHandler ElementSelected
        {
            // Subscriptions are accepted and discarded; nothing in this class raises the event.
            add { }
            remove { }
        }

        /// <summary>
        /// Fired when the button is clicked.
        /// </summary>
        public event ElementClickedHandler ElementClicked;

        /// <summary>
        /// Must run once the button is inside a root element; otherwise it throws
        /// AdaptiveHierarchyException.
        /// </summary>
        public void FinialInitialization()
        {
            if (RootElement == null)
            {
                throw new AdaptiveHierarchyException(ElementName, "Button was not integrated into a RootElement");
            }

            SetRightToLeft(RootElement?.IsFlowR2L == true);

            // The badges shown by "penBadge" and "fingerBadge" use the toolbar's images.
            CVToolBar toolBar = RootElement as CVToolBar;
            // The badge images come from the root toolbar. When the root is not a CVToolBar, both
            // adorners get a null image.
            _penBadgeAdorner = new SelectedItemAdorner(this, toolBar?.GetAdornerImage("PEN"), SelectedItemAdorner.BadgePosition.BottomLeft);
            _fingerBadgeAdorner = new SelectedItemAdorner(this, toolBar?.GetAdornerImage("FINGER"), SelectedItemAdorner.BadgePosition.BottomRight);

            // Drag and drop handlers from the root's helper are attached only when that helper
            // exists, and each call attaches them again.
            if (RootElement.DragDropHelper != null)
            {
                DragOver += RootElement.DragDropHelper.DragOverHandler;
                Drop += RootElement.DragDropHelper.DropHandler;
                DragEnter += RootElement.DragDropHelper.DragEnterHandler;
                DragLeave += RootElement.DragDropHelper.DragLeaveHandler;
                GiveFeedback += RootElement.DragDropHelper.GiveFeedbackHandler;
            }

            // Buttons outside any grid or popup take the large toolbar width.
            if (!(ContextualViewHelper.IsContainedInGrid(this)) && !(ContextualViewHelper.IsContainedInPopup(this)))
            {
                Width = MaxButtonWidth;
            }
        }

        /// <summary>
        /// Flow direction always follows isR2L. The icon is mirrored only when reverse_image_r2l
        /// parses as true. The cache is cleared only when the flip state changes, so repeating the
        /// same direction does not reload; switching to R2L with the attribute set mirrors and
        /// reloads, and switching back reloads the plain image.
        /// </summary>
        public void SetRightToLeft(bool isR2L)
        {
            this.FlowDirection = isR2L ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            bool reverseOnR2L = false;
            XAttributeData prop = XElementData.GetAttribute("reverse_image_r2l", _elementData.Attributes);
            if (prop != null && bool.TryParse(prop.Value, out reverseOnR2L) && reverseOnR2L)
            {
                // Flip image in R2L only, and only once!
                bool shouldReloadImage = _flipImageForR2L != isR2L;
                _flipImageForR2L = isR2L;
                if (shouldReloadImage)
                {
                    // reload image to flip image changed
                    _image = null;
                    NotifyPropertyChanged("Image");
                }
            }

            foreach (UIElement child in _contentChildren)
            {
                ((ICVElement)child).SetRightToLeft(isR2L);
            }

            // An open popup is closed directly here, and the Closed subscription made in
            // PopupOpened is removed.
            if (_popupElement != null && _popupElement.IsOpen)
            {
                // Close the popup when changing the direction since we need to rebuild.
                _popupElement.IsOpen = false;
                _popupElement.Closed -= PopupClosed;
            }
        }

        public void OnCustomizeMode(object sender, CustomizeEventArgs args)
        {
            // Repeated notifications with the same mode are ignored, so _enabledState is never
            // overwritten by the forced value.
            if (args.IsCustomizing == IsInCustomizingMode)
            {
                // No change.
                return;
            }

            if (args.IsCustomizing)
            {
                // Start customizing, force enable for a better visual effect.
                IsEnabled = true;
                IsInCustomizingMode = true;
            }
            else
            {
                // Finished customizing, reset to state of enabled switch.
                IsInCustomizingMode = false;
                // Restores the enabled state last requested through EnableElement, including
                // changes made while customizing.
                IsEnabled = _enabledState;
            }
        }

        private void NotifyLabelChanged()
        {
            // Raises the label-dependent properties together, because each one derives from
            // IsLabeled and LabelText.
            NotifyPropertyChanged("IsLabeled");
            NotifyPropertyChanged("ShowLabel");
            NotifyPropertyChanged("LabelWidth");
            NotifyPropertyChanged("LabelText");
        }
        #endregion

        #region Implementing ICVNOTSELECTEDElement

        /// <summary>
        /// Raises only WidgetStyle; IsLabeled, ShowLabel and the theme properties are not
        /// re-notified here.
        /// </summary>
        private void UpdateWidgetStyle(string newStyle)
        {
            _widgetStyle = newStyle;
            NotifyPropertyChanged("WidgetStyle");
        }

        #endregion

        #region Implementing IPanelWidgetTheme
        public string WidgetStyle
        {
            get { return _widgetStyle; }
            // A config style takes precedence: assignments are ignored whenever the style element
            // is non-empty. ReplaceAttribute's style branch calls UpdateWidgetStyle directly and
            // is not blocked.
            set
            {
                string style = _elementData.GetElementValue("style");
                if (style != null && style.Length > 0)
                {
                    return;
                }

                UpdateWidgetStyle(value);
            }
        }

        public void ChildVisibilityChanged(ICVElement child)
        {
        }

        public Thickness WidgetMargins
        {
            // Margins and corners come from the shared defaults in PanelWidgetThemeHelper.
            get { return PanelWidgetThemeHelper.DefaultWidgetMargins(this); }
        }

        public CornerRadius WidgetCorners
        {
            get { return PanelWidgetThemeHelper.DefaultWidgetCorners(this); }
        }

        public Thickness WidgetPanelBorders
        {
            get
            {
                // Checked and unknown states both get a 1.75 border; only an unchecked button uses
                // the default.
                if (CheckedOrUnknown)
                {
                    return new Thickness(1.75);
                }
                return PanelWidgetThemeHelper.DefaultWidgetPanelBorders(this);
            }
        }

        public Brush WidgetPanelBorderBrush
        {
            get
            {
                if (CheckedOrUnknown)
                {
                    // FindResource searches the element's resources and their ancestors, and
                    // throws ResourceNotFoundException when a key is absent.
                    return FindResource("SelectedBorderBrush") as Brush;
                }
                return FindResource("BorderBrush") as Brush;
            }
        }

        // Use a 0 size border when labeled.
        // (Cannot remove the Border completely, otherwise the visual states for labeled won't work)
        public Thickness WidgetInteriorBorders
        {
            get
            {
                if (IsLabeled)
                {
                    return new Thickness(0);
                }
                return PanelWidgetThemeHelper.DefaultWidgetInteriorBorders(this);
            }
        }

        public Brush WidgetInteriorBorderBrush
        {
            get
            {
                // Only a definite true selection gets the selected interior border; unlike the
                // panel border, an unknown selection does not.
                if (SelectElement.HasValue && SelectElement.Value)
                {
                    return FindResource("SelectedBorderBrush") as Brush;
                }

                return FindResource("InteriorBorderBrush") as Brush;
            }
        }

        public Brush WidgetInteriorFill
        {
            get
            {
                // Precedence is filler, then, for active buttons only, unknown, checked,
                // mouse-over and pressed, and finally the default. For example, an active,
                // checked, hovered button shows FillSelected, because checked is tested before
                // mouse-over.
                if (IsFiller)
                {
                    return FindResource("FillerFill") as Brush;
                }

                if (IsActive)
                {
                    if (IsChecked.HasValue == false)
                    {
                        return FindResource("FillUnknown") as Brush;
                    }
                    else if (IsChecked == true)
                    {
                        return FindResource("FillSelected") as Brush;
                    }

                    if (IsMouseOver)
                    {
                        return FindResource("FillMouseOver") as Brush;
                    }

                    if (IsPressed && !IsInCustomizingMode)
                    {
                        return FindResource("FillPressed") as Brush;
                    }
                }

                return FindResource("DefaultBtnFill") as Brush;
            }
        }

        public void UpdateThemeProperties()
        {
            // Raises all seven theme properties so the bindings re-read the computed values.
            NotifyPropertyChanged("WidgetCorners");
            NotifyPropertyChanged("WidgetMargins");
            NotifyPropertyChanged("WidgetPanelBorders");
            NotifyPropertyChanged("WidgetPanelBorderBrush");
            NotifyPropertyChanged("WidgetInteriorBorders");
            NotifyPropertyChanged("WidgetInteriorBorderBrush");
            NotifyPropertyChanged("WidgetInteriorFill");
        }
        #endregion

        #region Drag and Drop related
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Drag starts only when the root has a drag helper and no drag is already active.
            if (RootElement?.DragDropHelper != null && !RootElement.DragDropHelper.IsDragActive)
            {
                // If we're in a resizable panel and we can't DnD, we don't init DnD
                CVPanel panel = ParentElement as CVPanel;
                // Finds the nearest resizable ancestor through ParentElement. If that panel
                // refuses drag-off, the move is ignored; a chain with no resizable panel does not
                // block.
                while (panel != null && !panel.Resizeable)
                {
                    panel = panel.ParentElement as CVPanel;
                }
                if (panel != null && !panel.CanDragOff())
                {
                    return;
                }
                // A drag needs customize mode, a held left button and a button that is not blank.
                // DoDragStarted brackets InitializeDragDropOperation with true and then false, and
                // the move is marked handled.
                if (RootElement.IsCustomizing && e.LeftButton == MouseButtonState.Pressed && !AdaptiveViewHelper.IsBlankButton(this))
                {
                    ICVRootElement root = RootElement;
                    root.DoDragStarted(new DragStartEventArgs(true));
                    RootElement.DragDropHelper.InitializeDragDropOperation(this, RootElement, DragDropEffects.Move);
                    root.DoDragStarted(new DragStartEventArgs(false));
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region Support for Popup
        /// <summary>
        /// Ignores a null popup; otherwise PopupController applies the action with this button as
        /// the requester and the optional parent popup.
        /// </summary>
        public void PopupStatusShouldChange(HostPopup popup, PopupAction action, HostPopup parent = null)
        {
            if (popup == null)
            {
                return;
            }

            PopupController.Instance.ChangePopupVisibility(popup, action, this, parent);
        }
        #endregion
    }
}
