/*
 * Fills in the properties of a WinForms DataGrid row header cell. The interface override of
 * CollectInformation adds nothing and reports no error. The properties come only from the overload
 * that is given the cell and its grid.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Captures the row header item of a DataGrid row.
    /// </summary>
    [ComVisible(false)]
    public class CaptureDataGridLeftHeaderItem : CaptureElement
    {
        public CaptureDataGridLeftHeaderItem(string controlID)
            : base(controlID, "GridLeftHeaderItem")
        {
            this.hidden = false;
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            return (int)CaptureResult.CAPTURE_NO_ERROR;
        }

        public void CollectInformation(DataGridCell curCell, DataGrid parentControl)
        {
            // text
            string text = string.Empty;
            // The text property is always an empty string.
            base.AddProperty(Constants.PROPERTY_TEXT, false, text);

            bool visible = parentControl.RowHeadersVisible;
            bool showing = false;
            Rectangle nonClientRect = Rectangle.Empty;
            try
            {
                // Without at least one visible column and row, the rectangle stays Empty and
                // IsShowing stays false.
                if ((parentControl.VisibleColumnCount > 0) && (parentControl.VisibleRowCount > 0))
                {
                    Rectangle cellRectangle = parentControl.GetCellBounds(curCell);
                    int width = parentControl.RowHeaderWidth;

                    // The header spans from the grid's left edge over RowHeaderWidth and takes the
                    // row's Y and height from the cell. For example, a cell at Y 40 and height 20
                    // with a header width of 41 gives the client rectangle (0, 40, 41, 20) before
                    // conversion to screen coordinates.
                    nonClientRect = new Rectangle(0, cellRectangle.Y, width, cellRectangle.Height);
                    nonClientRect = parentControl.RectangleToScreen(nonClientRect);
                    showing = true;
                }
            }
            catch (System.IndexOutOfRangeException)
            {
            }
            // Visible follows RowHeadersVisible whether or not the header is showing, and Enabled
            // is always true.
            base.AddBaseProperties(true, visible, false, false, nonClientRect, nonClientRect);

            base.AddProperty(Constants.PROPERTY_ROWINDEX, false, curCell.RowNumber);

            // The row number serves as both the row index and the item index.
            base.AddProperty(Constants.PROPERTY_INDEX, false, curCell.RowNumber);

            base.AddProperty(Constants.PROPERTY_ISSHOWING, true, showing);
        }

    }
}
