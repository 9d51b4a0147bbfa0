namespace Capture.UIA
{
    /// <summary>
    /// Marks an element that a data grid's member commands (RowIndex, ColumnIndex, Header...) can
    /// request, and that records the control id of its top-most grid.
    /// </summary>
    internal interface IRequestableGridItem
    {
    }
}
