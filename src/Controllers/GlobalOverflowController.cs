/*
 * A single shared instance tracks which UniformGridPanel grids have registered themselves as
 * overflowing. It gathers their global overflow items and reports whether any shown ones exist. On
 * request it builds a popup CVPanel: it climbs from an overflowing grid to the highest ancestor
 * panel that is still only partly visible, then fills a clone of that panel with clones of its
 * partly cut sub-panels and with the grids' overflow elements themselves. The controller owns the
 * layout of those clones and empties them before every layout pass, which LayoutController
 * announces through PreviewLayout.
 */
using libAdaptiveUIWPF.Controls;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Widgets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace libAdaptiveUIWPF.Controllers
{
    class GlobalOverflowController : ILayoutOwner
    {
        /// <summary>
        /// Created when the type initialises, so the PreviewLayout subscription in the constructor
        /// happens exactly once.
        /// </summary>
        static GlobalOverflowController _instance = new GlobalOverflowController();

        /// <summary>
        /// Registering the same grid twice keeps one entry; HashSet gives no ordering guarantee, so
        /// which grid PopupPanel finds first is not fixed.
        /// </summary>
        HashSet<UniformGridPanel> _gridsWithOverflow = new HashSet<UniformGridPanel>();
        /// <summary>
        /// Every clone made by PopupPanel and PopulatePanelClone is kept here so ReleasePanel can
        /// empty it later.
        /// </summary>
        Collection<CVPanel> _overflowPanels = new Collection<CVPanel>();

        internal static GlobalOverflowController Instance
        {
            get { return _instance; }
        }

        GlobalOverflowController()
        {
            // Ties clone cleanup to the start of each layout pass, so clones never hold elements
            // across a relayout.
            LayoutController.Instance.PreviewLayout += LayoutController_PreviewLayout;
        }

        public IEnumerable<UniformGridPanel> OverflowGrids
        {
            get { return _gridsWithOverflow; }
        }  
        
        /// <summary>
        /// Grids call this from PopulateGlobalOverflow when they have elements that fall outside
        /// their width.
        /// </summary>
        public void RegisterAsOverflowing(UniformGridPanel overflowing)
        {
            _gridsWithOverflow.Add(overflowing);
        }

        public void UnRegisterAsOverflowing(UniformGridPanel overflowing)
        {
            _gridsWithOverflow.Remove(overflowing);
        }
        
        public event EventHandler<EventArgs> OnOverflowCalculationCompleted;

        /// <summary>
        /// Raises OnOverflowCalculationCompleted only if a handler is attached; the caller decides
        /// when the calculation counts as finished.
        /// </summary>
        public void CalculationCompleted()
        {          
            if (OnOverflowCalculationCompleted!= null)
            {
                OnOverflowCalculationCompleted(this, new EventArgs());
            }
        }
        
        public IEnumerable<ICVElement> OverflowItems
        {
            get
            {
                // A fresh set is built on each read, so an element listed by two grids is returned
                // once.
                HashSet<ICVElement> overflowItems = new HashSet<ICVElement>();
                foreach (UniformGridPanel g in _gridsWithOverflow)
                {
                    foreach (ICVElement e in g.GlobalOverflowItems)
                    {
                        overflowItems.Add(e);
                    }
                }
                return overflowItems;
            }
        }

        #region new code

        /// <summary>
        /// indicates if there is a grid with overflow items
        /// </summary>
        public bool HasOverflowItems
        {
            // A grid counts only if its nearest ICVElement ancestor exists and is shown; it then
            // answers true at the first shown overflow item, skipping containers with no visible
            // content.
            get
            {
                foreach (UniformGridPanel grid in _gridsWithOverflow)
                {
                    ICVElement p = DependencyObjectHelper.FindParentOfType<ICVElement>(grid) as ICVElement;
                    if (p == null || !p.ShowElement)
                    {
                        continue;
                    }
                    if (grid.GlobalOverflowItems.Count > 0)
                    {
                        foreach(ICVElement e in grid.GlobalOverflowItems)
                        {
                            if (e.ShowElement)
                            {
                                // A shown container that has nothing visible inside would produce
                                // an empty popup, so it does not count.
                                if (e is ICVParent && !(e as ICVParent).HasVisibleContent)
                                {                                    
                                    continue;
                                }
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        public CVPanel PopupPanel
        {
            get
            {
                // Uses the first registered grid that has any global overflow items.
                UniformGridPanel grid = null;
                foreach (UniformGridPanel g in _gridsWithOverflow)
                {
                    if (g.GlobalOverflowItems.Count > 0)
                    {
                        grid = g;
                        break;
                    }
                }
                if (grid == null)
                {
                    // With nothing overflowing, an empty panel is returned, and it is not tracked
                    // in _overflowPanels.
                    return new CVPanel();
                }
                //find the highest grid in visual tree with overflow              
                ICVParent sourcePanel = DependencyObjectHelper.FindParentOfType<ICVParent>(grid) as ICVParent;
                // Climbs while the parent's grid has a finite, positive width, meaning the parent
                // is itself partly cut off; a missing grid, an unlimited width or zero width stops
                // the climb.
                while(sourcePanel != null)
                {
                    ICVParent parentPanel = sourcePanel.ParentElement;
                    if (parentPanel == null)
                    {
                        break;
                    }
                    UniformGridPanel parentsGrid = GetGridFromParent(parentPanel);
                    //we only want to move up the chain until we get to a parent with no overlflow
                    if (parentsGrid != null && parentsGrid.AvailableWidth > 0 && parentsGrid.AvailableWidth < double.PositiveInfinity)
                    {
                        sourcePanel = parentPanel;
                    }
                    else
                    {
                        break;
                    }
                }
                
                // The clone is built from the source panel's ElementData, not from its visual
                // children, which PopulatePanelClone adds afterwards.
                CVPanel overflowPanelClone = new CVPanel(sourcePanel.ElementData);
                
                //register the panel so we can lose it later
                _overflowPanels.Add(overflowPanelClone); 

                //switch the owner to this instance for the layout refresh 
                overflowPanelClone.ContentHolder.LayoutOwner = this;
                //populate the panel with cloned individual items of CVPanel type
                PopulatePanelClone(overflowPanelClone, sourcePanel);
                return overflowPanelClone;
            }
        }

        /// <summary>
        /// Recurses through the source grid: each partly cut CVPanel child gets its own tracked
        /// clone, then the grid's global overflow elements are appended. The clone is laid out
        /// explicitly because its refresh requests come back to this controller, which ignores
        /// them.
        /// </summary>
        void PopulatePanelClone(CVPanel overflowPanelClone, ICVParent source)
        {
            UniformGridPanel sourceGrid = GetGridFromParent(source);
            if (sourceGrid == null)
            {
                return;
            }
            foreach (ICVElement e in sourceGrid.Children)
            {
                // Only panels with a finite, positive width are partly visible; panels that fit
                // fully or lie fully outside are not cloned.
                if (e is CVPanel && (e as CVPanel).AvailableWidth > 0 && (e as CVPanel).AvailableWidth < double.PositiveInfinity)
                {
                    CVPanel cv = new CVPanel(e.ElementData);
                    _overflowPanels.Add(cv);
                    // The owner is set before elements are added, so the nested clone's collection
                    // changes reach this controller instead of LayoutController.
                    cv.ContentHolder.LayoutOwner = this;
                    overflowPanelClone.ContentHolder.Elements.Add(cv);
                    PopulatePanelClone(cv, e as ICVParent);
                }
            }
            foreach (ICVElement e1 in sourceGrid.GlobalOverflowItems)
            {
                // These are the original overflow elements, not copies, so they now also sit in
                // the clone's Elements.
                overflowPanelClone.ContentHolder.Elements.Add(e1 as System.Windows.UIElement);
            }
            overflowPanelClone.ContentHolder.Layout();
        }

        /// <summary>
        /// Only CVPanel and CVToolBar expose a grid; for anything else this returns null, which
        /// stops both the climb and the cloning.
        /// </summary>
        UniformGridPanel GetGridFromParent(ICVParent parent)
        {
            if (parent is CVPanel)
            {
                return (parent as CVPanel).ContentHolder;
            }
            else if (parent is CVToolBar)
            {
                return (parent as CVToolBar).ContentHolder;
            }
            return null;
        }

        /// <summary>
        /// Clearing Elements and running Layout leaves each clone's grid with no Children, which
        /// detaches the moved elements; the list is then emptied.
        /// </summary>
        public void ReleasePanel()
        {
            foreach (CVPanel p in _overflowPanels)
            {
                p.ContentHolder.Elements.Clear();
                p.ContentHolder.Layout();
            }
            _overflowPanels.Clear();
        }

        /// <summary>
        /// Runs before every layout pass so that clones are released before the real grids arrange
        /// their elements again.
        /// </summary>
        void LayoutController_PreviewLayout(object sender, EventArgs e)
        {
            ReleasePanel();
        }

        #endregion

        /// <summary>
        /// Clone grids are laid out only by PopulatePanelClone and ReleasePanel, so refresh
        /// requests from them are ignored.
        /// </summary>
        public void RegisterForLayoutRefresh(UniformGridPanel widget)
        {
        }
    }
}
