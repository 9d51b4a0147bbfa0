#region Description
/********************************************************
* CaptureListView                                       *
*                                                       *
* Encapsulation of the .NET winforms ListView widget to *
* work with Capture.                                    *
*********************************************************/
#endregion
#region Using Directives

using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Capture.DNET11;

#endregion

namespace Capture.WinForms11
{
	/// <summary>
	/// Summary description for CaptureListView.
	/// </summary>
    [ComVisible(false)]
    public class CaptureListView : CaptureControl
    {
        // class constants
        private const int CHECKBOXXOFFSETDETAILS    = 7;
        /// <summary>
        /// Pixel offsets added to the left edge of a row's rectangle to place its check box, one
        /// per View mode; the Y offsets below do the same for the top edge.
        /// </summary>
        private const int CHECKBOXXOFFSETLIST       = 3;
        private const int CHECKBOXXOFFSETLARGEICON  = 24; 
        private const int CHECKBOXXOFFSETSMALLICON  = 3;

        /// <summary>
        /// Y counterparts of the X offsets above, chosen by the same View switch in
        /// CollectInformation.
        /// </summary>
        private const int CHECKBOXYOFFSETDETAILS    = 3;
        private const int CHECKBOXYOFFSETLIST       = 3;
        private const int CHECKBOXYOFFSETLARGEICON  = 5; 
        private const int CHECKBOXYOFFSETSMALLICON  = 3;

        /// <summary>
        /// Every check box rectangle is a fixed 10 by 10 square whatever the view, so only its
        /// top-left corner depends on the View mode.
        /// </summary>
        private const int CHECKBOXWIDTH             = 10;
        private const int CHECKBOXHEIGHT            = 10;


        // private member variables
        // These hashtables record the items requested by PerformControlCommands,
        // so that CollectInformation always reports the requested items.
        private Hashtable requestedTexts      = new Hashtable();
        /// <summary>
        /// Keys are SearchPath objects and SearchPath does not override Equals or GetHashCode, so
        /// keys compare by reference. Requesting the same path string twice adds two keys, and
        /// CollectInformation stops at the first one that matches.
        /// </summary>
        private Hashtable requestedSearchPaths = new Hashtable();
        /// <summary>
        /// Keys are boxed ints and the value true is only a marker. An index is recorded even when
        /// it is out of range for the current item count.
        /// </summary>
        private Hashtable requestedIndices    = new Hashtable();

        /// <summary>
        /// Passes "ListView" to the base as the kind of element this wrapper reports.
        /// </summary>
        public CaptureListView(ListView listView)
            :   base(listView, "ListView")
        {}

        /// <summary>
        /// Runs the base commands first, then resolves the argument of each ScrollIntoView or Find
        /// command to an item index by its type (SEARCHPATH, INT or STRING). Every argument is
        /// remembered so that CollectInformation later emits the matching rows. Only ScrollIntoView
        /// changes the control, and the loop ends at the first ScrollIntoView.
        /// </summary>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int nRetVal = base.PerformControlCommands(captureConfigHandle) ;
            // If the base commands fail, none of this control's commands are read or recorded.
            if (nRetVal != CaptureApi.kNoCaptureAgentError)
            {
                return nRetVal;
            }

            // Both commands are registered before GetControlCommandInfo is called, the same order
            // the calendar wrapper uses with its own commands.
            base.AddSupportedControlCommand("ScrollIntoView");
            base.AddSupportedControlCommand("Find");
            // The list holds only the commands for this wrapper's ControlID, in the order the
            // configuration returns them.
            ArrayList controlCommandList = CaptureConfiguration.GetControlCommandInfo(this.ControlID, captureConfigHandle) ;

