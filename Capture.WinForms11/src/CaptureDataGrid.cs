/*
 * Captures a Windows Forms DataGrid as a grid element with column header, row header and cell
 * children, and runs find and deselect commands against it. CollectInformation reports the current
 * cell and the row and column counts, then adds column headers, the visible cells with their row
 * headers, and the current cell. GetGridDataTable resolves the grid's data source to a DataTable
 * and is shared by the grid, its cells and its headers. usedMap keys each cell child by its
 * generated ID, so a cell is added once whether it came from the visible area, the current cell or
 * a command. CaptureDataGridCell adds a checkbox or editbox child to each cell depending on the
 * column's data type.
 */
using System;
using System.Runtime;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Capture;
using Capture.DNET11;
using System.Data;

namespace Capture.WinForms11
{
  /// <summary>
  /// The wrapped control is used as a System.Windows.Forms.DataGrid by every method here.
  /// </summary>
  [ComVisible (false)]
  public class CaptureDataGrid : CaptureControl
  {
    /// <summary>
    /// Maps IDs from GenerateControlID to the CaptureDataGridCell already in childControls, so
    /// later passes reuse or skip a cell instead of adding it twice.
    /// </summary>
    private Hashtable usedMap = new Hashtable();

    public CaptureDataGrid (System.Windows.Forms.Control grid) : base (grid, "Grid") 
    {
    }

    public override int CollectInformation (System.IntPtr captureConfigHandle)
    {
      // grab basic indicies
      int toRet = base.CollectInformation (captureConfigHandle);
      // Unlike the combo box, grid properties are added whatever the base result code is. An
      // InvalidOperationException or ArgumentOutOfRangeException thrown below stops the remaining
      // collection but keeps what was already added.
      try
      {
        System.Windows.Forms.DataGrid grid = (System.Windows.Forms.DataGrid) control;
        int curRow = -1;
        int curCol = -1;
        int columns = -1;
        int rows = -1;
        string curText = "";
        // If reading the current cell or its value throws, row and column fall back to -1. The
        // counts stay -1 when the failure came before the table was read, and also whenever the
        // data source resolves to no table.
        try
        {
          curRow = grid.CurrentCell.RowNumber;
          curCol = grid.CurrentCell.ColumnNumber;
          if (grid[curRow, curCol ] != null)
          {
            curText = grid[curRow, curCol ].ToString();
          }

          DataTable gridDataTable = GetGridDataTable(grid);
          if (gridDataTable != null)
          {
            columns = gridDataTable.Columns.Count;
            rows = gridDataTable.Rows.Count;
          }
        }
        catch (System.InvalidOperationException)
        {
          curRow = -1;
          curCol = -1;
        }
        catch (System.ArgumentOutOfRangeException)
        {
          curRow = -1;
          curCol = -1;
        }
        catch (System.IndexOutOfRangeException)
        {
          curRow = -1;
          curCol = -1;
        }

        this.AddProperty ("Is Nested Grid", true, false);
        this.AddProperty ("Current Row", false, curRow);
        this.AddProperty ("Current Column", false, curCol);
        this.AddProperty ("Text", false, curText);
        this.AddProperty ("Number of Columns", false, columns);
        this.AddProperty ("Number of Rows", false, rows);
          
        // add header one at a time (header always drawn frm top)
        ArrayList leftHeaders = new ArrayList ();
        // Order matters: CaptureVisibleRows fills leftHeaders and usedMap, so CaptureSelectedCells
        // finds the current cell already present when it is on screen and only adds it when it is
        // scrolled out of view.
        this.CaptureHeaderInformation (base.ControlID, grid);
        this.CaptureVisibleRows (grid, leftHeaders);
        this.CaptureSelectedCells (grid);
        // Each row header is inserted at index 0, so they end up at the front of childControls in
        // reverse order: headers for rows 5, 6, 7 come out as 7, 6, 5.
        foreach (CaptureDataGridLeftHeaderItem curItem in leftHeaders)
        {
          this.childControls.Insert (0, curItem);
        }

      }
      catch(System.InvalidOperationException ) {}
      catch(System.ArgumentOutOfRangeException ) {}
      return toRet;
    }

