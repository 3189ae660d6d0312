/*
 * Checks how CellLookupTable orders its cells, removes spans of cells, and decides whether a row
 * or column is empty. Each check uses a small table with 2 rows, and compares its cells as
 * space-separated "Row,Column" text.
 */
using System.Linq;
using libAdaptiveUIWPF.Controls;
using Xunit;

namespace libAdaptiveUIWPF.Tests
{
    public class CellLookupTableTests
    {
        static string Cells(CellLookupTable table)
        {
            // Lists the cells in enumeration order, so each assertion checks both which cells
            // remain and their order.
            return string.Join(" ", table.Select(c => c.Row + "," + c.Column));
        }

        [Fact]
        public void FillsDownColumnsFirstOrAlongRowsFirst()
        {
            // With true the 2x3 table walks down each column before moving right; with false it
            // walks along each row.
            Assert.Equal("0,0 1,0 0,1 1,1 0,2 1,2", Cells(new CellLookupTable(true, 2, 3)));
            Assert.Equal("0,0 0,1 0,2 1,0 1,1 1,2", Cells(new CellLookupTable(false, 2, 3)));
        }

        [Fact]
        public void RemoveCellsTakesASpanAlongTheRowDownFirstAndDownTheColumnOtherwise()
        {
            var downFirst = new CellLookupTable(true, 2, 3);
            // downFirst[1] is cell 1,0, so the span of three is 1,0 1,1 1,2, which leaves only row
            // 0.
            Assert.True(downFirst.RemoveCells(downFirst[1], 3));
            Assert.Equal("0,0 0,1 0,2", Cells(downFirst));

            var acrossFirst = new CellLookupTable(false, 2, 3);
            // acrossFirst[2] is 0,2, and the span runs down column 2; with two rows only 0,2 and
            // 1,2 go, and the call still returns true.
            Assert.True(acrossFirst.RemoveCells(acrossFirst[2], 3));
            Assert.Equal("0,0 0,1 1,0 1,1", Cells(acrossFirst));
        }

        [Fact]
        public void RemoveCellsRefusesACellNotInTheTable()
        {
            var table = new CellLookupTable(true, 2, 2);
            var removed = table[0];
            table.RemoveCells(removed, 1);

            // A new CellDescription for 1,0 is refused even though 1,0 is still listed, and the
            // cell already removed is refused too.
            Assert.False(table.RemoveCells(new CellDescription(1, 0), 1));
            Assert.False(table.RemoveCells(removed, 1));
            Assert.Equal("1,0 0,1 1,1", Cells(table));
        }

        [Fact]
        public void RowOrColumnIsEmptyWhileNoneOfItsCellsIsTaken()
        {
            var table = new CellLookupTable(true, 2, 3);
            // Removes 0,0 and 0,1 along row 0, so row 1 and column 2 keep all their cells and
            // count as empty.
            table.RemoveCells(table[0], 2);

            Assert.False(table.IsRowEmpty(0));
            Assert.True(table.IsRowEmpty(1));
            Assert.False(table.IsColumnEmpty(0));
            Assert.False(table.IsColumnEmpty(1));
            Assert.True(table.IsColumnEmpty(2));
        }
    }
}