	        for(int i = 0; i < controlCommandList.Count; i++)
	        {
                ControlCommandInfo cci = (ControlCommandInfo)controlCommandList[i];
                if(cci.Name == "ScrollIntoView" || 
                   cci.Name == "Find" )
                {
                    // -1 means no item was resolved. It stays -1 for an unknown argument type, a
                    // missing match or an out-of-range index.
                    int iIndex	= -1;
                    ListView listView = control as ListView;
                    SearchPath searchPath;
                    string itemText;
                    int index;
                    string text;

                    // The path is remembered before it is matched, so a path that matches nothing
                    // now can still pick out rows in a later CollectInformation call. The first
                    // item in Items order that matches wins.
                    if(cci.Type == "SEARCHPATH")
                    {
                        searchPath = new SearchPath(cci.Value.ToString());
                        this.requestedSearchPaths[searchPath] = true;

                        foreach (ListViewItem item in listView.Items)
                        {
                            itemText = item.Text;

                            // In WinForms, SubItems[0] carries the item's own text, so a depth-n
                            // path is compared with the item text followed by n-1 column texts.
                            ArrayList subItemTextList = new ArrayList();
                            foreach(ListViewItem.ListViewSubItem subItem in item.SubItems)
                            {
                                subItemTextList.Add(subItem.Text);
                            }

                            if(searchPath.MatchesItem(itemText, subItemTextList))
                            {
                                iIndex = item.Index;
                                break;
                            }
                        }
                    }
                    else if (cci.Type == "INT") {
						// Unboxing with (Int32) requires cci.Value to be a boxed int; any other
						// boxed type throws InvalidCastException here.
						index = (Int32) cci.Value;

                        /*
                         *  Save
                         */
                        requestedIndices[index] = true;
                        /*
                         *  Save
                         */

						if (listView.Items.Count > index && index >= 0) {
							// Example: with 5 items, index 4 resolves to 4, while 5 or -1 leaves
							// iIndex at -1 and a ScrollIntoView then fails with the args error.
							iIndex = index;
						}
					}
                    else if(cci.Type == "STRING")
                    {
						// The text is remembered as given. Lookups are case-insensitive, so
						// "Apple" and "apple" are separate keys that match the same rows.
						text = cci.Value.ToString();
                        /*
                         *  Save
                         */
                        requestedTexts[text] = true;
                        /*
                         *  Save
                         */

						foreach(ListViewItem item in listView.Items) {
							// Only the item's own text is compared, ignoring case; sub-item texts
							// are never searched for a STRING argument.
							if (string.Compare(item.Text, text, true) == 0) {
								iIndex = item.Index;
								break;
							}
						}
					}

                    // Find resolves an index and records the request but never scrolls or changes
                    // nRetVal.
                    if (cci.Name == "ScrollIntoView") 
                    {
                        if (iIndex != -1) 
                        {
                            // EnsureVisible scrolls the list so the resolved row is shown.
                            listView.EnsureVisible(iIndex);
                            // The command is rewritten to Find with the same value and type, so
                            // the next pass records the request again without scrolling again.
                            CaptureConfiguration.UpdateControlCommand(captureConfigHandle, cci, "Find", cci.Value.ToString(), cci.Type );
                            // This code asks the caller for a new full snapshot, because scrolling
                            // moved the rows.
                            nRetVal = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
                        } 
                        else 
                        {
                            // No matching item was found, so the list is not scrolled and the
                            // command stays unchanged.
                            nRetVal = ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_ARGS;
                        }
                        // The loop ends after the first ScrollIntoView, whether it succeeded or
                        // failed. Commands after it are not resolved or recorded in this pass.
                        break;
                    }
                }
            }

            // If no ScrollIntoView was seen, this is still the success code from the base call.
            return nRetVal;
        }

        /// <summary>
        /// Records the list-level state, then captures a visible header and a visible child edit
        /// window, and finally builds one item element, with its sub-items, for each row worth
        /// reporting. Each later stage runs only while nRetVal is still success. The list
        /// properties are added whenever the base call succeeded.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
		
            // When the base fails, its code is returned and no children or list properties are
            // added.
            int nRetVal = base.CollectInformation(captureConfigHandle);

