/*
 * A bordered swatch filled with one fixed colour, which darkens and thickens its border while the
 * picker's colour matches its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using libAdaptiveUIWPF.Interfaces;

namespace libAdaptiveUIWPF.Controls
{
    /// <summary>
    /// A colour swatch of the colour picker; it is marked while the picker's colour is its own.
    /// </summary>
    public class ColorBox : Border, IColorBoxClient
    {
        /// <summary>
        /// Every swatch shares these two values, so switching between states only swaps which one
        /// is assigned.
        /// </summary>
        private static readonly Thickness _plainBorder = new Thickness(1);
        private static readonly Thickness _markedBorder = new Thickness(2);

        public ColorBox(Color fill)
        {
            Fill = fill;
            Background = new SolidColorBrush(fill);
            BorderBrush = Brushes.Gray;
            BorderThickness = _plainBorder;
            Margin = new Thickness(2);
        }

        public Color Fill { get; private set; }

        public void OnColorChanged(IColorBoxHost sender, Color newColor)
        {
            // Only an exact colour match marks the swatch, and any other colour restores the thin
            // grey border.
            bool marked = newColor == Fill;
            BorderBrush = marked ? Brushes.Black : Brushes.Gray;
            BorderThickness = marked ? _markedBorder : _plainBorder;
        }
    }
}
