using System.Windows.Controls.Primitives;

namespace libAdaptiveUIWPF.Controls
{
    /// <summary>
    /// One choice of an OptionsListPanel, known by its ItemKey.
    /// </summary>
    public class ContentItemButton : ToggleButton
    {
        public string ItemKey { get; set; }
    }
}
