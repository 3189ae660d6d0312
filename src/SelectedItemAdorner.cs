/*
 * Draws a fixed 14-unit badge image over one corner of the element it adorns, using WPF's adorner
 * layer. OnRender draws only when an image is set and _showBadge is true. _showBadge starts out
 * false, and changing these public fields does not by itself trigger a redraw.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace libAdaptiveUIWPF
{
    /// <summary>
    /// Class that
    /// a) Applies a badge image on an artbitrary UIElements
    /// 
    /// </summary>
    class SelectedItemAdorner : Adorner
    {
        public enum BadgePosition
        {
            TopLeft, TopRight, BottomLeft, BottomRight
        }
        public BitmapImage _badgeImage;
        public bool _showBadge;
        public BadgePosition _position;
        Rect badgeRectangle;
        const double BadgeSize = 14;

        public SelectedItemAdorner(UIElement adornedElement, BitmapImage badgeImage, BadgePosition position) : base(adornedElement)
        {
            _badgeImage = badgeImage;
            _position = position;
            // per this article, adorner should not respond to hit tests https://msdn.microsoft.com/en-us/library/ms742806.aspx#adorner_behavior
            IsHitTestVisible = false;
        }

        private Rect RectForPosition(BadgePosition pos)
        {
            // Places the badge inside the element's DesiredSize box, measured from its top-left
            // corner; for a 100 by 40 element, BottomRight gives a 14 by 14 rect at (86, 26).
            Rect newRect = new Rect(new Size(BadgeSize, BadgeSize));
            Rect elementRect = new Rect(AdornedElement.DesiredSize);

            if (pos == BadgePosition.TopLeft)
            {
                newRect.X = elementRect.TopLeft.X;
                newRect.Y = elementRect.TopLeft.Y;
            }
            if (pos == BadgePosition.TopRight)
            {
                newRect.X = elementRect.TopRight.X - BadgeSize;
                newRect.Y = elementRect.TopRight.Y;
            }
            if (pos == BadgePosition.BottomLeft)
            {
                newRect.X = elementRect.BottomLeft.X;
                newRect.Y = elementRect.BottomLeft.Y - BadgeSize;
            }
            if (pos == BadgePosition.BottomRight)
            {
                newRect.X = elementRect.BottomRight.X - BadgeSize;
                newRect.Y = elementRect.BottomRight.Y - BadgeSize;
            }

            return newRect;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_badgeImage != null && _showBadge == true)
            {
                // Recomputed on every render, so a changed _position or element size takes effect
                // at the next redraw.
                badgeRectangle = RectForPosition(_position);
                drawingContext.DrawImage(_badgeImage, badgeRectangle);
            }
        }

    }
}
