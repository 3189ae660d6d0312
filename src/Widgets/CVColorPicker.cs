/*
 * Hosts a WPF color picker: a grid of default color swatches, one row of recent colors, and a
 * "More" button that opens the Windows Forms color dialog. Attribute data from an XElementData
 * sets the title, localized strings, the current color and the custom color list, both at
 * construction and later through ReplaceAttribute. Picking a color sets SelectedColor, which
 * raises PropertyChanged and ColorChanged so every subscribed swatch can update. A mouse-down
 * marks a pending pick, and the next mouse-up or mouse-leave on a swatch turns it into one
 * ElementClicked call carrying the color and custom colors as attributes. Recent and custom colors
 * live in the shared CCustomizeColors singleton, whose change notification rebuilds the recent
 * row.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Controls;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;
using FormsColorDialog=System.Windows.Forms.ColorDialog;
using DialogResult=System.Windows.Forms.DialogResult;

namespace libAdaptiveUIWPF.Widgets
{
    #region ColorPicker

    /// <summary>
    /// Interaction logic for colorpicker.xaml
    /// </summary>
    public partial class CVColorPicker : UserControl, ICVElement, INotifyPropertyChanged, IColorBoxHost, IPopupNotifier
    {
        #region IColorPicker INTERFACEDEFINITIONS

		public event PropertyChangedEventHandler PropertyChanged;
		void NotifyPropertyChanged(string info)
		{
			// Raising with no subscribers is skipped, so property setters can call this at any
			// time, including during construction.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

        #region ICVElement


		#region ContextualView Specific Members

		public ICVParent ParentElement { get; set; }
		public ICVRootElement RootElement
		{
			// Resolved on each read rather than cached, so the result follows the current parent
			// chain.
			get { return ContextualViewHelper.GetRoot(this); }
		}
		
        public void ReplaceAttribute(XAttributeData attribute)
        {
			// The shared helper handles the attributes common to all elements first; the checks
			// below then handle the picker's own names, and an unknown name only goes through the
			// helper.
			ContextualViewHelper.ReplaceAttribute(this, attribute);

            #region CMD_COLORPICKER

            // Unlike ColorFromString, this path uses the WPF ColorConverter, so named colors and
            // #AARRGGBB forms are accepted too; "none", a null result and any parse failure all
            // end as Transparent.
            if (attribute.Name == "color-value")
            {
                string colorValue = attribute.Value;
                if (colorValue == "none")
                {
                    SelectedColor = System.Windows.Media.Colors.Transparent; 
                    return;
                }
                
                try
                {
                    Color? color = ColorConverter.ConvertFromString(colorValue) as Color?;

                    if(color == null) 
                    {
                        // Sends a null conversion result to the same catch as a parse failure, so
                        // both cases end as Transparent.
                        throw new Exception();
                    }

                    SelectedColor = (Color)color; 

                }
                catch (Exception)
                {
                    SelectedColor = System.Windows.Media.Colors.Transparent; 
                }
            }

            #endregion

            if (attribute.Name == "title")
            {
                Title = attribute.Value;
                return;
            }

            if (attribute.Name == "string_more")
            {
                More = attribute.Value;
                return;
            }

            if (attribute.Name == "string_recentcolors")
            {
                RecentColors = attribute.Value;
                return;
            }

            // The value is a comma list of up to 16 integers; blanks and non-numeric tokens are
            // skipped without taking a slot. For example "1, 2,,x,3" fills slots 0 to 2 with 1, 2,
            // 3 and leaves slots 3 to 15 at zero.
            if (attribute.Name == "custom_color_value")
            {
                if (!string.IsNullOrEmpty(attribute.Value))
                {
                    string[] tokens = attribute.Value.Split(new char[] { ','});

                    int absIndex = -1;
                    Int32[] data = new Int32[16];
                    foreach (string token in tokens)
                    {
                        if (token == null) continue;
                        
                        string cleanToken = token.Trim();
                        if ((string.Empty != cleanToken))
                        {
                            int value = 0;
                            if(int.TryParse(cleanToken, out value))
                            {
                                // absIndex starts at -1, so the first accepted value lands in slot
                                // 0; the break once slot 15 is filled keeps extra tokens from
                                // overrunning the 16-slot array.
                                data[++absIndex] = value;
                                if (absIndex >= 15) break;
                            }
                        }
                    }
                    // The list is replaced even when fewer than 16 values parse, so the unfilled
                    // slots become zero in the shared store.
                    CCustomizeColors.Instance.SetCustomColors(data);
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

		private XElementData _elementData;
		public void InitializeCommonAttributes()
		{
			ContextualViewHelper.InitializeElementAttributes(_elementData, this);
		}

        #endregion

		#region ICVElements

		public bool EnableElement
        {
            get { return IsEnabled; }
            set
            {
                IsEnabled = value;
				NotifyPropertyChanged("EnableElement");
            }
        }

        public bool? SelectElement
        {
            // Always reports false, because default(bool) is wrapped into the nullable;
            // assignments are ignored.
            get { return default(bool); }
            set { /* no-op - not in this version of the API*/}
        }

		public Size RecommendedSize
		{
			get
			{
				// Forces a layout pass so the actual sizes are current; the height comes from
				// PART_Container rather than from the control itself.
				UpdateLayout();
				return new Size(ActualWidth, PART_Container.ActualHeight);
			}
		}

        public bool ShowElement
        {
            get
            {
                return this.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                // Hiding uses Collapsed, so a hidden picker takes up no layout space.
                this.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

				NotifyPropertyChanged("ShowElement");
				// ShowToolTip is raised too, since bindings to it depend on visibility.
				NotifyPropertyChanged("ShowToolTip");
            }
        }

        public void FinialInitialization()
        {
            // no-op - not in this version of the API
        }

        public void SetRightToLeft(bool isR2L)
        {
            this.FlowDirection = isR2L ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
        }

        public void OnCustomizeMode(object sender, CustomizeEventArgs args)
        {
            // no-op - not in this version of the API
        }

        #region Unimplemented Events
        public event EventHandler ElementSelected
        {
            add { /* no-op - not in this version of the API*/ }
            remove { /* no-op - not in this version of the API*/ }
        }
        #endregion

		#endregion
		#endregion

		public event ElementClickedHandler ElementClicked;

        public event ColorChangedHandler ColorChanged;

        public string WidgetStyle
        {
            get;
            set;
        }

        #region PopupNotifier

        public void PopupStatusShouldChange(HostPopup popup, PopupAction action, HostPopup parent)
        {
            if (popup == null) return;
            // The parent argument is not used; the controller is handed this picker as the
            // notifier and null for its last argument.
            PopupController.Instance.ChangePopupVisibility(popup, action, this, null);
        }

        #endregion PopupNotifier
        #endregion ICVElement

        #region IColorPicker
        ///////////////////////////////////////////////////////////////////////////////

        // private variables
        private string _title = "Colors";

		// strings are initialized to english but can be overwritten if loc data is available
		private string _more = "More";
		private string _recentColors = "Recent Colors";

		/// <summary>
		/// Both grids are built with this many 24-pixel columns, and the recent colors row shows
		/// exactly this many swatches.
		/// </summary>
		private const int _columns = 8;
        private const int _swatchSize = 24;

        /// <summary>
        /// Set by a swatch mouse-down and cleared once the matching mouse-up or mouse-leave has
        /// sent the notification, so each press produces at most one ElementClicked call.
        /// </summary>
        private bool _downReceived = false;

        private System.Windows.Media.Color _selectedColor = System.Windows.Media.Colors.Transparent;
        /// <summary>
        /// Sent as the "pointer_id" attribute by NotifyContextualAction.
        /// </summary>
        private int _pointerID = -1;

        private HostPopup _parentPopup;
        public HostPopup ParentPopup
        {
            get { return _parentPopup; }
            set { _parentPopup = value; }
        }

		public System.Windows.Media.Color SelectedColor
        {
            get { return _selectedColor; }
            // There is no equality check, so assigning the same color still raises PropertyChanged
            // and ColorChanged.
            set
            {
                _selectedColor = value;
				NotifyPropertyChanged("SelectedColor");

				if (ColorChanged != null)
                    ColorChanged(this, _selectedColor);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        public string More
        {
            get { return _more; }
            set
            {
                _more = value;
                NotifyPropertyChanged("More");
            }
        }

        public string RecentColors
        {
            get { return _recentColors; }
            set
            {
                _recentColors = value;
                NotifyPropertyChanged("RecentColors");
            }
        }

        private void NotifyContextualAction()
        {
            // WPF formats an sRGB color as #AARRGGBB; the Remove(1, 2) below drops the alpha pair,
            // so #FF336699 is sent as #336699.
            string selectedColor = SelectedColor.ToString();

            if (ElementClicked != null)
            {
                // Starts from a copy of every attribute of this element, then overwrites the three
                // that describe the current choice, so the handler gets the full attribute set
                // with fresh values.
                var attribs = new HybridDictionary();
                foreach (DictionaryEntry attribute in ElementData.Attributes)
                {
                    var a = attribute.Value as XAttributeData;
                    if (a != null)  attribs.Add(a.Name, a);
                }

                attribs["color-value"] = new XAttributeData("UnicodeString", "color-value", selectedColor.Remove(1, 2));
                attribs["pointer_id"] = new XAttributeData("int", "pointer_id", _pointerID.ToString());

                string csvCustomColors = string.Empty;
                int[] customColors =  CCustomizeColors.Instance.GetCustomColors();
                // Joins the first 16 custom colors with commas. A leading comma is added before
                // each value and the first one is removed afterwards, giving "a,b,...,p", the same
                // form ReplaceAttribute reads back.
                for(int i=0; i<16; i++)
                {
                    csvCustomColors += "," +customColors[i].ToString();
                }
                csvCustomColors = csvCustomColors.Remove(0, 1);
                attribs["custom_color_value"] = new XAttributeData("UnicodeString", "custom_color_value", csvCustomColors);

                ElementClicked(this, attribs);
            }
        }
        ///////////////////////////////////////////////////////////////////////////////
		public CVColorPicker()
		{
            // DataContext is set before InitializeComponent so the XAML bindings to Title, More
            // and RecentColors resolve against this instance.
            this.DataContext = this;
            InitializeComponent();
            
            // setup swatches
            CreateColorSwatches();
            CreateRecentColorSwatches();

            // The recent row is rebuilt whenever the shared recent list changes, including changes
            // made by other pickers.
            CCustomizeColors.Instance.RegisterRecentColorsListChanged(recentColorsChanged);
        }

		public CVColorPicker(XElementData data)
		{
			this.DataContext = this;
			InitializeComponent();

			// setup swatches
			CreateColorSwatches();
			CreateRecentColorSwatches();

			CCustomizeColors.Instance.RegisterRecentColorsListChanged(recentColorsChanged);

			// Attribute values are applied after the swatches exist, so setting SelectedColor here
			// already updates the subscribed swatches.
			InitializeColorPickerProperties(data);
		}

        private void InitializeColorPickerProperties(XElementData data)
        {
            _elementData = data;

            //handle common attributes
            InitializeCommonAttributes();

            #region CMD_COLORPICKER

            // An empty attribute value leaves the default English string or the default
            // Transparent color in place.
            if (data.GetElementValue("title").Length != 0)
            {
                Title = data.GetElementValue("title");
            }

            if (data.GetElementValue("color-value").Length != 0)
            {
                try
                {
                    string colorValue = data.GetElementValue("color-value");
                    // Parse errors from ColorFromString are caught below and the previous color is
                    // kept, unlike ReplaceAttribute, which falls back to Transparent.
                    SelectedColor = ColorFromString(colorValue); 
                }
                catch (Exception)
                {
                }
            }
            #endregion

            if (data.GetElementValue("string_more").Length != 0)
            {
                try
                {
                    More = data.GetElementValue("string_more");
                }
                catch (Exception)
                {
                }
            }

            if (data.GetElementValue("string_recentcolors").Length != 0)
            {
                try
                {
                    RecentColors = data.GetElementValue("string_recentcolors");
                }
                catch (Exception)
                {
                }
            }
        }

        private Color ColorFromString(string value)
        {
            // Only the #RRGGBB form is accepted; any other length or a missing '#' gives
            // Transparent. Callers check for an empty string first, so value[0] is always
            // readable. For example "#FF8000" gives R=255, G=128, B=0, while a non-hex digit makes
            // byte.Parse throw.
            if (value[0] != '#' || value.Length != 7)
                return System.Windows.Media.Colors.Transparent;

            value = value.Remove(0, 1); //remove '#'
            byte R = byte.Parse(value.Substring(0, 2), NumberStyles.HexNumber);
            byte G = byte.Parse(value.Substring(2, 2), NumberStyles.HexNumber);
            byte B = byte.Parse(value.Substring(4, 2), NumberStyles.HexNumber);
            return Color.FromRgb(R, G, B);
        }

        #region UI Event Handlers
  
        public void CreateColorSwatches()
        {
            // create grid rows
            int rows = (DefaultColors.Instance.Count / _columns);
            for (int i = 0; i < rows; i++)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(_swatchSize);
                PART_ColorGrid.RowDefinitions.Add(rd);
            }

            // create grid columns
            for (int i = 0; i < _columns; i++)
            {
                ColumnDefinition cd = new ColumnDefinition();
                cd.Width = new GridLength(_swatchSize);
                PART_ColorGrid.ColumnDefinitions.Add(cd);
            }

            // add color swatches
            for (int i = 0; i < DefaultColors.Instance.Count; i++)
            {
                // Fills the grid row by row: color 10 goes to row 1, column 2.
                int row = i / _columns;
                int col = i % _columns;

                ColorBox s = new ColorBox(DefaultColors.Instance[i]);
                s.MouseDown += new MouseButtonEventHandler(colorBox_MouseDown);
                s.MouseUp += new MouseButtonEventHandler(colorBox_sendNotification);
                s.MouseLeave += new MouseEventHandler(colorBox_sendNotification);
                // Every swatch listens to ColorChanged so it can show whether it holds the
                // selected color.
                ColorChanged += s.OnColorChanged;

                Grid.SetRow(s, row);
                Grid.SetColumn(s, col);
                PART_ColorGrid.Children.Add(s);
            }
        }

        public void CreateRecentColorSwatches()
        {
            // Old swatches are unsubscribed before being cleared; without this, discarded boxes
            // would stay referenced by ColorChanged and keep receiving updates.
            foreach (ColorBox old in gridRecentColors.Children)
                ColorChanged -= old.OnColorChanged;
            gridRecentColors.Children.Clear();
            gridRecentColors.ColumnDefinitions.Clear();
            gridRecentColors.RowDefinitions.Clear();

            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(_swatchSize);
            gridRecentColors.RowDefinitions.Add(rd);
            // create grid columns
            for (int i = 0; i < _columns; i++)
            {
                ColumnDefinition cd = new ColumnDefinition();
                cd.Width = new GridLength(_swatchSize);
                gridRecentColors.ColumnDefinitions.Add(cd);
            }

            // add color swatches
            for (int i = 0; i < _columns; i++)
            {
                // Always builds 8 boxes. Only the first m_recentColors.Count of them hold real
                // recent entries and get handlers; the rest are shown disabled.
                ColorBox s = new ColorBox(CCustomizeColors.Instance[i]);
                if (i < CCustomizeColors.Instance.m_recentColors.Count)
                {
                    s.MouseDown += new MouseButtonEventHandler(colorBox_MouseDown_OnRecentColors);
                    s.MouseUp += new MouseButtonEventHandler(colorBox_sendNotification);
                    s.MouseLeave += new MouseEventHandler(colorBox_sendNotification);
                    ColorChanged += s.OnColorChanged;
                }
                else
                {
                    s.IsEnabled = false;
                }
                Grid.SetRow(s, 0);
                Grid.SetColumn(s, i);
                gridRecentColors.Children.Add(s);
            }
        }

        void colorBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            _downReceived = true;
            // Passing true adds the picked default color to the recent list.
            DoSelectColor(sender, true);
        }

        void colorBox_MouseDown_OnRecentColors(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            _downReceived = true;
            // Passing false keeps the recent list order unchanged when one of its own entries is
            // picked.
            DoSelectColor(sender, false);
        }

        void bnMore_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DoShowMoreColors();
        }

        /// <summary>
        /// Wired to both MouseUp and MouseLeave, so dragging off a swatch after pressing still
        /// sends the notification.
        /// </summary>
        void colorBox_sendNotification(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if(_downReceived)
            {
                _downReceived = false;
                NotifyContextualAction();
            }
        }

        void recentColorsChanged(object sender, EventArgs e)
        {
            // The recent row is hidden while its children are rebuilt and shown again afterwards.
            this.gridRecentColors.Visibility = Visibility.Hidden;
            CreateRecentColorSwatches();
            this.gridRecentColors.Visibility = Visibility.Visible;

        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private class CustomColorDialog : FormsColorDialog
        {
            [DllImport("user32.dll")]
            private static extern bool SetWindowTextW(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] string lpString);

            private bool _titleSet;
            private string _title = string.Empty;
            public CustomColorDialog(string title)
            {
                _title = title;
            }

            [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "2")]
            protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
            {
                // The hook runs for many dialog messages; the flag limits the title change to the
                // first one it sees.
                if (!_titleSet)
                {
                    _titleSet = true;
                    SetWindowTextW(hWnd, _title);
                }

                return base.HookProc(hWnd, msg, wparam, lparam);
            }
        }
        
        void DoShowMoreColors()
        {
            // Open popups are dismissed before the modal dialog is shown.
            PopupController.Instance.DismissAllPopups();

            FormsColorDialog colorDlg = new CustomColorDialog(this._title);
            colorDlg.AllowFullOpen = true;
            colorDlg.AnyColor = true;
            colorDlg.SolidColorOnly = false;
            // The dialog starts from the shared custom colors and the current selection, converted
            // to the Forms color type.
            colorDlg.CustomColors = CCustomizeColors.Instance.GetCustomColors();

            colorDlg.Color = CCustomizeColors.DrawingColor(SelectedColor);
            // Cancel leaves the selection, the recent list and the custom colors unchanged.
            if (DialogResult.OK == colorDlg.ShowDialog())
            {
                System.Windows.Media.Color selectedColor = CCustomizeColors.MediaColor(colorDlg.Color);
                // The color is added to the recent list before SelectedColor is set. The recent
                // row is rebuilt through the change callback, and the new swatches then get the
                // ColorChanged call.
                CCustomizeColors.Instance.Add2RecentColor(selectedColor);
                
                SelectedColor = selectedColor;

                // Any custom colors edited in the dialog are saved even though the chosen color
                // may differ from them.
                CCustomizeColors.Instance.SetCustomColors(colorDlg.CustomColors);

                // Called directly because no swatch press is involved, so the _downReceived path
                // is bypassed.
                NotifyContextualAction();
            }
        }

        void DoSelectColor(object sender, bool recentColorOrderChange)
        {
            ColorBox colorBox = sender as ColorBox;
            // Events from anything other than a ColorBox are ignored.
            if (colorBox == null)
                return;

            if (recentColorOrderChange)
            {
                CCustomizeColors.Instance.Add2RecentColor(colorBox.Fill);    
            }
            
            this.SelectedColor = colorBox.Fill;
        }

        #endregion
        #endregion IColorPicker
    }

    #endregion ColorPicker
}
