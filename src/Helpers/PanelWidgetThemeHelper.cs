using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using libAdaptiveUIWPF.Controls;

namespace libAdaptiveUIWPF.Helpers
{
	/// <summary>
	/// Default theme values of the panel widgets (IPanelWidgetTheme). Brushes come from the
	/// widget's resources (Themes/WidgetBrushes.xaml).
	/// </summary>
	public static class PanelWidgetThemeHelper
	{
		public static Thickness DefaultWidgetMargins(FrameworkElement widget)
		{
			return new Thickness(1);
		}

		public static CornerRadius DefaultWidgetCorners(FrameworkElement widget)
		{
			return new CornerRadius(2);
		}

		public static Thickness DefaultWidgetPanelBorders(FrameworkElement widget)
		{
			return new Thickness(1);
		}

		public static Brush DefaultWidgetPanelBorderBrush(FrameworkElement widget)
		{
			return widget.FindResource("BorderBrush") as Brush;
		}

		public static Thickness DefaultWidgetInteriorBorders(FrameworkElement widget)
		{
			return new Thickness(1);
		}

		public static Brush DefaultWidgetInteriorBorderBrush(FrameworkElement widget)
		{
			return widget.FindResource("InteriorBorderBrush") as Brush;
		}

		public static Brush DefaultWidgetInteriorFill(FrameworkElement widget)
		{
			return widget.FindResource("DefaultBtnFill") as Brush;
		}

		/// <summary>
		/// True when the element lies in the last column of the nearest UniformGridPanel around
		/// it, that is along the right edge of the panel that holds it.
		/// </summary>
		public static bool IsAlongRightPanelEdge(UIElement element)
		{
			DependencyObject cell = element;
			DependencyObject parent = VisualTreeHelper.GetParent(cell);
			while (parent != null && !(parent is UniformGridPanel))
			{
				cell = parent;
				parent = VisualTreeHelper.GetParent(parent);
			}

			UniformGridPanel grid = parent as UniformGridPanel;
			if (grid == null)
				return false;

			return Grid.GetColumn((UIElement)cell) + Grid.GetColumnSpan((UIElement)cell) >= grid.ColumnDefinitions.Count;
		}
	}
}