			if (nRetVal == CaptureApi.kNoCaptureAgentError)
			{
				ListView listView = control as ListView;

				int selectedItemCount	= 0;
				int itemCount			= 0;
				string text				= string.Empty;
				
				// This suppresses two listview marshaling problems, and allows us to
				// get the text of one selected item in a multi-select lv.
				bool ignoreLVMarshaling	= false;

				if(ignoreLVMarshaling)
				{
					if(listView.SelectedIndices != null)
					{
						selectedItemCount = listView.SelectedIndices.Count;
						if(selectedItemCount > 0)
						{
							try
							{
								if(listView.Items != null &&
									listView.Items.Count > 0)
								{
									int index = listView.SelectedIndices[0];
									text = listView.Items[index].Text;
								}
							}
							catch(InvalidOperationException)
							{
							}
						}
					}
				}
				else
				{
					// The selected count and the text of the first selected item are taken here;
					// with nothing selected, the text stays empty.
					if(listView.SelectedItems != null)
					{
						selectedItemCount	= listView.SelectedItems.Count;
						if(listView.SelectedItems.Count > 0)
						{
							text = listView.SelectedItems[0].Text;
						}
					}
					
					if(listView.Items != null)
					{
						// itemCount bounds the row loop below and is reported as "Number of
						// Items".
						itemCount			= listView.Items.Count;
					}
				}
                
				bool multiSelect		= listView.MultiSelect;
				// -1 matches no row index, so no row is marked focused when FocusedItem is null.
				int focusedIndex		= -1;
				ListViewItem focusedItem = listView.FocusedItem;
				if(focusedItem != null)
					focusedIndex		= focusedItem.Index;
				
				int columnCount			= 0;
				if(listView.Columns != null)
					columnCount			= listView.Columns.Count;
				bool hasHeader			= (listView.HeaderStyle != ColumnHeaderStyle.None);
				// Counts the rows whose rectangle overlaps the client area.
				int visibleItemCount	= 0;

				// Show_CheckBox styles
				bool showCheck			= listView.CheckBoxes;

				// Create rect for item area of ListView. This is basically the client area
				// minus the height of the header.
				Rectangle clientAreaRectangle = listView.RectangleToScreen(listView.ClientRectangle);
				// The item area starts as the whole client area in screen coordinates and changes
				// only when a header window handle is found.
				Rectangle itemAreaRectangle = clientAreaRectangle;
                
				// Header information
                if(hasHeader)
                {
                    // The header is a separate native window; a zero handle means none exists, and
                    // the item area then stays equal to the client area.
                    IntPtr headerWindowHandle = NativeUtils.ListViewGetHeader(listView.Handle);
                    if(headerWindowHandle != IntPtr.Zero)
                    {
                        WindowHandleInfo hwi = new WindowHandleInfo(headerWindowHandle);
						// Example: client area at Y=100 with height 300 and a header whose bottom
						// is 120 and height 20 gives an item area from Y=120 with height 280.
						itemAreaRectangle = new Rectangle(clientAreaRectangle.X,
                                                          hwi.ScreenRelativeCoordinates.Bottom,
                                                          clientAreaRectangle.Width,
                                                          clientAreaRectangle.Height - hwi.ScreenRelativeCoordinates.Height) ;
                        // A hidden header still trims the item area but is not captured. A visible
                        // one runs its commands, then its information, and is added as a child
                        // only if both succeed.
                        if(hwi.IsVisible)
                        {
				            CaptureWinAPIHeader header = new CaptureWinAPIHeader(hwi);
						    nRetVal = header.PerformControlCommands(captureConfigHandle);
                            if(nRetVal == CaptureApi.kNoCaptureAgentError) {
								// A failure here is kept in nRetVal, which skips the edit search
								// and the whole row loop below.
								nRetVal = header.CollectInformation(captureConfigHandle);
							}
                            if(nRetVal == CaptureApi.kNoCaptureAgentError) {
								this.AddChildControl(header);
							}
					    }
                    }
                }
                
                // Stays null unless a visible child window of class "edit" is found and captured
                // below.
                CaptureWinAPIEdit wapiEdit = null;
                if(nRetVal == CaptureApi.kNoCaptureAgentError)
                {
				    // Only the first "edit" child of the list view is considered.
				    IntPtr editHwnd = WindowHandleInfo.FindFirstChildWithWindowClass(listView.Handle, "edit") ;
                    if(editHwnd != IntPtr.Zero)
                    {
                        WindowHandleInfo hwi = new WindowHandleInfo(editHwnd) ;
                        if(hwi.IsVisible)
                        {
                            wapiEdit = new CaptureWinAPIEdit(hwi);
						    // The edit element is not added to the list view itself; it is
						    // attached later under the first selected row that is emitted.
						    nRetVal = wapiEdit.PerformControlCommands(captureConfigHandle);
						    if(nRetVal == CaptureApi.kNoCaptureAgentError) {
								nRetVal = wapiEdit.CollectInformation(captureConfigHandle);
							}
					    }
                    }
                }

                // Now walk up items in grid and gather up information for each row.
                if(nRetVal == CaptureApi.kNoCaptureAgentError)
                {
                    // Ensures the edit element is attached to at most one row.
                    bool editAdded = false;
                    for (int j = 0; j < itemCount; j ++)
                    {
                        ListViewItem item = listView.Items[j];
                        string itemText = item.Text; 
                    
                        // Get the rectangles for item text (largest of the three rectangles),
                        // item icon (smallest), and item state icon
                        Rectangle itemRectangle = Rectangle.Empty, leftStateIconRec = Rectangle.Empty, iconRec = Rectangle.Empty;
                        // The native call fills the three rectangles in client coordinates, and
                        // they are converted to screen coordinates only when it succeeds. On
                        // failure they stay Empty, and the width check below then leaves every
                        // sub-item rectangle empty too.
                        if(NativeUtils.ListViewGetItemRectangles(listView.Handle, j, ref itemRectangle, ref leftStateIconRec, ref iconRec))
                        {
                            itemRectangle       = listView.RectangleToScreen(itemRectangle);
                            leftStateIconRec    = listView.RectangleToScreen(leftStateIconRec);
                            iconRec             = listView.RectangleToScreen(iconRec);
                        }

                        bool focused            = (j == focusedIndex);
                        bool selected           = item.Selected;
                        bool isChecked          = false;
					    // A row counts as visible if it overlaps the client area, which includes
					    // the header strip rather than only the item area.
					    bool visible	        = itemRectangle.IntersectsWith(clientAreaRectangle);
						if(visible)
							visibleItemCount++;
						bool requested          = false;
						Rectangle checkBoxRec   = Rectangle.Empty;
                        // Each row's enabled flag is the list view's Enabled value.
                        bool enabled            = listView.Enabled;
						// Filled only when a remembered search path matches this row; index and
						// text requests leave it empty.
						string searchPath       = string.Empty;

                        // Filled by the sub-item loop below, then used for search-path matching
                        // and passed to the item element.
                        ArrayList subItemTextList = new ArrayList();
                                        
						// Get checkedState	
                        if(showCheck == true)
						{
							// The check state is read only when CheckBoxes is on; otherwise
							// isChecked stays false and the check box rectangle stays Empty.
							isChecked = item.Checked;

#region Determine Check Box Rectangle
						    // Example: in Details view, a row whose screen rectangle starts at
						    // (200,150) gets a check box at (207,153) with size 10 by 10.
						    switch(listView.View)
							{
								case View.LargeIcon: 
									checkBoxRec = new Rectangle(itemRectangle.X + CHECKBOXXOFFSETLARGEICON,
										itemRectangle.Y + CHECKBOXYOFFSETLARGEICON,
										CHECKBOXWIDTH,
										CHECKBOXHEIGHT);
									break;
								case View.SmallIcon: 
									checkBoxRec = new Rectangle(itemRectangle.X + CHECKBOXXOFFSETSMALLICON,
										itemRectangle.Y + CHECKBOXYOFFSETSMALLICON,
										CHECKBOXWIDTH,
										CHECKBOXHEIGHT);
									break;
								case View.Details: 
									checkBoxRec = new Rectangle(itemRectangle.X + CHECKBOXXOFFSETDETAILS,
										itemRectangle.Y + CHECKBOXYOFFSETDETAILS,
										CHECKBOXWIDTH,
										CHECKBOXHEIGHT);
									break;
								case View.List: 
									checkBoxRec = new Rectangle(itemRectangle.X + CHECKBOXXOFFSETLIST,
										itemRectangle.Y + CHECKBOXYOFFSETLIST,
										CHECKBOXWIDTH,
										CHECKBOXHEIGHT);
									break;
								// Any other View value gets no check box rectangle, even when
								// CheckBoxes is on.
								default: 
									checkBoxRec = Rectangle.Empty;
									break;
							}
#endregion

						}
                     
                        ArrayList subItemList = new ArrayList();
                        // Columns are laid out left to right from the row's left edge, each one
                        // adding its width.
                        int subItemLeftXPos = itemRectangle.Left; // keep track of left edge to calculate rectangles for substitems
                        for (int k = 0; k <  item.SubItems.Count; k ++)
                        {
						    ListViewItem.ListViewSubItem subItem = item.SubItems[k];
							string subItemText = subItem.Text; 
                            subItemTextList.Add(subItemText);
							
							int width = 0;
							// Sub-items with no matching column get width 0, which leaves their
							// rectangle empty and does not move the left edge.
							if((k >= 0) && (k < columnCount))
								width = listView.Columns[k].Width;

						    Rectangle subItemRectangle = Rectangle.Empty;
						    if(itemRectangle.Width > 0 && itemRectangle.Height > 0 && width > 0)
						    {
							    // Example: a row starting at X=100 with column widths 80 and 120
							    // gives sub-item 0 from 100 to 180 and sub-item 1 from 180 to 300,
							    // both with the row's top and bottom.
							    subItemRectangle = Rectangle.FromLTRB(subItemLeftXPos, itemRectangle.Top, subItemLeftXPos + width, itemRectangle.Bottom);
							    subItemLeftXPos += width; // set up left edge of next item
						    }
						    // Each sub-item carries the list's ControlID plus its row index j and
						    // column index k.
						    CaptureListViewSubItem captureSubItem = new CaptureListViewSubItem(this.ControlID,
						                                                                       subItemRectangle,
						                                                                       enabled,
						                                                                       subItemText,
						                                                                       j,
                                                                                               k);

                            subItemList.Add(captureSubItem);
                        }
                                                
                        // For list views where we've hacked up the correspondance between rows and children
                        // it's possible that some of the items that we add above will need to be added again.
                        // We shouldn't however, add all rows - just rows that are on the page, are selected or
                        // maybe the first and last rows.
                        if(requestedIndices.ContainsKey(j))
                        {
                            requested = true;
                        }

                        if(!requested)
                        {
                            // Case-insensitive comparison against the item's own text only, the
                            // same rule used when the STRING command was resolved.
                            foreach(string requestedText in requestedTexts.Keys)
                            {
                                if(string.Compare(requestedText, itemText, true) == 0)
                                {
                                    requested = true;
                                    break;
                                }
                            }
                        }

                        if(!requested)
                        {
                            // The first matching path wins, and its raw path string is reported
                            // with the row.
                            foreach(SearchPath requestedSearchPath in this.requestedSearchPaths.Keys)
                            {
                                if(requestedSearchPath.MatchesItem(itemText, subItemTextList))
                                {
                                    searchPath = requestedSearchPath.PathString;
                                    requested = true;
                                    break;
                                }
                            }
                        }

                        // Rows that are not requested, focused, selected or overlapping the client
                        // area produce no element at all, and their sub-items are dropped. Even
                        // so, visibleItemCount has already counted every overlapping row.
                        if(requested || focused || selected || visible)
                        {
							// The row bounds come from item.Bounds converted to screen
							// coordinates, while the state-icon and icon rectangles come from the
							// native call above.
							CaptureListViewItem captureItem = new CaptureListViewItem(this.ControlID,
																				      item.Text,
							                                                          listView.RectangleToScreen(item.Bounds),
                                                                                      leftStateIconRec,
                                                                                      iconRec,
							                                                          j,
							                                                          focused,
							                                                          selected,
							                                                          enabled,
							                                                          requested,
							                                                          visible,
							                                                          checkBoxRec,
							                                                          isChecked,
											                                          searchPath,
											                                          subItemTextList);
						
                            foreach(CaptureListViewSubItem childItem in subItemList)
                            {
                                captureItem.AddChildControl(childItem);
                            }
                            // editAdded is set at the first selected emitted row even when
                            // wapiEdit is null, so later selected rows never receive the edit.
                            if(selected && !editAdded)
                            {
								if(wapiEdit != null) {
									captureItem.AddChildControl(wapiEdit);
								}
                                editAdded = true;
                            }
                            // The row is added after its sub-items and any edit window, so its
                            // children are already in place when it is attached.
                            this.AddChildControl(captureItem);
                        }
                    }
                }
                // Set the properties on CaptureListView itself
                this.AddProperty("Text", false, text);
                                
                // List view specific information
                this.AddProperty("Item Area Rectangle", false, itemAreaRectangle);
				// These properties are added whenever the base call succeeded, even if the header
				// or edit capture failed and the row loop was skipped. In that case the failure
				// code is returned while the counts still describe the whole list.
				this.AddProperty("Multiple Selections", false, multiSelect);
			    this.AddProperty("Number of Items", false, itemCount);
				this.AddProperty("FocusedItem", true, focusedIndex);
				this.AddProperty("Header Displayed", false, hasHeader);
				this.AddProperty("Number of Columns", false, columnCount);
				this.AddProperty("Number of Selected Items", false, selectedItemCount);
				// Counts every row that overlaps the client area, including rows skipped by the
				// emit filter above.
				this.AddProperty("Number of Visible Items", false, visibleItemCount);
				this.AddProperty("ListView Show Check", false, showCheck);
				this.AddProperty("Full Row Select", false, listView.FullRowSelect);
                // The View enum is reported as its integer value.
                this.AddProperty(".NET ListView Mode", false, (int)listView.View);
            }

