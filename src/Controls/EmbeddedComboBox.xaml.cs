/*
 * A ComboBox whose drop-down popup is placed through a custom placement callback, wired in
 * OnApplyTemplate. Each time the popup is placed, the callback records where it sits on screen and
 * exposes that rectangle, pulled inside the primary screen's edges, through PopupScreenRect.
 */
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Widgets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace libAdaptiveUIWPF.Controls
{
    public partial class EmbeddedComboBox : ComboBox
    {
        // Read-only property supplying ComboBox position/size in screen coordinates
        private Rect _popupScreenRect = Rect.Empty;
        /// <summary>
        /// Stays Rect.Empty until the popup is first placed, and is replaced on every later
        /// placement.
        /// </summary>
        public Rect PopupScreenRect
        {
            get { return _popupScreenRect; }
        }

        public EmbeddedComboBox()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Popup popup = GetTemplateChild("PART_Popup") as Popup;
            // If the template has no PART_Popup, the default placement is kept and PopupScreenRect
            // is never set.
            if (popup != null)
            {
                popup.Placement = PlacementMode.Custom;
                popup.CustomPopupPlacementCallback = placePopup;
            }
        }

        private CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] placements = new CustomPopupPlacement[1];
            // The single placement is always the point directly under the box; popupSize and
            // offset do not change it, and only the stored rectangle is clamped.
            placements[0].Point = new Point(0.0, targetSize.Height);
            // Store the ComboBox position/size in screen coordinates
            Point screenPoint = this.PointToScreen(placements[0].Point);
            _popupScreenRect = new Rect(screenPoint, popupSize);
            // Clamp the popup into the windows boundaries
            bool changedRight = false;
            double xBorder = 5.0;
            double yBorder = 5.0;
            // Measured against the primary screen only, in device pixels like screenPoint, with a
            // 5 px border kept on each edge.
            double rightMargin = DPIConverter.ValueAtNativeDPI(this, SystemParameters.PrimaryScreenWidth, true) - xBorder;
            double bottomMargin = DPIConverter.ValueAtNativeDPI(this, SystemParameters.PrimaryScreenHeight, false) - yBorder;
            // A rectangle starting right of the primary screen is shifted by -rightMargin so the
            // width check below runs as if it were on a screen of the same width; it is shifted
            // back at the end.
            if (_popupScreenRect.Left > rightMargin)
            {
                changedRight = true;
                _popupScreenRect.Offset(-rightMargin, 0.0);
            }
            if (_popupScreenRect.Right > rightMargin)
            {
                // Example: rightMargin 1915, Left 1800, width 200 gives Right 2000, so shift is 85
                // + 5 = 90 and the rectangle ends at 1910.
                double shift = (_popupScreenRect.Right - rightMargin) + xBorder;
                _popupScreenRect.Offset(-shift, 0.0);
            }
            if (_popupScreenRect.Bottom > bottomMargin)
            {
                double shift = (_popupScreenRect.Bottom - bottomMargin) + yBorder;
                _popupScreenRect.Offset(0.0, -shift);
            }
            if (changedRight)
            {
                _popupScreenRect.Offset(rightMargin, 0.0);
            }
            return placements;
        }
    }
}