    /// <summary>
    /// Returns the DataTable behind the grid: the source itself, the table named by DataMember in a
    /// DataSet or in a DataViewManager's DataSet, or the underlying table of a DataView. Any other
    /// source, or a DataMember naming no table, gives null, and callers then skip counts and column
    /// lookups.
    /// </summary>
    public static System.Data.DataTable GetGridDataTable (System.Windows.Forms.DataGrid grid)
    {
      System.Object dataSource = grid.DataSource;
      System.Data.DataTable gridDataTable = null;
      if (dataSource is System.Data.DataTable)
      {
        gridDataTable = (System.Data.DataTable) dataSource;
      }
      else if  (dataSource is System.Data.DataSet)
      {
        System.Data.DataSet myDataSet = (System.Data.DataSet) dataSource;
        if (grid.DataMember != null)
        {
          string memberName = grid.DataMember.ToString ();
          if (myDataSet.Tables.Contains (memberName))
          {
            gridDataTable = myDataSet.Tables[memberName];
          }
        }
      }
      else if (dataSource is System.Data.DataView)
      {
        System.Data.DataView dataView = (System.Data.DataView) dataSource;
        // For a DataView this is the whole table, so its row count includes rows the view filters
        // out.
        gridDataTable = dataView.Table;
      }
      else if (dataSource is System.Data.DataViewManager)
      {
        System.Data.DataViewManager dataViewManager = (System.Data.DataViewManager) dataSource;
        System.Data.DataSet myDataSet = dataViewManager.DataSet;
        if (grid.DataMember != null)
        {
          string memberName = grid.DataMember.ToString ();
          if (myDataSet.Tables.Contains (memberName))
          {
            gridDataTable = myDataSet.Tables[memberName];
          }
        }
      }
      return gridDataTable;
    }

