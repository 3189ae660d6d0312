/*
 * A panel separator that reports fixed theme values, with zero margins, corners and borders and
 * transparent interior brushes, so only its panel border brush comes from PanelWidgetThemeHelper.
 * It raises PropertyChanged for these properties, which its XAML reads through DataContext.
 */
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace libAdaptiveUIWPF.Controls
{
    /// <summary>
    /// Interaction logic for PanelSeparator.xaml
    /// </summary>
    public partial class PanelSeparator : UserControl, IPanelWidgetTheme, INotifyPropertyChanged
    {
        public PanelSeparator()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this instance.
            DataContext = this;
            InitializeComponent();
        }

        //  ******************   Theming Support  ******************   //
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
                return new Thickness(0);
            }
        }

        public CornerRadius WidgetCorners
        {
            get { return new CornerRadius(0); }
        }

        public Thickness WidgetPanelBorders
        {
            get { return new Thickness(0, 0, 0, 0); }
        }

        public Brush WidgetPanelBorderBrush
        {
            // The only theme value that is not a constant here; it comes from the shared helper.
            get { return PanelWidgetThemeHelper.DefaultWidgetPanelBorderBrush(this); }
        }

        public Thickness WidgetInteriorBorders
        {
            get { return new Thickness(0, 0, 0, 0); }
        }

        public Brush WidgetInteriorBorderBrush
        {
            get { return Brushes.Transparent;  }
        }

        public Brush WidgetInteriorFill
        {
            get { return Brushes.Transparent; }
        }

        /// <summary>
        /// Raises all seven theme names so bindings re-read them; only the panel border brush can
        /// come back different.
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
