using System;
using System.Collections.Generic;
using libAdaptiveUIWPF.Controls;
using libAdaptiveUIWPF.Interfaces;

namespace libAdaptiveUIWPF.Controllers
{
    /// <summary>
    /// Singleton that collects the grids to lay out and the widgets whose theme changed, and
    /// refreshes them together once a batch of updates is applied.
    /// </summary>
    class LayoutController : ILayoutOwner
    {
        static LayoutController _instance = new LayoutController();
        HashSet<UniformGridPanel> _gridsToLayout = new HashSet<UniformGridPanel>();
        HashSet<IPanelWidgetTheme> _widgetsToTheme = new HashSet<IPanelWidgetTheme>();

        private LayoutController()
        {
        }

        public static LayoutController Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Raised before the collected grids are laid out.
        /// </summary>
        public event EventHandler<EventArgs> PreviewLayout;

        /// <summary>
        /// Raised once the collected grids are laid out and the themes refreshed.
        /// </summary>
        public event EventHandler<EventArgs> OnLayout;

        public void RegisterForLayoutRefresh(UniformGridPanel widget)
        {
            _gridsToLayout.Add(widget);
        }

        public void RegisterForThemeRefresh(IPanelWidgetTheme widget)
        {
            _widgetsToTheme.Add(widget);
        }

        /// <summary>
        /// Both sets are emptied before the refresh, so what registers during it waits for the
        /// next one.
        /// </summary>
        public void RefreshLayout()
        {
            if (PreviewLayout != null)
            {
                PreviewLayout(this, new EventArgs());
            }

            List<UniformGridPanel> grids = new List<UniformGridPanel>(_gridsToLayout);
            List<IPanelWidgetTheme> widgets = new List<IPanelWidgetTheme>(_widgetsToTheme);
            _gridsToLayout.Clear();
            _widgetsToTheme.Clear();

            foreach (UniformGridPanel grid in grids)
            {
                grid.Layout();
            }
            foreach (IPanelWidgetTheme widget in widgets)
            {
                widget.UpdateThemeProperties();
            }

            if (OnLayout != null)
            {
                OnLayout(this, new EventArgs());
            }
        }
    }
}