    /// <summary>
    /// Commands are applied in list order. RowIndex, ColumnIndex and Text only store restrictions
    /// for the next Find, which consumes and then resets them, and DeselectAll ends processing.
    /// Each Find that lands on a cell marks that cell child as Requested and appends its value to
    /// the cell's Find Result list.
    /// </summary>
    public override int PerformControlCommands (IntPtr captureConfigHandle)
    {
      // get basic configuration commands
      int toRet = base.PerformControlCommands (captureConfigHandle);

      if (toRet == 0)
      {
        // add component supported commands
        this.AddSupportedControlCommand ("RowIndex");
        this.AddSupportedControlCommand ("ColumnIndex");
        this.AddSupportedControlCommand ("Text");
        this.AddSupportedControlCommand ("DeselectAll");
        this.AddSupportedControlCommand ("Find");

        // grab the grid and the commands
        System.Windows.Forms.DataGrid grid = this.control as System.Windows.Forms.DataGrid;
        ArrayList commands = Capture.DNET11.CaptureConfiguration.GetControlCommandInfo (this.controlID, captureConfigHandle);

        // 'current' variables
        Object resolvedCol = -1;
        Object resolvedRow = -1;
        string restrictedText = null;

        // execute the requested commands
        foreach (ControlCommandInfo curCommand in commands)
        {
          // per command / result variables
          string findResult = null;
          // Stays at (-1, -1) for every command except a successful Find, so only Find can add or
          // mark a cell below.
          System.Windows.Forms.DataGridCell resultCell = new System.Windows.Forms.DataGridCell(-1, -1);
 
          // switch to current handler based on name
          string name = curCommand.Name;
          if (name == "RowIndex")
          {
            resolvedRow = curCommand.Value;
          }
          else if (name == "ColumnIndex")
          {
            resolvedCol = curCommand.Value;
          }
          else if (name == "Text")
          {
            // Setting Text switches the next Find from a direct coordinate lookup to a text
            // search.
            restrictedText = (string) curCommand.Value;
          }
          else if (name == "DeselectAll")
          {
            int rows = -1;
            // Rows are counted from the data table; with no resolvable table the loop does not run
            // and no row is unselected.
            DataTable gridDataTable = GetGridDataTable(grid);
            if (gridDataTable != null)
            {
              rows = gridDataTable.Rows.Count;
            }
             
            try
            {
              for (int curRowIndex = 0; curRowIndex < rows; curRowIndex++)
              {
                grid.UnSelect (curRowIndex);
              }
            }
            catch (System.IndexOutOfRangeException) {}
            // The command is rewritten as a NoOp and the restart code is returned; the break skips
            // any commands after DeselectAll in this call.
            CaptureConfiguration.UpdateControlCommand (captureConfigHandle, curCommand, "NoOp", "DeselectAll", "STRING");
            toRet = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
            break;
          }
          else if (name == "Find")
          {
            try
            {

              // learn the current cell
              int currentRow = 0;
              // Text searches start at the current row, or at row 0 when there is no current row.
              if (grid.CurrentCell.RowNumber != -1)
              {
                currentRow = grid.CurrentCell.RowNumber;
              }

              // learn the restricted values
              int restrictedRow = this.PerformRowResolve (grid, resolvedRow);
              int restrictedCol = this.PerformColResolve (grid, resolvedCol);  
              findResult = curCommand.Value.ToString ();
              
              // if we want to restrict to cell bounds of current cell, do it
              int selectedRow = -1;
              int selectedCol = -1;
              
              // if the user hasn't provided a restricted string
              // then we want to restrict to the restricted coordinates
              if (restrictedText == null)
              {
                // Without Text, Find selects the restricted cell directly, and if row or column is
                // still -1 nothing is marked. Example: ColumnIndex "Name", then RowIndex 4, then
                // Find marks row 4 in the column captioned Name.
                selectedRow = restrictedRow;
                selectedCol = restrictedCol;
              }
              else
              {
                // find cell based on bounds and restrictions
                this.FindCell (grid, currentRow, restrictedText, restrictedCol, restrictedRow, ref selectedRow, ref selectedCol);
              }

              resultCell.RowNumber = selectedRow;
              resultCell.ColumnNumber = selectedCol;
            }
            catch (ArgumentOutOfRangeException) {}
            catch (ArgumentException) {}

            // clear internal variables
            resolvedCol = -1;
            resolvedRow = -1;
            restrictedText = null;
          }

          if ((resultCell.ColumnNumber != -1) && (resultCell.RowNumber != -1))
          {
            try
            {
              int drow = resultCell.RowNumber;
              int dcol = resultCell.ColumnNumber;

              CaptureDataGridCell cdgCell = null;
              string cellID = this.GenerateControlID (drow, dcol);
              // A cell not yet captured is collected now and added as a child, so a found cell
              // outside the visible area still appears.
              if (!this.usedMap.ContainsKey (cellID))
              {
                // add a new element in the child map
                cdgCell = new CaptureDataGridCell (cellID);
                cdgCell.CollectInformation (resultCell, grid);
                this.childControls.Add (cdgCell);
                this.usedMap.Add (cellID, cdgCell);
              }
              else
              {
                cdgCell = (CaptureDataGridCell) this.usedMap[cellID];
              }

              // mark the find result in the child
              cdgCell.AddProperty ("Requested", true, true);
              if (findResult != null)
              {
                ArrayList findResults = new ArrayList();
                // Earlier Find values on the same cell are kept: a second Find landing on that
                // cell yields a list holding both values.
                CapturedProperty findResultProperty = cdgCell.GetProperty ("Find Result");
                if (findResultProperty != null)
                {
                  findResults = (ArrayList) findResultProperty.PropertyValue;
                }
                findResults.Add (findResult);
                cdgCell.AddProperty ("Find Result", true, findResults);
              }
            }
            catch (ArgumentOutOfRangeException) {}// not a valid child
          }
        }
      }
      return toRet;
    }

