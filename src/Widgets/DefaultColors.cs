/*
 * Singleton that exposes a fixed, read-only palette of 40 WPF colors by index. The static
 * constructor creates the single instance on first use of the type, and the private constructor
 * fills the list once; nothing changes it afterwards. Unlike the recent-color indexer in
 * CCustomizeColors, an out-of-range index here throws instead of returning a fallback color.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace libAdaptiveUIWPF.Widgets
{
    public sealed class DefaultColors
    {
        private static readonly DefaultColors instance;

        static DefaultColors()
        {
            instance = new DefaultColors();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the list already exists when the
        /// additions below run.
        /// </summary>
        List<Color> _colors = new List<Color>();

        private DefaultColors()
        {
            // Predefined colors
            _colors.Add(Color.FromRgb(0, 0, 0));
            // Order here is the index order callers read back, from black at index 0 to white at
            // index 39.
            _colors.Add(Color.FromRgb(165, 42, 0));
            _colors.Add(Color.FromRgb(0, 64, 64));
            _colors.Add(Color.FromRgb(0, 85, 0));
            _colors.Add(Color.FromRgb(0, 0, 94));
            _colors.Add(Color.FromRgb(0, 0, 139));
            _colors.Add(Color.FromRgb(75, 0, 130));
            _colors.Add(Color.FromRgb(40, 40, 40));
            _colors.Add(Color.FromRgb(139, 0, 0));
            _colors.Add(Color.FromRgb(255, 104, 32));
            _colors.Add(Color.FromRgb(139, 139, 0));
            _colors.Add(Color.FromRgb(0, 147, 0));
            _colors.Add(Color.FromRgb(56, 142, 142));
            _colors.Add(Color.FromRgb(0, 0, 255));
            _colors.Add(Color.FromRgb(123, 123, 192));
            _colors.Add(Color.FromRgb(102, 102, 102));
            _colors.Add(Color.FromRgb(255, 0, 0));
            _colors.Add(Color.FromRgb(255, 173, 91));
            _colors.Add(Color.FromRgb(50, 205, 50));
            _colors.Add(Color.FromRgb(60, 179, 113));
            _colors.Add(Color.FromRgb(127, 255, 212));
            _colors.Add(Color.FromRgb(125, 158, 192));
            _colors.Add(Color.FromRgb(128, 0, 128));
            _colors.Add(Color.FromRgb(128, 128, 128));
            _colors.Add(Color.FromRgb(255, 192, 203));
            _colors.Add(Color.FromRgb(255, 215, 0));
            _colors.Add(Color.FromRgb(255, 255, 0));
            _colors.Add(Color.FromRgb(0, 255, 0));
            _colors.Add(Color.FromRgb(64, 224, 208));
            _colors.Add(Color.FromRgb(192, 255, 255));
            _colors.Add(Color.FromRgb(72, 0, 72));
            _colors.Add(Color.FromRgb(192, 192, 192));
            _colors.Add(Color.FromRgb(255, 228, 225));
            _colors.Add(Color.FromRgb(210, 180, 140));
            _colors.Add(Color.FromRgb(255, 255, 224));
            _colors.Add(Color.FromRgb(152, 251, 152));
            _colors.Add(Color.FromRgb(175, 238, 238));
            _colors.Add(Color.FromRgb(104, 131, 139));
            _colors.Add(Color.FromRgb(230, 230, 250));
            _colors.Add(Color.FromRgb(255, 255, 255));

        }

        public static DefaultColors Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Always 40, since the list is filled only in the constructor.
        /// </summary>
        public int Count
        {
            get { return _colors.Count; }
        }

        public Color this[int i]
        {
            get
            {
                // A negative index, or an index of 40 or more, throws ArgumentOutOfRangeException
                // with no parameter name.
                if (i >= Count || i < 0)
                    throw new ArgumentOutOfRangeException();
                return _colors[i];
            }
        }

    }
}
