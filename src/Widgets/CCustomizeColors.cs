/*
 * Singleton that tracks up to eight recently used colors, oldest first and newest last, plus a set
 * of custom colors stored as integers packed as 0x00BBGGRR. Add2RecentColor moves a repeated color
 * to the end or appends a new one, trims from the front and raises the change event for registered
 * handlers. CalculateCustomColors builds the custom set from recent colors that are not in a fixed
 * 48-entry palette. GetCustomColors falls back to reading sixteen values from the per-user
 * registry when no set is held. Conversions between WPF and System.Drawing colors carry only red,
 * green and blue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Microsoft.Win32;

namespace libAdaptiveUIWPF.Widgets
{
    public sealed class CCustomizeColors
    {
        public static readonly CCustomizeColors m_instance;
        public const int MAX_RECENT_COLOR_LEN = 8;
        public const int MAX_CUSTOM_CLR_SIZE = 16;
        /// <summary>
        /// Capacity is one over the limit because a new color is appended before LimitRecentColor
        /// trims the list back to eight.
        /// </summary>
        public List<Color> m_recentColors = new List<Color>(MAX_RECENT_COLOR_LEN + 1);
        /// <summary>
        /// Null until it is calculated, set or read from the registry; SetCustomColors stores the
        /// caller's array reference as given.
        /// </summary>
        public int[] _OSCustomColors;
        public delegate void RecentColorsListChangedHandler(object sender, EventArgs e);
        private event RecentColorsListChangedHandler m_recentColorsChanged;

        static CCustomizeColors()
        {
            m_instance = new CCustomizeColors();
        }
        private CCustomizeColors()
        {
        }

        public static CCustomizeColors Instance
        {
            get
            {
                return m_instance;
            }
        }
        /// <summary>
        /// Index 0 is the oldest recent color; any index outside the list returns Transparent
        /// rather than throwing.
        /// </summary>
        public Color this[int i]
        {
            get
            {
                if (i >= m_recentColors.Count || i < 0)
                    return Colors.Transparent;
                return m_recentColors[i];
            }
        }

        /// <summary>
        /// Alpha is not carried over; FromRgb always gives an opaque color.
        /// </summary>
        public static Color MediaColor(System.Drawing.Color dc)
        {
            return System.Windows.Media.Color.FromRgb(dc.R, dc.G, dc.B);
        }

        /// <summary>
        /// The three-argument FromArgb likewise yields alpha 255, whatever the source alpha was.
        /// </summary>
        public static System.Drawing.Color DrawingColor(System.Windows.Media.Color mc)
        {
            return System.Drawing.Color.FromArgb(mc.R, mc.G, mc.B);
        }
        public void Add2RecentColor(Color newColor)
        {
            // A color already in the list is moved to the newest position rather than added again,
            // so this method never stores the same color twice.
            int i = m_recentColors.FindIndex(colTmp => colTmp == newColor);
            if (i >= 0)
            {
                SwapRecentColor(i);
            }
            else
            {
                NewRecentColor(newColor);
            }
        }

        public void CalculateCustomColors()
        {
            var osColors = GetOSDefaultColors();
            // Only recent colors that equal no palette entry survive, kept in oldest-first order.
            var realCustoms = Subtract(m_recentColors, osColors);
            int iCount = realCustoms.Count;
            if (iCount <= 0)
            {
                // Leaving null here makes the next GetCustomColors call reload the values from the
                // registry.
                _OSCustomColors = null;
                return;
            }

            _OSCustomColors = new int[iCount];
            for (int i = 0; i < iCount; ++i)
            {
                var clrTmp = DrawingColor(realCustoms[i]);
                _OSCustomColors[i] = ToBGR(clrTmp.R, clrTmp.G, clrTmp.B);
            }
        }

        public void RegisterRecentColorsListChanged(RecentColorsListChangedHandler handle)
        {
            m_recentColorsChanged += handle;
        }
        public void UnregisterRecentColorsListChanged(RecentColorsListChangedHandler handle)
        {
            if (m_recentColorsChanged != null)
            {
                m_recentColorsChanged -= handle;
            }
        }
        public void SetCustomColors(int[] icustclrs)
        {
            _OSCustomColors = icustclrs;
        }

        public int[] GetCustomColors()
        {
            // Loads lazily on the first request, or after CalculateCustomColors found no custom
            // colors.
            if (_OSCustomColors == null)
                ReadCustomColorSettingFromRegistry();
            return _OSCustomColors;
        }

        private void ReadCustomColorSettingFromRegistry()
        {
            // Always produces sixteen entries; a missing key, a missing value or a non-integer
            // value each end up as 0.
            _OSCustomColors = new int[MAX_CUSTOM_CLR_SIZE];
            for (int i = 0; i < MAX_CUSTOM_CLR_SIZE; ++i)
            {
                string str = string.Format("CustomColor{0}", i);
                object value = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Fabrikam Software\\Notebook Software\\Fabrikam Notebook\\Settings", str, 0);
                _OSCustomColors[i] = value is int ? (int)value : 0;
            }
        }

        private List<Color> GetOSDefaultColors()
        {
            // Built afresh on each call; these 48 entries are the colors CalculateCustomColors
            // leaves out of the custom set.
            return new List<Color>(48)
            {
                Color.FromRgb(0xFF, 0x80, 0x80),    // Red  
                Color.FromRgb(0xFF, 0xFF, 0x80),    // Yellow  
                Color.FromRgb(0x80, 0xFF, 0x80),    // Green   
                Color.FromRgb(0x0, 0xFF, 0x80),     // Green-Cyan   
                Color.FromRgb(0x80, 0xFF, 0xFF),    // Cyan    
                Color.FromRgb(0x0, 0x80, 0xFF),     // Blue-Cyan   
                Color.FromRgb(0xFF, 0x80, 0xC0),    // Red-Magenta 
                Color.FromRgb(0xFF, 0x80, 0xFF),    // Magenta 
                Color.FromRgb(0xFF, 0x0, 0x0),      // Bright Red   
                Color.FromRgb(0xFF, 0xFF, 0x0),     // Bright Yellow   
                Color.FromRgb(0x80, 0xFF, 0x0),     // Yellow-Green 
                Color.FromRgb(0x0, 0xFF, 0x40),     // Bright Green 
                Color.FromRgb(0x0, 0xFF, 0xFF),     // Bright Cyan 
                Color.FromRgb(0x0, 0x80, 0xC0),     // Blue (Cyan) 
                Color.FromRgb(0x80, 0x80, 0xC0),    // Blue-Gray   
                Color.FromRgb(0xFF, 0x0, 0xFF),     // Bright Magenta   
                Color.FromRgb(0x80, 0x40, 0x40),    // Brown   
                Color.FromRgb(0xFF, 0x80, 0x40),    // Orange   
                Color.FromRgb(0x0, 0xFF, 0x0),      // Standard Green   
                Color.FromRgb(0x0, 0x80, 0x80),     // Green-Cyan   
                Color.FromRgb(0x0, 0x40, 0x80),     // Medium Blue 
                Color.FromRgb(0x80, 0x80, 0xFF),    // Blue-Magenta    
                Color.FromRgb(0x80, 0x0, 0x40),     // Red-Magenta  
                Color.FromRgb(0xFF, 0x0, 0x80),     // Strong Red-Magenta   
                Color.FromRgb(0x80, 0x0, 0x0),      // Red  
                Color.FromRgb(0xFF, 0x80, 0x0),     // Orange  
                Color.FromRgb(0x0, 0x80, 0x0),      // Standard Green   
                Color.FromRgb(0x0, 0x80, 0x40),     // Green-Cyan   
                Color.FromRgb(0x0, 0x0, 0xFF),      // Blue Shade 3 
                Color.FromRgb(0x0, 0x0, 0xA0),      // Blue Shade 4 
                Color.FromRgb(0x80, 0x0, 0x80),     // Red-Magenta  
                Color.FromRgb(0x80, 0x0, 0xFF),     // Green-Magenta    
                Color.FromRgb(0x40, 0x0, 0x0),      // Red  
                Color.FromRgb(0x80, 0x40, 0x0),     // Red (Green)  
                Color.FromRgb(0x0, 0x40, 0x0),      // Green    
                Color.FromRgb(0x0, 0x40, 0x40),     // Cyan (Red)   
                Color.FromRgb(0x0, 0x0, 0x80),      // Blue Shade 1 
                Color.FromRgb(0x0, 0x0, 0x40),      // Blue Shade 2 
                Color.FromRgb(0x40, 0x0, 0x40),     // Red-Magenta  
                Color.FromRgb(0x40, 0x0, 0x80),     // Magenta (Blue)   
                Color.FromRgb(0x0, 0x0, 0x0),       // Black    
                Color.FromRgb(0x80, 0x80, 0x0),     // Medium Yellow    
                Color.FromRgb(0x80, 0x80, 0x40),    // Brown-Gray   
                Color.FromRgb(0x80, 0x80, 0x80),    // Medium Gray  
                Color.FromRgb(0x40, 0x80, 0x80),    // Blue (Cyan)  
                Color.FromRgb(0xC0, 0xC0, 0xC0),    // Light Gray   
                Color.FromRgb(0x40, 0x0, 0x40),     // Magenta (Blue)   
                Color.FromRgb(0xFF, 0xFF, 0xFF)     // White    
            };
        }

        /// <summary>
        /// Keeps minuend order and any duplicates; each item is checked with a linear search of the
        /// subtrahend.
        /// </summary>
        private List<Color> Subtract(List<Color> minuend, List<Color> subtrahend)
        {
            List<Color> result = new List<Color>(minuend.Count);
            foreach (var col in minuend)
            {
                if (subtrahend.Exists(colTmp => colTmp == col) == false)
                    result.Add(col);
            }
            return result;
        }

        private static int ToBGR(byte r, byte g, byte b)
        {
            int iR = r;
            int iG = (g << 8) & 0xff00;
            // MAX_CUSTOM_CLR_SIZE is 16, so blue lands in bits 16 to 23; for r 0x12, g 0x34 and b
            // 0x56 the result is 0x563412.
            int iB = (b << MAX_CUSTOM_CLR_SIZE) & 0xff0000;
            return (iR | iG | iB);
        }

        private void NewRecentColor(Color newColor)
        {
            m_recentColors.Add(newColor);
            LimitRecentColor();
            FireRecentColorsListChanged();
        }

        private void SwapRecentColor(int index)
        {
            int iCount = m_recentColors.Count;
            // With fewer than two colors nothing is reordered and no event fires; a color that is
            // already last is still removed, re-added and reported as a change.
            if (index < 0 || index >= iCount || iCount < 2)
                return;

            Color toAppend = m_recentColors[index];
            m_recentColors.RemoveAt(index);
            m_recentColors.Add(toAppend);

            LimitRecentColor();

            FireRecentColorsListChanged();
        }

        private void LimitRecentColor()
        {
            int iCount = m_recentColors.Count;
            if (iCount <= MAX_RECENT_COLOR_LEN)
                return;

            // Drops the oldest entries from the front; adding a ninth color removes index 0.
            m_recentColors.RemoveRange(0, iCount - MAX_RECENT_COLOR_LEN);
        }

        private void FireRecentColorsListChanged()
        {
            if (m_recentColorsChanged != null)
            {
                m_recentColorsChanged(this, new EventArgs());
            }
        }

    }
}