    /// <summary>
    /// Resolves restrict row; returns first row or (all rows).
    /// </summary>
    private int PerformRowResolve (System.Windows.Forms.DataGrid grid, object restrictedRow)
    {
      int toRet = 0;
      // Only Int32 values are accepted; -1 passes through and tells FindCell to search every row.
      if (restrictedRow is System.Int32)
      {
        toRet = (int) restrictedRow;
      }
      else
      {
        throw new ArgumentException ();
      }
      return toRet;
    }

    /// <summary>
    /// Resolves restricted col; returns first column or (all columns).
    /// </summary>
    private int PerformColResolve (System.Windows.Forms.DataGrid grid, object restrictedColumn)
    {
      int colIndex = 0;

      // An Int32 is used as the column index directly. Any other value is matched against column
      // captions ignoring case and replaced by that column's ordinal. With no data table, a
      // non-integer value resolves to column 0.
      if (restrictedColumn is System.Int32)
      {
        colIndex = (int) restrictedColumn;
      }
      else
      {
        DataTable gridDataTable = GetGridDataTable(grid);
        if (gridDataTable != null)
        {
          string colString = restrictedColumn.ToString ();
          bool foundFlag = false;
          foreach (DataColumn curCol in gridDataTable.Columns)
          {
            string caption = curCol.Caption;
            if (String.Compare (caption, colString, true) == 0)
            {
              colIndex = curCol.Ordinal;
              foundFlag = true;
              break;
            }
          }
          if (!foundFlag)
          {
            throw new ArgumentOutOfRangeException ();
          }
        }
      }
      return colIndex;
    }

    /// <summary>
    /// Searches row by row, left to right within each row, for the first cell whose text equals
    /// restrictedText ignoring case, leaving -1, -1 when nothing matches or no table resolves.
    /// Example: currentRow 3, 10 rows, 4 columns and both restrictions at -1 check (3,0) through
    /// (9,3); rows above the current row are not searched.
    /// </summary>
    private void FindCell (System.Windows.Forms.DataGrid grid, int currentRow, string restrictedText, int resolvedCol, int resolvedRow, ref int selRowIndex, ref int selColIndex)
    {
        selRowIndex = -1;
        selColIndex = -1;
      
        // learn the restricted start and end restricted
        DataTable gridDataTable = GetGridDataTable(grid);
        if (gridDataTable == null)
        {
          return;
        }

        // A specific row restricts the search to that single row, and a specific column likewise
        // to one column.
        int restrictedStartRow = resolvedRow;
        int restrictedEndRow = resolvedRow;
        if (restrictedStartRow == -1)
        {
          restrictedStartRow = currentRow;
          restrictedEndRow = gridDataTable.Rows.Count - 1;
          System.Data.DataView gridView = grid.DataSource as System.Data.DataView;
          // For a DataView source the unrestricted range ends at the view's last row instead of
          // the table's last row.
          if (gridView != null)
          {
            restrictedEndRow = gridView.Count - 1;
          }
        }
        int restrictedStartCol = resolvedCol;
        int restrictedEndCol = resolvedCol;
        if (restrictedStartCol == -1)
        {
          restrictedStartCol = 0;
          restrictedEndCol = gridDataTable.Columns.Count - 1;
        }

        // now iterate one by one looking for item
        bool found = false;
        for (int curRow = restrictedStartRow; curRow <= restrictedEndRow && !found; curRow++)
        {
          for (int curCol = restrictedStartCol; curCol <= restrictedEndCol && !found; curCol++)
          {
            object curObj  = grid[curRow, curCol];
            // Null cell values are skipped.
            if (curObj != null)
            {
              string curString = curObj.ToString ();
              if (String.Compare (restrictedText, curString, true) == 0)
              {
                found = true;
                selRowIndex = curRow;
                selColIndex = curCol;
              }
            }
          }
        }
    }
    
