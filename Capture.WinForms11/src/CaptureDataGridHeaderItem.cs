/*
 * Describes one column header of a DataGrid and computes the height of the grid's header area.
 * CollectInformation takes the header text from the column caption, marks the header as showing
 * when its column is in the visible range, and places its screen rectangle from that column's cell
 * bounds. CaptureDataGridCell.GetFirstVisibleRow uses CalculateHeaderAreaHeight to find where data
 * rows begin.
 */
using System;
using System.Runtime;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data;
using Capture;
using Capture.DNET11;

namespace Capture.WinForms11
{
  [ComVisible(false)]
  public class CaptureDataGridHeaderItem : CaptureElement
  {
    /// <summary>
    /// BASEHEADERHEIGHT is the fallback height when cell bounds cannot be read; HEADERBORDERHEIGHT
    /// is added below a visible caption.
    /// </summary>
    public const int BASEHEADERHEIGHT = 23;
    public const int CAPTIONHEIGHT = 23; // # according to .NET help;
    public const int HEADERBORDERHEIGHT = 5;

    public CaptureDataGridHeaderItem (string controlID) : base (controlID, "GridHeaderItem")
    {
      this.hidden = false;
    }

    public override int CollectInformation (System.IntPtr captureConfigHandle)
    {
      return 0;
    }

    public void CollectInformation (System.Windows.Forms.DataGridCell curCell, System.Windows.Forms.DataGrid parentControl)
    {
      // determine global properties
      bool headersVisible = parentControl.ColumnHeadersVisible;
      bool showing =  false;

      // grab the cell header
      string text = this.GetHeaderText (parentControl, curCell.ColumnNumber);
      int columnIndex = curCell.ColumnNumber;
      this.AddProperty ("Text", false, text);


      // determine visible rows
      int lastIndex = parentControl.FirstVisibleColumn + parentControl.VisibleColumnCount - 1;
      if (columnIndex >= parentControl.FirstVisibleColumn && columnIndex <= lastIndex)
      {
        showing = true;
      }
          
      // learn its coordinates
      Rectangle headerRect = Rectangle.Empty;
      try
      {
        // The rectangle stays Empty unless at least one column and one row are visible. It reuses
        // the cell's X and width and takes the cell height as the header height, with top 0, or
        // one cell height plus the border when the caption shows; 20-pixel cells with a caption
        // put the header at y 25, 20 high.
        if (parentControl.VisibleColumnCount > 0 && parentControl.VisibleRowCount > 0)
        {
          Rectangle cellBounds = parentControl.GetCellBounds (curCell);
          int headerHeight = cellBounds.Height;
          int headerTop = 0;
          if (parentControl.CaptionVisible)
          {
            headerTop += cellBounds.Height + HEADERBORDERHEIGHT;
          }
          headerRect = new Rectangle (cellBounds.X, headerTop, cellBounds.Width, headerHeight);
          headerRect = parentControl.RectangleToScreen (headerRect);
        }
      }
      catch (System.IndexOutOfRangeException ) {} 

      // Visibility follows ColumnHeadersVisible, while Is Showing reflects whether the column is
      // scrolled into view.
      this.AddBaseProperties (true, headersVisible, false, false, headerRect, headerRect, false, false);
      this.AddProperty ("Column Index", false, curCell.ColumnNumber);
      this.AddProperty ("Index", false, curCell.ColumnNumber);
      this.AddProperty ("Is Showing", true, showing);
    }

    /// <summary>
    /// Adds the height of cell (0, 0), plus the same height and the border when the caption is
    /// visible, so caption, header and rows are taken to share one height. Example: 20-pixel cells
    /// give 20, or 45 with a caption; if bounds cannot be read, 23 is used.
    /// </summary>
    public static int CalculateHeaderAreaHeight (System.Windows.Forms.DataGrid grid)
    {
      Rectangle boundsRect = new Rectangle (0,0,0, BASEHEADERHEIGHT);
      DataGridCell curCell = new DataGridCell (0, 0);
      try
      {
        boundsRect = grid.GetCellBounds (curCell);
      }
      catch (System.Exception) 
      {
        // during tear-off, this may fail
        // grid is no longer visible and there's no way to determine the value
        // we'll use the base value
      }
      int headerCellHeight = boundsRect.Height;

      int cumulativeHeight = headerCellHeight;
      if (grid.CaptionVisible)
      {
        cumulativeHeight += headerCellHeight + HEADERBORDERHEIGHT;
      }
      return cumulativeHeight;
    }

    protected string GetHeaderText (DataGrid grid, int columnIndex)
    {
      DataTable gridDataTable = CaptureDataGrid.GetGridDataTable(grid);
      string toReturn = "";
      // Returns an empty string when no table resolves or the index is past the table's last
      // column.
      if (gridDataTable != null && columnIndex < gridDataTable.Columns.Count)
      {
        toReturn = gridDataTable.Columns[columnIndex].Caption;
      }
      return toReturn;
    }    
  }
}
