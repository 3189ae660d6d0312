/*
 * Builds a slider from element data: size, range, direction, increment count and start value come
 * from attributes. User moves pass through the ValueChanged handler to updateValue. That method
 * stores the value, refreshes the tooltip and raises ElementClicked with a copy of the element's
 * attributes in which "value" is replaced. While the thumb is dragged, updates are throttled to
 * one per 100 ms, and completing the drag dismisses the parent popup and then sends the final
 * value. Attribute updates from outside are dropped during a drag, and a new "value" moves the
 * slider without being reported back as a user change.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;

namespace libAdaptiveUIWPF.Widgets
{
    /// <summary>
    ///     Interaction logic for CVSlider.xaml
    /// </summary>
    public partial class CVSlider : Slider, ICVElement, INotifyPropertyChanged, IPopupNotifier
    {
        #region fields

        /// <summary>
        /// Last value sent or received; it feeds CurrentTickValue and the tooltip, and may differ
        /// from Value until ReplaceAttribute syncs them.
        /// </summary>
        private double _currentTickValue = 2;
        private XElementData _elementData;
        private bool _dragInProgress;
        private double _tickIncrements = 5;
        private int _pointerID = -1;
        /// <summary>
        /// One-shot flag that ReplaceAttribute sets around its own Value assignment, so the handler
        /// does not echo that value back through ElementClicked.
        /// </summary>
        private bool _suppressNextValueChange;
        /// <summary>
        /// Millisecond timestamp of the last drag update let through by the throttle; it starts at
        /// 0, so the first check passes.
        /// </summary>
        private long _lastMoveTime;
        private readonly long _minMoveTime = 100;      // ms time between value updates when user is dragging

        #endregion fields

        #region constructors

        /// <summary>
        /// This constructor leaves _elementData unset and attaches no ValueChanged handler, so user
        /// moves raise no ElementClicked.
        /// </summary>
        public CVSlider()
        {
            DataContext = this;
            InitializeComponent();
        }

        public CVSlider(XElementData data)
        {
            DataContext = this;
            InitializeSliderProperties(data);
            InitializeComponent();

            // Attached after InitializeComponent, so value changes made during setup are not
            // reported.
            ValueChanged += CVSlider_ValueChanged;
        }

        private void InitializeSliderProperties(XElementData data)
        {
            _elementData = data;
            InitializeCommonAttributes();

            // Width is the "size" attribute (default 3) times the toolbar button width.
            Width = Constants.ToolBarButtonWidth * AttributeValueParser.ParseInt(data, "size", 3);
            Minimum = AttributeValueParser.ParseDouble(data, "value_min", 0);
            Maximum = AttributeValueParser.ParseDouble(data, "value_max", 100);
            NotifyPropertyChanged("MinimumValue");
            NotifyPropertyChanged("MaximumValue");

            IsDirectionReversed = AttributeValueParser.ParseBool(data, "value_reverse_dir", false);
            // The increment count includes both ends, so the range is split into count minus one
            // gaps: 0 to 100 with 5 increments gives a spacing of 25, with ticks at 0, 25, 50, 75
            // and 100.
            _tickIncrements = (Maximum - Minimum) /
                              (AttributeValueParser.ParseDouble(data, "value_num_increments", 5) - 1);
            // The start value is only stored here; Value itself is not assigned.
            _currentTickValue = AttributeValueParser.ParseDouble(data, "value", 0);
            NotifyPropertyChanged("TickIncrements");
            TickPlacement = TickPlacement.BottomRight;
            IsSnapToTickEnabled = true;
        }

        private void CVSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Consumes the flag set by ReplaceAttribute, so a value pushed from outside is not
            // sent back.
            if (_suppressNextValueChange)
            {
                _suppressNextValueChange = false;
                return;
            }
            // While the thumb is dragged, changes closer together than _minMoveTime are skipped;
            // the final value goes out when the drag completes.
            if (_dragInProgress && ShouldSupressNextValueChange())
                return;
            updateValue(e.NewValue);
        }

        #endregion constructors

        #region overrides

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // someone has started dragging the thumb, record that
            _dragInProgress = true;
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // someone has finished with dragging the thumb. Record that
            _dragInProgress = false;
            // The popup is dismissed before the final value goes out.
            PopupStatusShouldChange(ParentPopup, PopupAction.POPUP_DISMISS);
            // update the value now that drag is completed
            updateValue(Value);
        }
        #endregion overrides

        public HostPopup ParentPopup { get; set; }

        public double MinimumValue
        {
            // Re-parses the attribute on each read instead of returning Minimum.
            get { return AttributeValueParser.ParseDouble(_elementData, "value_min", 0); }
        }

        public double MaximumValue
        {
            get { return AttributeValueParser.ParseDouble(_elementData, "value_max", 100); }
        }

        public double TickIncrements
        {
            get { return _tickIncrements; }
        }


        public double CurrentTickValue
        {
            get { return _currentTickValue; }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion INotifyPropertyChanged

        public string ToolTipText
        {
            get
            {
                // A non-empty tooltip gets " : " before the value, which is truncated to an int:
                // "Volume" with 42.7 gives "Volume : 42", and an empty tooltip gives just "42".
                var tooltip = _elementData.GetElementValue("tooltip");
                if (tooltip.Length > 0)
                    tooltip += " : ";
                return tooltip + ((int)CurrentTickValue).ToString();
            }
        }

        private HybridDictionary PrepareItemArguments(double newValue, int userID)
        {
            HybridDictionary args = new HybridDictionary();
            // Each XAttributeData entry is keyed by its own Name; HybridDictionary.Add throws if
            // two entries share a name.
            foreach (System.Collections.DictionaryEntry attribute in ElementData.Attributes)
            {
                var v = attribute.Value as XAttributeData;
                if (v != null)
                {
                    // Copy value
                    args.Add(v.Name, v);
                }
            }

            // The indexer overwrites the copied "value" entry, or adds one if it was missing.
            // Invariant culture keeps the decimal point, so 12.5 is written as "12.5" whatever the
            // local settings.
            args["value"] = new XAttributeData("double", "value", Convert.ToString(newValue, CultureInfo.InvariantCulture)); // replace it with new value

            return args;
        }

        /// <summary>
        /// Shared by user changes and drag completion: it stores the value, refreshes the tooltip
        /// binding, then raises ElementClicked if anyone subscribed.
        /// </summary>
        private void updateValue(double newValue)
        {
            _currentTickValue = newValue;
            NotifyPropertyChanged("ToolTipText");
            var args = PrepareItemArguments(newValue, _pointerID);
            if (ElementClicked != null)
                ElementClicked(this, args);
        }

        private bool ShouldSupressNextValueChange()
        {
            // returns true if not enought time has passed since last call. This is used to limit the frequency that drag updates cause
            long ticnow = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (ticnow - _lastMoveTime < _minMoveTime)
                return true;
            _lastMoveTime = ticnow;
            return false;
        }

        #region ICVElement
        public ICVParent ParentElement { get; set; }

        public ICVRootElement RootElement
        {
            get { return ContextualViewHelper.GetRoot(this); }
        }

        public Size RecommendedSize
        {
            get
            {
                // Reading this property also fixes Height at 34.
                Height = 34;
                return new Size(Width, Height);
            }
        }

        public void ReplaceAttribute(XAttributeData attribute)
        {
            // The dropped attribute is not queued, so a value arriving mid-drag is lost and the
            // drag's final value is what gets sent.
            if (_dragInProgress)
                return; // ignore attribute changes whilst the user is dragging the thumb or updating the displayed value
            ContextualViewHelper.ReplaceAttribute(this, attribute);
            if (attribute.Name == "value")
            {
                // a new value for the slider
                try
                {
                    // If parsing fails, the previous _currentTickValue stays, and the comparison
                    // below still runs against it.
                    _currentTickValue = double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                    NotifyPropertyChanged("ToolTipText");
                }
                catch (Exception)
                {
                    // unexpected value not useful so ignore it
                }
                // Value may be coerced to the slider's range or ticks, so it can still differ from
                // _currentTickValue after assignment.
                if (Value != _currentTickValue)
                {
                    _suppressNextValueChange = true;
                    Value = _currentTickValue;
                    // ValueChanged is raised inside the assignment; a value coerced back to the
                    // current Value raises none, so the flag is cleared here.
                    _suppressNextValueChange = false;
                }
            }
        }

        public string ElementName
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

        /// <summary>
        /// Reading or setting either of these two properties throws.
        /// </summary>
        public bool EnableElement
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public bool? SelectElement
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public bool ShowElement
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Handlers are accepted and discarded, so ElementSelected is never raised.
        /// </summary>
        public event EventHandler ElementSelected
        {
            add { }
            remove { }
        }

        public event ElementClickedHandler ElementClicked;

        public void FinialInitialization()
        { }

        public void SetRightToLeft(bool isR2L)
        {
            FlowDirection = isR2L ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public void OnCustomizeMode(object sender, CustomizeEventArgs args) { }
        #endregion ICVElement

        public string WidgetStyle { get; set; }   // Widget style string is not supported by this widget

        public void PopupStatusShouldChange(HostPopup popup, PopupAction action, HostPopup parent = null)
        {
            // A slider with no parent popup skips the controller entirely.
            if (popup == null)
                return;
            PopupController.Instance.ChangePopupVisibility(popup, action, this, null);
        }
    }
}