    /// <summary>
    /// Marks the grid's current cell as selected, adding it as a child if the visible-row pass did
    /// not, and reports a count of 1; with no current cell (negative indices) only the count of 0
    /// is added.
    /// </summary>
    private void CaptureSelectedCells (System.Windows.Forms.DataGrid grid)
    {
      // assume none first
      this.AddProperty ("Number of Selected Items", false, 0);

      // grab the current cell
      System.Windows.Forms.DataGridCell curCell = grid.CurrentCell;
      int rowIndex = curCell.RowNumber;
      int colIndex = curCell.ColumnNumber;
      if (rowIndex >= 0 && colIndex >= 0)
      {
        // find it in the map or else add it if we missed it
        string childID = this.GenerateControlID (rowIndex, colIndex);
        if (!this.usedMap.ContainsKey (childID))
        {
          string ID = this.GenerateControlID (rowIndex, colIndex);
          CaptureDataGridCell cdgCell = new CaptureDataGridCell (ID);
          cdgCell.CollectInformation (curCell, grid);
          cdgCell.AddProperty ("Selected", false, true);
          this.childControls.Add (cdgCell);
          this.usedMap.Add (childID, cdgCell);
        }
        else
        {
          (this.usedMap[childID] as CaptureElement).AddProperty ("Selected", false, true);
        }
        this.AddProperty ("Number of Selected Items", false, 1);
      }
    }

    /// <summary>
    /// Builds a child for every cell in the visible block, from the hit-tested first row and
    /// FirstVisibleColumn through the visible row and column counts. Example: first row 5, first
    /// column 2, with 3 rows and 4 columns visible, covers rows 5 to 7 and columns 2 to 5.
    /// </summary>
    private void CaptureVisibleRows (System.Windows.Forms.DataGrid grid, ArrayList leftHeaders)
    {  
      // learn the indicies
      int firstRow = CaptureDataGridCell.GetFirstVisibleRow (grid);
      int firstColumn = grid.FirstVisibleColumn;
      int lastRow = firstRow + grid.VisibleRowCount - 1;
      int lastColumn = firstColumn + grid.VisibleColumnCount - 1;

      // iterate over them collecting the informatioin
      for (int curRow = firstRow; curRow <= lastRow; curRow++)
      {
        for (int curCol = firstColumn; curCol <= lastColumn; curCol++)
        {
          System.Windows.Forms.DataGridCell curCell = new System.Windows.Forms.DataGridCell(curRow, curCol);
          
          // if current col is at the first column, add to left headers
          if (curCol == firstColumn)
          {
            // The row header is captured once per row, when the loop is at the first visible
            // column.
            this.CaptureLeftHeaderInformation (this.controlID, grid, curCell, leftHeaders);
          }

          // add the child cell information
          string curControlID = this.GenerateControlID (curRow, curCol);
          CaptureDataGridCell cdgChildCell = new CaptureDataGridCell (curControlID);
          // The cell is collected before the map check, so for an ID already in usedMap a fresh
          // object is built and then not added.
          cdgChildCell.CollectInformation (curCell, grid);

          string key = this.GenerateControlID (curRow, curCol);
          if (!this.usedMap.ContainsKey (key))
          {
            this.usedMap.Add (key, cdgChildCell);
            this.childControls.Add (cdgChildCell);
          }
        }
      }
    }

    /// <summary>
    /// Adds one header child for every column of the data table, visible or not, with IDs of the
    /// form controlID:chN; without a table it covers columns 0 through the last visible one.
    /// </summary>
    protected void CaptureHeaderInformation (string gridControlID, System.Windows.Forms.DataGrid grid)
    {
      // determine left and right columns
      int topHeaderRow = CaptureDataGridCell.GetFirstVisibleRow (grid);
      int leftCol = grid.FirstVisibleColumn;
      int rightCol = leftCol + grid.VisibleColumnCount - 1;
      int lastCol = rightCol + 1;
      DataTable gridDataTable = GetGridDataTable(grid);
      if (gridDataTable != null)
      {
        lastCol = gridDataTable.Columns.Count;
      }

      // loop creating headers for all of the columns
      for (int curCol = 0; curCol < lastCol; curCol++)
      {
          // The visible column range properties are added on each pass with the same values.
          this.AddProperty ("VisibleLeftColumn", true, leftCol);
          this.AddProperty ("VisibleRightColumn", true, rightCol);
          string headerControlID = string.Format("{0}:ch{1}", controlID, curCol);
          CaptureDataGridHeaderItem cdghi = new CaptureDataGridHeaderItem (headerControlID);
          System.Windows.Forms.DataGridCell colCell = new System.Windows.Forms.DataGridCell (topHeaderRow, curCol);
          cdghi.CollectInformation (colCell, grid);
          this.childControls.Add (cdghi);
      }
    }

