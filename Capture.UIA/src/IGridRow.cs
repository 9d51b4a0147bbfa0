using System.Collections.Generic;

namespace Capture.UIA
{
    /// <summary>
    /// A row of a UIA data grid.
    /// </summary>
    internal interface IGridRow
    {
        /// <summary>
        /// Zero-based row index, assigned by the grid in child order.
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// The cells of the row.
        /// </summary>
        IEnumerable<UIAElement> Cells { get; }

        /// <summary>
        /// Records the properties that depend on the hosting grid, such as whether the row is showing.
        /// </summary>
        void CaptureGridHostedProperties(UIADataGrid dataGrid);
    }
}
