/*
 * A WPF Grid that lays out its shown Elements in generated rows and columns, where each element
 * takes as many cells as its "size" value. Elements that find no cell go to OverflowItems.
 * AvailableWidth passes a width limit on to child CVPanels. PopulateGlobalOverflow moves children
 * past that limit into GlobalOverflowItems and registers the grid with GlobalOverflowController.
 * Changes to Elements only ask the LayoutOwner for a refresh; the grid is rebuilt when Layout
 * runs.
 */
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Widgets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace libAdaptiveUIWPF.Controls
{
    /// <summary>
    /// Interaction logic for UniformGridPanel.xaml
    /// </summary>
    public partial class UniformGridPanel : Grid, INotifyPropertyChanged
    {
        /// <summary>
        /// Orientation values; the setter clamps anything above 1 to HORIZONTAL, and any value
        /// other than 0 is handled as horizontal.
        /// </summary>
        public static int VERTICAL = 0;
        public static int HORIZONTAL = 1;
        /// <summary>
        /// Caps the number of rows before any orientation swap; the default of 1 puts all items on
        /// one row.
        /// </summary>
        private int _bound = 1;
        /// <summary>
        /// Caps the number of columns; int.MaxValue means no cap.
        /// </summary>
        private int _hbound = int.MaxValue;
        private int _orientation;
        private ILayoutOwner _layoutOwner;
        /// <summary>
        /// Infinity means there is no width limit, so PopulateGlobalOverflow does nothing.
        /// </summary>
        private double _availableWidth = double.PositiveInfinity;
               
        public event EventHandler<EventArgs> OnLayoutCompleted;

        public UniformGridPanel()
        {
            OverflowItems = new Collection<ICVElement>();
            Elements = new ObservableCollection<UIElement>();
            GlobalOverflowItems = new Collection<ICVElement>();
            Elements.CollectionChanged += Elements_CollectionChanged;
        }

        public override string ToString()
        {
            ICVParent parent = DependencyObjectHelper.FindParentOfType<ICVParent>(this) as ICVParent;
            if (parent != null)
            {
                return "UniformGridPanel: child of " + parent.ElementName;
            }
            return base.ToString();
        }

        /// <summary>
        /// Falls back to the shared LayoutController when none is set; GlobalOverflowController
        /// sets itself here on its clone grids.
        /// </summary>
        internal ILayoutOwner LayoutOwner
        {
            get
            {
                if (_layoutOwner != null)
                {
                    return _layoutOwner;
                }
                else
                {
                    return LayoutController.Instance;
                }
            }
            set { _layoutOwner = value; }
        }

        public int Bound
        {
            get { return _bound; }
            set
            {
                if (_bound != value)
                {
                    _bound = value;
                    NotifyPropertyChanged("Bound");
                }
            }
        }

        /// <summary>
        /// A value of -1 is stored as int.MaxValue, which removes the column cap; this setter and
        /// Orientation both report the change under the name "Bound".
        /// </summary>
        public int HBound
        {
            get { return _hbound; }
            set
            {
                if (_hbound != value)
                {
                    _hbound = value == -1 ? int.MaxValue : value;
                    NotifyPropertyChanged("Bound");
                }
            }
        }

        public ObservableCollection<UIElement> Elements
        {
            get;
            private set;
        }

        public int Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                // Clamps only from above, so negative values are kept.
                _orientation = Math.Min(HORIZONTAL, value);
                NotifyPropertyChanged("Bound");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shown elements that found no free cell in the last layout pass; they are never added to
        /// Children.
        /// </summary>
        public Collection<ICVElement> OverflowItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Children that PopulateGlobalOverflow took out because they lie past AvailableWidth.
        /// </summary>
        public Collection<ICVElement> GlobalOverflowItems
        {
            get;
            private set;
        }

        /// <summary>
        /// True only when no shown element has a size above 1; an empty grid is splitable.
        /// </summary>
        public bool Splitable
        {
            get
            {
                foreach (ICVElement e in Elements)
                {
                    if (e.ShowElement && GetElementSize(e) > 1)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
       
        /// <summary>
        /// Setting the width pushes the limit on to child panels right away.
        /// </summary>
        public double AvailableWidth
        {
            get { return _availableWidth; }
            set
            {
                _availableWidth = value;
                DealAvailableWidth();
            }

        }

        /// <summary>
        /// Any change to Elements only asks the owner for a refresh; cells are not rebuilt until
        /// Layout runs.
        /// </summary>
        void Elements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {            
            LayoutOwner.RegisterForLayoutRefresh(this);
        }        

        /// <summary>
        /// Adds up the cell sizes of shown, non-null elements: sizes 2, 1 and 1 give 4.
        /// </summary>
        int CountItems()
        {           
            int itemCount = 0;            
            foreach (ICVElement item in Elements)
            {
                if (item != null && item.ShowElement)
                {                   
                    itemCount += GetElementSize(item);
                }
            }           
            return itemCount;
        }

        /// <summary>
        /// Reads the "size" value; a missing or empty value, or one that fails to parse or throws,
        /// gives 1, and a parsed number is returned as it is, zero included.
        /// </summary>
        private int GetElementSize(ICVElement e)
        {
            try
            {
                if (e.ElementData != null && e.ElementData.GetElementValue("size").Length > 0)
                {
                    return int.Parse(e.ElementData.GetElementValue("size"));
                }
            }
            catch (Exception)
            {
            }
            return 1;
        }
        public void Layout()
        {
            ArrangeContent();           
        }        

        void ArrangeContent()
        {           
            GenerateGrid();
            LayoutGridContent();          
        }

        /// <summary>
        /// Example: 5 item units with Bound 2 give 2 rows and ceil(5/2) = 3 columns; HBound 2 would
        /// cut this to 2 columns, leaving 4 cells, so one unit overflows. Horizontal orientation
        /// then swaps this to 3 rows and 2 columns.
        /// </summary>
        void GenerateGrid()
        {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();           
            int items = CountItems();
            // With no shown items the grid has no row or column definitions, so LayoutGridContent
            // stops early.
            if (items == 0)
            {
                return;
            }
            int columns = 0;
            int rows = Math.Min(Bound, items);            
            // Bound 0 gives 0 rows and so 0 columns.
            if (rows != 0)
            {
                columns = (int)Math.Ceiling((double)items / rows);                
                columns = Math.Min(HBound, columns);
            }
            if (Orientation != VERTICAL)
            {
                int temp = rows;
                rows = columns;
                columns = temp;
            }            
            
            for (int i = 0; i < rows; i++)
            {
                RowDefinitions.Add(new RowDefinition());
            }

            for (int i = 0; i < columns; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        /// <summary>
        /// Rebuilds Children from scratch. Each shown FrameworkElement tries only the first entry
        /// of the lookup table and claims `size` cells from it; if RemoveCells fails, the element
        /// goes to OverflowItems.
        /// </summary>
        void LayoutGridContent()
        {
            //empty list of overflow items            
            OverflowItems.Clear();
            GlobalOverflowItems.Clear();
            Children.Clear();

            CellLookupTable lookupTable = new CellLookupTable(Orientation == VERTICAL, RowDefinitions.Count, ColumnDefinitions.Count);           
            // An empty table means there are no rows or columns; this returns without raising
            // OnLayoutCompleted.
            if (lookupTable.Count == 0) //there are no children
            {
                return;
            }
            foreach (ICVElement item in Elements)
            {
                if (item != null && item.ShowElement)
                {
                    FrameworkElement f = item as FrameworkElement;                   
                    if (f != null)
                    {
                        int row = -1;
                        int col = -1;
                        int size = GetElementSize(item);
                        //look for an empty location for this size item
                        if (lookupTable.Count != 0)
                        {
                            CellDescription c = lookupTable[0];
                            //if a spot was found use it                                              
                            if (lookupTable.RemoveCells(c, size))
                            {
                                row = c.Row;
                                col = c.Column;
                            }
                        }
                        if (row == -1 && col == -1)
                        {
                            //there are no empty cells for this size item
                            OverflowItems.Add(item);                            
                            // An overflowing element gets row 0 and a column index equal to the
                            // column count, one past the last defined column.
                            f.SetValue(RowProperty, 0);
                            f.SetValue(ColumnProperty, ColumnDefinitions.Count);
                        }
                        else
                        {
                            #region organisme grid handling
                            
                            // A CVPanel still hosted by another CVPanel has its animation stopped
                            // and is detached, so it can be added to this grid.
                            if (f.Parent is CVPanel && f is CVPanel)
                            {
                                (f as CVPanel).StopAnimation();
                                if (f.Parent is CVPanel)
                                {                                     
                                    (f.Parent as CVPanel).Children.Remove(f);                                    
                                }
                            }                            
                            
                            #endregion
                            // Children.Clear above has already detached this grid's earlier
                            // children; an element still held by any other parent is neither
                            // placed nor listed as overflow.
                            if (f.Parent == null)
                            {
                                this.Children.Add(f);

                                f.SetValue(RowProperty, row);
                                f.SetValue(ColumnProperty, col);

                                //only one of ColumnSpan or RowSpan is ever set
                                if (Orientation == VERTICAL)
                                {
                                    // Vertical orientation spreads an element across columns, and
                                    // horizontal across rows, matching how cells were claimed.
                                    f.SetValue(ColumnSpanProperty, size);
                                }
                                else
                                {
                                    f.SetValue(RowSpanProperty, size);
                                }
                            }
                        }
                    }
                }
            }          
            // Raised after each full pass that had cells, including passes where some elements
            // overflowed.
            if (OnLayoutCompleted != null)
            {
                OnLayoutCompleted(this, new EventArgs());
            }
        }

        #region Global Overflow Handling

        /// <summary>
        /// Skipped until the grid has been measured, and while global overflow exists. Each shown
        /// CVPanel child is checked by its left and right x positions inside this grid: entirely
        /// before the limit gives infinity, entirely past it gives 0, and otherwise the width left
        /// to it. Example: limit 300 and a child spanning 250 to 400 gives 50.
        /// </summary>
        void DealAvailableWidth()
        {
            if (!IsMeasureValid)
            {
                return;
            }            
            if (GlobalOverflowItems.Count > 0)
            {
                return;
            }
            if (!IsArrangeValid)
            {
                // TransformToAncestor needs a valid arrangement, so the grid is arranged at its
                // desired size first.
                Arrange(new Rect(DesiredSize));
            }
            foreach (UIElement item in Children)
            {
                CVPanel cv = item as CVPanel;
                if (cv != null && cv.ShowElement)
                {
                    GeneralTransform transform = item.TransformToAncestor(this);
                    Point p1 = transform.Transform(new Point(0, 0));
                    Point p2 = transform.Transform(new Point(item.DesiredSize.Width, item.DesiredSize.Height));
                    // A right edge exactly at the limit falls to the last branch and receives its
                    // full width.
                    if (p2.X < _availableWidth)
                    {
                        cv.AvailableWidth = double.PositiveInfinity;
                    }
                    else if (p1.X > _availableWidth)
                    {
                        cv.AvailableWidth = 0;
                    }
                    else
                    {
                        cv.AvailableWidth = _availableWidth - p1.X;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only once per population: it unregisters first and stops if there is no width
        /// limit. A child entirely past the limit moves out whole. A child that straddles the limit
        /// moves out whole unless it is a splitable CVPanel with a finite width; such a panel is
        /// split through its own grid and moved out only if none of its children remain.
        /// </summary>
        internal void PopulateGlobalOverflow()
        {
            //check if already populated
            if (GlobalOverflowItems.Count > 0)
            {
                return;
            }
            //unregister first
            GlobalOverflowController.Instance.UnRegisterAsOverflowing(this);
            if (AvailableWidth == double.PositiveInfinity)
            {
                return;
            }
            foreach (UIElement item in Children)
            {
                ICVElement element = item as ICVElement;
                if (element != null && element.ShowElement)
                {
                    GeneralTransform transform = item.TransformToAncestor(this);
                    Point p1 = transform.Transform(new Point(0, 0));
                    Point p2 = transform.Transform(new Point(item.DesiredSize.Width, item.DesiredSize.Height));
                    // Negated so that a right edge exactly at the limit also counts as crossing
                    // it.
                    if (!(_availableWidth > p2.X))
                    {
                        if (_availableWidth <= p1.X)
                        {
                            GlobalOverflowItems.Add(element);
                        }
                        else
                        {
                            if (element is CVPanel && (element as CVPanel).ContentHolder.Splitable)
                            {
                                CVPanel cv = element as CVPanel;
                                if (cv.AvailableWidth != double.PositiveInfinity)
                                {
                                    cv.ContentHolder.PopulateGlobalOverflow();
                                    if (cv.ContentHolder.Children.Count <= 0)
                                    {
                                        cv.ContentHolder.Layout();
                                        GlobalOverflowItems.Add(element);
                                    }
                                }
                            }
                            else
                            {
                                GlobalOverflowItems.Add(element);
                            }
                        }
                    }
                }
            }
            //remove global overflow items
            foreach (ICVElement item in GlobalOverflowItems)
            {
                // Removal happens after the loop because Children is enumerated above.
                Children.Remove(item as UIElement);
            }
            //register
            if (GlobalOverflowItems.Count + OverflowItems.Count + Children.Count != Elements.Count((UIElement e) => e != null && (e as ICVElement).ShowElement))
            {
                GlobalOverflowController.Instance.RegisterAsOverflowing(this);
            }
            else if (GlobalOverflowItems.Count > 0)
            {
                GlobalOverflowController.Instance.RegisterAsOverflowing(this);
            }

            //add the global items to our hard overflow so we can use the CVPanel and get the width
            if (OverflowItems.Count > 0)
            {
                // When hard overflow exists, global items are put at the front of OverflowItems in
                // their order and cleared, so the grid stays registered but lists no global items,
                // and the next call does not stop early.
                int currentIndex = 0;
                foreach (ICVElement item in GlobalOverflowItems)
                {
                    OverflowItems.Insert(currentIndex, item);
                    currentIndex++;
                }
                GlobalOverflowItems.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