    /// <summary>
    /// Row headers are collected only when the grid shows them; each goes into leftHeaders rather
    /// than childControls so the caller decides where it is placed.
    /// </summary>
    protected void CaptureLeftHeaderInformation (string gridControlID, System.Windows.Forms.DataGrid grid, System.Windows.Forms.DataGridCell curCell, ArrayList leftHeaders)
    {
      // if we're drawing the left headers
      if (grid.RowHeadersVisible)
      {
        string headerControlID = string.Format ("{0}:rh{1}", controlID, curCell.RowNumber);
        CaptureDataGridLeftHeaderItem cdglhi = new CaptureDataGridLeftHeaderItem (headerControlID);
        cdglhi.CollectInformation (curCell, grid);
        leftHeaders.Add (cdglhi);
      }
    }
    
    /// <summary>
    /// Combines the grid ID with row and column: row 3, column 2 of grid "g" gives "g:3-2"; usedMap
    /// relies on this being distinct per cell.
    /// </summary>
    protected string GenerateControlID (int row, int column)
    {
      return string.Format ("{0}:{1}-{2}", controlID, row, column);
    }
  }
}


namespace Capture.WinForms11
{
  /// <summary>
  /// One grid cell element, filled by the cell-and-grid overload of CollectInformation, which also
  /// attaches a checkbox or editbox child.
  /// </summary>
  [ComVisible(false)]
  public class CaptureDataGridCell : CaptureElement
  {
    public CaptureDataGridCell (string controlID) : base (controlID, "GridCell")
    {
      this.hidden = false;
    }

    /// <summary>
    /// The handle-based overload collects nothing and reports 0; cells are filled through the
    /// overload below.
    /// </summary>
    public override int CollectInformation (System.IntPtr captureConfigHandle)
    {
      return 0;
    }

    /// <summary>
    /// Hit-tests a point just inside the top-left of the data area, below the header area and past
    /// the row headers when shown, and returns the row found there. Example: a 45-pixel header area
    /// and a 40-pixel row header width test the client point (2+40+5, 45+5) = (47, 50).
    /// </summary>
    public static int GetFirstVisibleRow (System.Windows.Forms.DataGrid parentControl)
    {
      Rectangle gridRect = parentControl.ClientRectangle;
      int gridLeft = gridRect.Left + 2; // common border width
       
      int gridTop = gridRect.Top + CaptureDataGridHeaderItem.CalculateHeaderAreaHeight (parentControl) + 5;
      if (parentControl.RowHeadersVisible)
      {
        gridLeft += parentControl.RowHeaderWidth + 5; // row header + boarda size
      }
      
      System.Windows.Forms.DataGrid.HitTestInfo hitTest = parentControl.HitTest (new Point (gridLeft, gridTop));
      return hitTest.Row;
    }

