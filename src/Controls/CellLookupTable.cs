using System;
using System.Collections.Generic;
using System.Linq;

namespace libAdaptiveUIWPF.Controls
{
    internal class CellDescription
    {
        /*  This is a helper class that will get the coordinates of the desired cell  (both for col and row)  
         *      -This makes the cell usage and description easier to understand than List<int[]>.  
         */
        public int Row;
        public int Column;
        public CellDescription(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }
    
    /// <summary>
    /// Holds the cells not yet removed, in fill order.
    /// </summary>
    internal class CellLookupTable : List<CellDescription>
    {
        private int _rows=0;
        private int _columns=0;
        private bool _downFirst=true;

        /// <summary>
        /// Used only for the scratch list in RemoveCells. It calls no Generate and stays empty
        /// until filled.
        /// </summary>
        private CellLookupTable(){}

        public CellLookupTable(bool downFirst, int rows, int columns)
        {
            _downFirst = downFirst;
            _rows = rows;
            _columns = columns;

            Generate();
        }



        /// <summary>
        /// Example with 2 rows and 3 columns: down-first gives (0,0),(1,0),(0,1),(1,1),(0,2),(1,2).
        /// Otherwise it gives (0,0),(0,1),(0,2),(1,0),(1,1),(1,2).
        /// </summary>
        private void Generate()
        {
            /* This goofyness is creating a rows-x-cols list of [rows, col] pairs that constitute a "cell address". 
             *          -This is important because the order the children are fed into the packing list is dependent on the format/flow  (top-down/left-to-right).   
             */
            if (_downFirst)
            {
                for (int col = 0; col < _columns; col++)
                    for (int row = 0; row < _rows; row++)

                        this.Add(new CellDescription(row, col));
            }
            else
            {
                for (int row = 0; row < _rows; row++)
                    for (int col = 0; col < _columns; col++)
                        this.Add(new CellDescription(row, col));
            }
        }

        public bool RemoveCells(CellDescription cell, int amount)
        {
            // Contains compares references because CellDescription does not override Equals, so
            // cell must be an instance taken from this table.
            if (!this.Contains(cell))
                return false;
            
            CellLookupTable cellsToConsider = new CellLookupTable();

            int row = cell.Row;
            int col = cell.Column;

            //create a local list of the usable cells
            for (int i = 0; i < amount; i++)
            {
                // Down-first spans along the row, otherwise down the column. For example, cell
                // (1,0) with amount 3 down-first removes (1,0),(1,1),(1,2). Cells off the grid or
                // already removed are skipped.
                if(_downFirst)
                    cellsToConsider.Add(new CellDescription(row, col+i));
                else
                    cellsToConsider.Add(new CellDescription(row+i, col));
            }

            foreach (CellDescription c in cellsToConsider)
                this.RemoveCell(c);

            return true;
        }

        private void RemoveCell(CellDescription toRemove)
        {
            CellDescription foundCell = null;

            foreach (CellDescription c in this)
            {
                if (c.Row == toRemove.Row && c.Column == toRemove.Column)
                {
                    foundCell = c;
                    break;
                }
            }

            if(foundCell !=null)
                this.Remove(foundCell);
        }

        /// <summary>
        /// Compares by coordinates. A column counts as empty when none of its cells has been
        /// removed.
        /// </summary>
        internal bool IsColumnEmpty(int col)
        {
            for (int row = 0; row < _rows; row++)
            {
                CellDescription colCell = new CellDescription(row, col);

                if (!ContainsCell(colCell))
                    return false;                
            }
            return true;
        }

        internal bool IsRowEmpty(int row)
        {
            for (int col = 0; col < _columns; col++)
            {
                CellDescription rowCell = new CellDescription(row, col);

                if (!ContainsCell(rowCell))
                    return false;
            }
            return true;
        }

        private bool ContainsCell(CellDescription cell)
        {
            foreach (CellDescription c in this)
            {
                if (c.Row == cell.Row && c.Column == cell.Column)
                    return true;
            }
            return false;
        }
    }
}