		    return nRetVal;
	    }

	    public override bool WriteWinAPIChildren()
	    {
		    return false;
	    }
		
        /// <summary>
        /// Writes every child except the header, in the order they were added, then writes the
        /// header's children last. The header element itself is never written, and if several
        /// headers are present only the last one is kept.
        /// </summary>
        public override void WriteChildren(IntPtr stream)
        {
            CaptureWinAPIHeader header = null;
            for(int i = 0; i < childControls.Count; i++)
            {
                CaptureElement child = (CaptureElement)childControls[i];
                if(child is CaptureWinAPIHeader)
                {
                    header = (CaptureWinAPIHeader) child;
                }
                else
                {
			        child.WriteObject(stream);
				}
            }
            if(header != null)
            {
                header.WriteChildren(stream);
            }

        }

        // helper class for search path logic
        private class SearchPath
        {
            /// <summary>
            /// PathString keeps the raw path with its escapes. Depth is one more than the count of
            /// unescaped '/' characters, and Tokens holds the pieces between them.
            /// </summary>
            public readonly string PathString = string.Empty;
            public readonly int Depth = 1;
            public readonly string[] Tokens = {string.Empty};

            /// <summary>
            /// Scans for '/' separators, skips any that are escaped, and then splits the path at
            /// the recorded positions.
            /// </summary>
            public SearchPath(string pathString)
            {
                this.PathString = pathString;
                this.Depth = 1;

                ArrayList slashPos = new ArrayList();
                for(int i = 0; i < pathString.Length; i++)
                {
                    if(pathString[i] == '/')
                    {
                        // A '/' is escaped when an odd number of backslashes runs directly before
                        // it. Example: "a\/b" has one, so it is escaped and the depth stays 1.
                        // "a\\/b" has two, so the slash separates and the depth becomes 2.
                        bool escaped = false;
                        if(i > 0)
                        {
                            // check if the '/' is escaped ('\/')
                            // and count backslashes if there are any
                            for(int j = i - 1; j >= 0; j--)
                            {
                                if(pathString[j] != '\\')
                                {
                                    break;
                                }

                                escaped = !escaped;
                            }
                        }

                        if(escaped)
                        {
                            // escaped character: don't evaluate individual tokens
                            continue;
                        }
                        
                        // slashPos stays in ascending order, which the split loop below relies on.
                        slashPos.Add(i);
                        this.Depth++;
                    }
                }

                // Without separators, the single token is the whole path, written into the
                // one-element array set up by the field initializer.
                if(this.Depth == 1)
                {
                    this.Tokens[0] = this.PathString;
                    return;
                }

                int tokenNum = this.Depth;
                this.Tokens = new string[tokenNum];

                int currentTokenStart = 0;
                // Example: "a/b/c" has slashes at 1 and 3, giving the tokens "a", "b" and "c".
                // Tokens keep their escape sequences as written.
                for(int i = 0; i < tokenNum; i++)
                {
                    if(i >= slashPos.Count)
                    {
                        this.Tokens[i] = pathString.Substring(currentTokenStart);
                        break;
                    }

                    this.Tokens[i] = pathString.Substring(currentTokenStart, (int)slashPos[i] - currentTokenStart);
                    currentTokenStart = (int)slashPos[i] + 1;
                }
            }

            /// <summary>
            /// At depth 1, the path must equal the escaped item text or the escaped first sub-item
            /// text. At depth n, the first n sub-item texts, escaped and joined with '/', must
            /// equal the path. All comparisons ignore case, and a depth greater than the sub-item
            /// count never matches.
            /// </summary>
            public bool MatchesItem(string itemText, ArrayList subItemsText)
            {
                bool ret = false;

                if(this.Depth == 1)
                {
                    string itemEscaped = this.EscapedTextFromRawText(itemText);
                    bool matchesItemText = string.Compare(itemEscaped, this.PathString, true) == 0;

                    bool matchesFirstSubItem = false;

                    if(subItemsText.Count > 0)
                    {
                        // Sub-item texts are stored as strings by both callers, so this cast
                        // holds.
                        string subItemEscaped = this.EscapedTextFromRawText((string)subItemsText[0]);
                        matchesFirstSubItem = string.Compare(subItemEscaped, this.PathString, true) == 0;
                    }

                    ret = matchesItemText || matchesFirstSubItem;
                }
                else if(this.Depth > 1 && this.Depth <= subItemsText.Count)
                {
                    // The caller's depth check guarantees that at least Depth sub-item texts exist
                    // for this join.
                    string itemString = this.GetPathStringToDepth(subItemsText);
                    if(string.Compare(itemString, this.PathString, true) == 0)
                    {
                        ret = true;
                    }
                }

                return ret;
            }

            /// <summary>
            /// Example: sub-item texts "x/y" and "z" at depth 2 produce "x\/y/z", which matches the
            /// path the constructor split as "x\/y" and "z".
            /// </summary>
            private string GetPathStringToDepth(ArrayList subItemsText)
            {
                // since this is extremely ugly and we only want to do this once per item,
                // we convert the workings from System.String to System.Text.StringBuilder,
                // to avoid the overhead for each string operation.
                StringBuilder buildRet = new StringBuilder();
                for(int i = 0; i < this.Depth; i++)
                {
                    string subItemEscaped = this.EscapedTextFromRawText((string)subItemsText[i]);
                    buildRet.Append(subItemEscaped);
                    if(i < this.Depth - 1)
                    {
                        buildRet.Append("/");
                    }
                }

                return buildRet.ToString();
            }

            // This helper method takes a raw string that's supposed to be part of a search path
            // and escapes "/" with "\/" and "\" with "\\". The escaped string is returned.
            private string EscapedTextFromRawText(string rawText)
            {
                // we assume the most likely case to be a string without special characters
                string escapedText = rawText.Replace("\\", @"\\");
                // Backslashes are doubled before slashes are escaped; in the other order, the
                // backslash added for each '/' would be doubled as well. Example: a/b\c becomes
                // a\/b\\c.
                escapedText = escapedText.Replace("/", @"\/");
                return escapedText;
            }
        }
    }
}