    public void CollectInformation (System.Windows.Forms.DataGridCell curCell, System.Windows.Forms.DataGrid parentControl)
    {
      bool active = false;
      bool showing = false;
            
      // A cell counts as active and showing only when both its column and its row fall inside the
      // visible ranges.
      int lastIndex = parentControl.FirstVisibleColumn + parentControl.VisibleColumnCount - 1;
      int firstRow = GetFirstVisibleRow (parentControl);
      int lastRow = firstRow + parentControl.VisibleRowCount - 1;
      if ((curCell.ColumnNumber >= parentControl.FirstVisibleColumn && curCell.ColumnNumber <= lastIndex) && 
        (curCell.RowNumber >= firstRow && curCell.RowNumber <= lastRow))
      {
        active = true;
        showing = true;
      }

      // grab datagrid cell properties
      string curText = "";
      System.Object curVal  = null;
      Rectangle curRect = System.Drawing.Rectangle.Empty;
      // A value read that throws IndexOutOfRangeException leaves the text empty and the value
      // null.
      try
      {
        curVal  = parentControl[curCell];
        if (curVal != null)
        {
          curText = curVal.ToString ();
        }
      }
      catch (System.IndexOutOfRangeException) {}
      // If the bounds lookup throws NullReferenceException, the Empty rectangle is still
      // converted, giving a zero-size rectangle at the grid's screen origin.
      try 
      {
        curRect = parentControl.GetCellBounds (curCell);
      }
      catch (System.NullReferenceException ) {}
      curRect = parentControl.RectangleToScreen (curRect);

      // add the global child properties
      this.AddBaseProperties (true, active, false, false, curRect, curRect, false, false);
      this.AddProperty ("Text", false, curText);
      this.AddProperty ("Is Showing", true, showing);
      this.AddProperty ("Row Index", false, curCell.RowNumber);
      this.AddProperty ("Column Index", false, curCell.ColumnNumber);

      // figure out the selected state (slightly tricky)
      bool isSelectedRow = false;
      bool selectedFlag = false;
      bool checkboxFlag = false;
      
      // selected is a bit tricky, use 2 mechanisms and OR the results
      try
      {
        int cellCol = parentControl.CurrentCell.ColumnNumber;
        int cellRow = parentControl.CurrentCell.RowNumber;
        if (cellCol == curCell.ColumnNumber && cellRow == curCell.RowNumber)
        {
          selectedFlag = true;
        }

        isSelectedRow = parentControl.IsSelected (curCell.RowNumber);
      }
      catch (System.InvalidOperationException) { }
      catch (System.ArgumentOutOfRangeException) { }
      catch (System.IndexOutOfRangeException) { }

      if (isSelectedRow)
      {
        selectedFlag = true;
      }
      this.AddProperty ("Selected", false, selectedFlag);
        
      // attach the checkbox or editbox childs
      System.Data.DataTable table = CaptureDataGrid.GetGridDataTable(parentControl);
      // Boolean columns get a checkbox child; every other column, and any cell with no resolvable
      // table, gets an editbox child.
      if (table != null)
      {
        System.Data.DataColumn colInfo = table.Columns[curCell.ColumnNumber];
        if (colInfo != null)
        {
          if (colInfo.DataType == typeof (System.Boolean))
          {
            checkboxFlag = true;
          }
        }
      }
      
      // collect one more additional control one the grid cell
      if (checkboxFlag)
      {
        // collect the properties
        this.CollectGridCellCheckBox (curCell, curVal, curRect, parentControl);
      }
      else
      {
        // collect the properties
        this.CollectGridCellTextBox (curCell, curText, curRect, parentControl);
      }
    }

    /// <summary>
    /// Reports the cell as a tristate check button: null or DBNull is indeterminate and unchecked,
    /// any other value is cast to bool. It needs activation unless the grid has focus and this is
    /// its current cell.
    /// </summary>
    private void CollectGridCellCheckBox (System.Windows.Forms.DataGridCell cell, object cellValue, Rectangle cellRect, System.Windows.Forms.DataGrid grid)
    {
      // create img and add properties
      string controlID = string.Format ("{0}-cellcheckbox", this.controlID);
      Capture.DNET11.CaptureElement checkBox = new Capture.DNET11.CaptureElement (controlID, "CheckButton");

      // commmon requires activate properties
      bool requiresActivation = true;
      bool cellSelected = false;
      if (this.IsCellCurrentCell (cell, grid))
      {
        requiresActivation = false;
        cellSelected = true;
      }

      // specifics
      bool tristate = true;
      bool indeterminate = false;
      bool checkedFlag = false;
      if (cellValue == null || cellValue == System.DBNull.Value)
      {
        indeterminate = true;
      }
      else
      {
        checkedFlag = (bool) cellValue;
      }

      checkBox.AddBaseProperties (true, true, cellSelected, false, cellRect, cellRect, false, false);
      checkBox.AddProperty ("Subtype", false, ".NET CheckButton");
      checkBox.AddProperty ("Text", false, "");
      checkBox.AddProperty ("Read Only", false, false);
      checkBox.AddProperty ("Password", false, false);
      checkBox.AddProperty ("RequiresActivation", true, requiresActivation);
      checkBox.AddProperty ("Checked", false, checkedFlag);
      checkBox.AddProperty ("Tristate", false, tristate);
      checkBox.AddProperty ("Indeterminate", false, indeterminate);
      this.childControls.Add (checkBox);
    }

    /// <summary>
    /// When the grid's own edit TextBox sits over the cell, no editbox child is built and the cell
    /// instead names the expected child ID through ForcedChildControlID. Otherwise an editbox child
    /// is added with the cell text, a selection from 0 to Length - 1, and the range-unsupported
    /// flag.
    /// </summary>
    private void CollectGridCellTextBox (System.Windows.Forms.DataGridCell curCell, string curText, Rectangle cellRect, System.Windows.Forms.DataGrid parentControl)
    {
      // create editbox and add properties if not in edit mode
      string controlID = string.Format ("{0}-celltextbox", this.controlID);
      bool editBoxInEditMode = IsCellInEditMode (curCell, parentControl);
      if (editBoxInEditMode)
      {
        base.AddProperty ("ForcedChildControlID", true, controlID);
        return;
      }

      // else build the new element
      Capture.DNET11.CaptureElement editBox = new Capture.DNET11.CaptureElement (controlID, "EditBox");
      bool requiresActivation = true;
      bool cellSelected  = false;
      if (this.IsCellCurrentCell (curCell, parentControl))
      {
        requiresActivation = false;
        cellSelected = true;
      }

      editBox.AddBaseProperties (true, true, cellSelected, false, cellRect, cellRect, false, false);
      editBox.AddProperty ("Subtype", false, ".NET EditBox");
      editBox.AddProperty ("Text", false, curText);
      editBox.AddProperty ("Selection Begin Position", false, 0);
      editBox.AddProperty ("Selection End Position", false, curText.Length-1);
      editBox.AddProperty ("Multiple Lines", false, false);
      editBox.AddProperty ("Read Only", false, false);
      editBox.AddProperty ("Password", false, false);
      editBox.AddProperty ("RequiresActivation", true, requiresActivation);
      editBox.AddProperty ("Editbox Range Unsupported", true, true);
      this.childControls.Add (editBox);
    }

    /// <summary>
    /// Determines whether the cell specified is the current cell.
    /// </summary>
    private bool IsCellCurrentCell (System.Windows.Forms.DataGridCell curCell, System.Windows.Forms.DataGrid grid)
    {
      // assume it's not
      bool toRet = false;
      // An unfocused grid counts as having no current cell, so this returns false whatever
      // CurrentCell holds.
      if (grid.Focused)
      {
        try
        {
          int curCol = grid.CurrentCell.ColumnNumber;
          int curRow = grid.CurrentCell.RowNumber;
          if (curRow == curCell.RowNumber && curCol == curCell.ColumnNumber)
          {
            toRet = true;
          }
        }
        catch (System.InvalidOperationException) {}
        catch (System.ArgumentOutOfRangeException) {}
        catch (System.IndexOutOfRangeException) {}
      }
      return toRet;
    }

    /// <summary>
    /// Determines whether the datagrid cell specified is in edit mode
    /// </summary>
    private bool IsCellInEditMode (System.Windows.Forms.DataGridCell curCell, System.Windows.Forms.DataGrid parentControl)
    {
      // test to see if it's in editable mode
      bool isInEdit = false;
      // Probes 3 pixels inside the cell's top-left corner; a visible TextBox child there means the
      // cell is being edited.
      Rectangle curCellBounds = parentControl.GetCellBounds (curCell);
      Control childControl = parentControl.GetChildAtPoint (new Point (curCellBounds.X + 3, curCellBounds.Y + 3));
      if (childControl != null && childControl is TextBox && childControl.Visible)
      {
        isInEdit = true;
      }
      return isInEdit;
    }
  }
}
