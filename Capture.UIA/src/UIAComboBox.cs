/*
 * Turns a UI Automation combo box into a ComboBox capture element and writes the layout properties
 * an editor needs to redraw it: text, selection, item count, and the button, edit box and list box
 * rectangles. The constructor reads the cached expand state and read-only flag. CollectInformation
 * records the text shown in the edit area. PerformControlCommands opens a collapsed list and
 * remembers the requested item. DoPostCollectFiltering regroups the children, numbers the list
 * items and measures them, then carries out any Select that was deferred. itemToSelect and
 * performSelectCommandAfterPostFiltering carry state from PerformControlCommands into
 * DoPostCollectFiltering, and PerformSelectControlCommand is only reached from there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
	class UIAComboBox : UIAElement
	{
		private const int LISTBOXITEMPADDING = 2;
		/// <summary>
		/// Pending item for a Select. It holds the raw Text value, an int parsed from Index (or the
		/// raw value when parsing fails), or null after NoOp. PerformSelectControlCommand branches
		/// on its runtime type.
		/// </summary>
		private object itemToSelect;
		/// <summary>
		/// Set when a Select command is seen, so the select runs at the end of
		/// DoPostCollectFiltering, once the list items exist and are indexed.
		/// </summary>
		private bool performSelectCommandAfterPostFiltering;
		private bool editable;
		/// <summary>
		/// Stays Empty unless CollectInformation finds no value pattern (the whole control is used)
		/// or filtering adopts a PushButton (its rectangle is used).
		/// </summary>
		private Rectangle buttonRectangle = Rectangle.Empty;
		private readonly bool readOnly;
		/// <summary>
		/// Can be set from three places: an expanded state at construction, a first PushButton
		/// whose text is "Close", or an adopted ListBox.
		/// </summary>
		private bool listBoxVisible;
		private bool buttonVisible;

		public UIAComboBox(UIAElementInfo elementInfo)
			: base(elementInfo, "ComboBox")
		{
			// Uses the cached expand state, so a combo box that is already open at capture time
			// counts as showing its list.
			var expandCollapsePattern = GetExpandCollapsePattern(true);

			if (expandCollapsePattern != null)
			{
				listBoxVisible = expandCollapsePattern.CachedExpandCollapseState == ExpandCollapseState.ExpandCollapseState_Expanded;
			}
			var valuePattern = GetValuePattern(true);
			if (valuePattern != null)
			{
				// readOnly is assigned only here, so it stays false when the element has no value
				// pattern.
				readOnly = (valuePattern.CachedIsReadOnly != 0 ? true : false);
			}
		}

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			// Nothing is added unless the base collection returns 0.
			int rc = base.CollectInformation(captureConfigHandle);
			if (rc == 0)
			{
				bool isMultipleLine = false;
				bool isPasswordField = false;
				string editBoxValue = string.Empty;

				// With a value pattern, the edit area's text comes straight from the value.
				// Without one, the control is treated as a drop-down list whose text is the name
				// of its first selected element.
				var valuePattern = GetValuePattern(true);
				if (valuePattern != null)
				{
					editBoxValue = valuePattern.CachedValue;
					if (editBoxValue == null)
					{
						// A null value is stored as an empty string, so the Text property is never
						// null.
						editBoxValue = string.Empty;
					}
					if (!readOnly)
					{
						// A writable value means the user can type into the box, which is recorded
						// as an AutoComplete combo box.
						AddProperty("Is AutoComplete ComboBox", true, true);
					}
				}
				else
				{
					buttonVisible = true;
					// With no separate button known yet, the whole combo box rectangle stands in
					// as the button area. A PushButton found during filtering replaces it.
					buttonRectangle = ScreenRelativeRectangle;
					var selectionPattern = GetSelectionPattern(true);
					if (selectionPattern != null)
					{
						var selectedElementArray = selectionPattern.GetCachedSelection();
						if (selectedElementArray != null && selectedElementArray.Length > 0)
						{
							var selectedElement = selectedElementArray.GetElement(0);
							if (selectedElement != null)
							{
								try
								{
									// If reading the cached name throws ArgumentException, the
									// live CurrentName is read instead.
									editBoxValue = selectedElement.CachedName;
								}
								catch (ArgumentException)
								{
									editBoxValue = selectedElement.CurrentName;
								}
							}
						}
					}
				}

				// isMultipleLine and isPasswordField are never changed after they are declared, so
				// these two properties always record false.
				AddProperty("Multiple Lines", false, isMultipleLine);
				AddProperty("Read Only", false, readOnly);
				AddProperty("Password", false, isPasswordField);
				AddProperty("Text", false, editBoxValue);
                AddProperty("Editbox Range Unsupported", false, true);
            }

			return rc;
		}

		public override int PerformControlCommands(IntPtr captureConfigHandle)
		{
			// Commands are handled only when the base returns 0.
			int returnCode = base.PerformControlCommands(captureConfigHandle);

			if (returnCode == 0)
			{
				// Select can also be used to expand the list if supported
				AddSupportedControlCommand("Select");
				// Index and Text only set the pending item. The actual selection waits for a
				// Select.
				AddSupportedControlCommand("Index");
				AddSupportedControlCommand("Text");
				// Every command configured for this control is walked in order, so a later Text,
				// Index or NoOp overrides an earlier one.
				ArrayList controlCommandInfos = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
				if (controlCommandInfos.Count > 0)
				{
					bool expanded = false;
					foreach (ControlCommandInfo sci in controlCommandInfos)
					{
						if (sci.Name == "Select")
						{
							IUIAutomationExpandCollapsePattern ecp = GetExpandCollapsePattern(false);
							// Expands only a list that is currently collapsed. An already open
							// list leaves expanded false, so the loop keeps going.
							if (ecp != null && ecp.CurrentExpandCollapseState == ExpandCollapseState.ExpandCollapseState_Collapsed)
							{
								try
								{
									ecp.Expand();
									// expanded becomes true only when Expand did not throw. A
									// failed Expand is swallowed and the remaining commands are
									// still read.
									expanded = true;

									// once we expand the text in the value pattern gets updated in 
									// the child ListItem, even though it is not yet selected,
									// so we need some sort of delay to allow the combobox to
									// update itself.
									Thread.Sleep(100);
								}
								catch (Exception) { }
							}
							// Set even when no expand took place, so Select always defers to post
							// filtering.
							performSelectCommandAfterPostFiltering = true;
						}
						else if (sci.Name == "Text")
						{
							itemToSelect = sci.Value;
						}
						else if (sci.Name == "Index")
						{
							// For example, "3" becomes the int 3 and is matched by Index property,
							// while "abc" stays a string and is later matched by text.
							itemToSelect = Int32.TryParse(Convert.ToString(sci.Value), out int index) ? (object)index : sci.Value;
						}
						else if (sci.Name == "NoOp")
						{
							// NoOp clears any pending item, so a following Select finds nothing to
							// choose.
							itemToSelect = null;
						}

						// After an expand, the return code is set to
						// SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS so the rest of the list is not
						// processed in this pass.
						if (expanded)
						{
							// Cancel the remaining commands for now since
							// the Open causes a screen refresh.
							returnCode = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
						}

						// Any non-zero code, whether from the base or set above, ends the walk
						// through the commands.
						if (returnCode != 0)
						{
							break;
						}
					}
				}
			}
			return returnCode;
		}


		protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
		{
			// The base filtering runs first. All regrouping below depends on it returning 0.
			int rc = base.DoPostCollectFiltering(captureConfigHandle);

			if (rc == 0)
			{
				// remove any "Labels" from the Combobox since they are not part of the
				// control, but rather standalone labels.
				List<UIAElement> labels = new List<UIAElement>(AdoptGrandChildrenOfAllChildrenByArchetype(
					new List<string>() { "Label" }));

				// PushButtons are pulled up from the children's children. Only the first one is
				// used, as the drop-down button.
				List<UIAElement> pushButtons = new List<UIAElement>(AdoptGrandChildrenOfAllChildrenByArchetype(
					new List<string>() { "PushButton" }));

				if (pushButtons.Count > 0)
				{
					buttonVisible = true;
					buttonRectangle = pushButtons[0].ScreenRelativeRectangle;
					if (!listBoxVisible)
					{
						// A first button whose Text is "Close" (case-insensitive) is read as a
						// list that is already open. This assumes that button has a Text property.
						if (string.Compare(pushButtons[0].GetProperty("Text").PropertyValue.ToString(),
							"Close", true) == 0)
						{

							listBoxVisible = true;
						}
					}
				}

				UIAElement listBox = null;
				// An adopted ListBox both marks the list as visible and becomes the list used for
				// the rectangles further down.
				List<UIAElement> listBoxes = new List<UIAElement>(AdoptGrandChildrenOfAllChildrenByArchetype(
					new List<string>() { "ListBox" }));
				if (listBoxes.Count > 0)
				{
					listBox = listBoxes[0];
					listBoxVisible = true;
				}

				if (listBoxVisible)
				{
					// A visible list with no UIAListItem among the children means the items live
					// somewhere else, usually in a popup window.
					bool containsListItems = false;
					foreach (CaptureElement captureElement in childControls)
					{
						if (captureElement is UIAListItem)
						{
							containsListItems = true;
							break;
						}
					}

					if (!containsListItems)
					{
						// See if the list is in a transient window and bring it back in our
						// capture process since none of the children have any list items.
						// Since this is a transient window there may be odd duplicate
						// Windows such as Chrome control listboxes that are
						// transient and our in the default child window arrangement.
						// The HTML and XML outputs do not contain the duplicates, but
						// in the jpg (hide HTML/XML) the duplicate list boxes may show.
						UIAElement transientParent = null;
						UIAElement parent = ElementInfo.ParentUIAElement;
						// Climbs to the nearest Window ancestor of the combo box.
						while (parent != null && parent.GetArchetype() != "Window")
						{
							parent = parent.ElementInfo.ParentUIAElement;
						}

						if (parent != null)
						{
							// The search begins at that window's parent. Each further Window
							// ancestor is checked for child windows that may hold the popup list.
							parent = parent.ElementInfo.ParentUIAElement;
							while (parent != null)
							{
								if (parent.GetArchetype() == "Window")
								{
									// Some apps like Chrome bring back an empty list box
									// control in another window.
									var windows = new List<UIAElement>(parent.FindAllChildren(
												delegate (UIAElement childElement) { return (childElement.GetArchetype() == "Window"); }
												));
									foreach (UIAElement window in windows)
									{
										// find an empty context menu
										if (window.NumberOfChildren == 1)
										{
											// A child window with exactly one child that is a
											// ListBox is taken as the transient popup holding the
											// list.
											listBox = window.FindFirstChild(delegate (UIAElement childEle)
											{
												return (childEle.GetArchetype() == "ListBox");
											});

											if (listBox != null)
											{
												transientParent = window;
												break;
											}
										}
									}

									// some apps only bring back the List Box item
									if (transientParent == null && listBox == null)
									{
										// Fallback: a ListBox whose class is Internet
										// Explorer_Server sitting directly under the ancestor
										// window. It is removed there so it is not output under
										// both parents.
										var lists = new List<UIAElement>(parent.FindAllChildren(
													delegate (UIAElement childElement)
													{
														return (
															(childElement.GetArchetype() == "ListBox") &&
															(childElement.UIAClassName == "Internet Explorer_Server"));
													}
													));

										if (lists.Count > 0)
										{
											listBox = lists[0];
											parent.RemoveChild(listBox);
										}
									}


									// exit the loop once the list box is found
									if (transientParent != null || listBox != null)
									{
										// Stops at the first ancestor window that yields a list
										// box or a popup.
										break;
									}
								}
								parent = parent.ElementInfo.ParentUIAElement;
							}
						}

						// Remove the transparent window even if the list box is 
						// transparently in another window
						if (transientParent != null)
						{
							// The list box is detached from the popup window, and the popup is
							// flagged Transient.
							transientParent.RemoveChild(listBox);
							transientParent.AddProperty("Transient", false, true);
						}

						if (listBox != null)
						{
							// The found list box is passed to AdoptChildren, so its items can be
							// counted by the loop below.
							AdoptChildren(listBox);
						}
					}
				}


				// find all the list items in the list box
				int index = 0;
				// Stays -1 when no list item reports Selected as true.
				int selectedIndex = -1;
				int numberOfItems = 0;
				// The combo box's own focus, read before any properties are added.
				bool isFocused = IsFocused;
				bool editBoxFocused = false;
				bool foundListBox = false;

				Rectangle editBoxRectangle = Rectangle.Empty;
				Rectangle listItemsRectangle = Rectangle.Empty;
				Rectangle listBoxRectangle = Rectangle.Empty;
				Rectangle listBoxClientRectangle = Rectangle.Empty;
				UIAElement elementToGetScrollBarsFrom = null;

				// A single pass over the children. It numbers the list items, unions their visible
				// rectangles, finds the selected item, and picks the first EditBox that lies fully
				// inside the combo box.
				foreach (CaptureElement captureElement in childControls)
				{
					UIAElement childUIAElement = captureElement as UIAElement;
					if (childUIAElement != null)
					{
						UIAListItem listItem = childUIAElement as UIAListItem;
						if (listItem != null)
						{
							var selectedProperty = listItem.GetProperty("Selected");
							if ((selectedProperty != null) && ((bool)selectedProperty.PropertyValue))
							{
								// If more than one item is selected, the last one wins. For
								// example, items A, B, C with B selected give selectedIndex 1 and
								// Text "B", overwriting the Text set in CollectInformation.
								selectedIndex = index;

								var textProperty = listItem.GetProperty("Text");
								if (textProperty != null)
								{
									AddProperty("Text", false, textProperty.PropertyValue.ToString());
								}
							}

							// include the list item in the list box rectangle
							if ((listItem.ScreenRelativeRectangle.Width > 0) &&
								(listItem.ScreenRelativeRectangle.Height > 0))
							{
								// Items with zero width or height are left out. For example,
								// (0,0,100,20) and (0,20,100,20) unite to (0,0,100,40).
								if (listItemsRectangle.IsEmpty)
								{
									listItemsRectangle = listItem.ScreenRelativeRectangle;
								}
								else
								{
									listItemsRectangle = Rectangle.Union(listItemsRectangle, listItem.ScreenRelativeRectangle);
								}
							}
							// Indexes count list items only, in child order, so other children do
							// not leave gaps.
							listItem.Index = index;
							index++;
						}

						if ((elementToGetScrollBarsFrom == null) && (childUIAElement.GetArchetype() == "EditBox") &&
							ScreenRelativeRectangle.Contains(childUIAElement.ScreenRelativeRectangle))
						{
							elementToGetScrollBarsFrom = childUIAElement;

							editBoxRectangle = childUIAElement.ScreenRelativeRectangle;
							editBoxFocused = childUIAElement.IsFocused;

							var readonlyProperty = childUIAElement.GetProperty("Read Only");
							if (readonlyProperty != null)
							{
								// editable becomes true only when Read Only parses to false. A
								// missing or unparseable value leaves it false.
								if ((bool.TryParse(readonlyProperty.PropertyValue.ToString(), out bool isReadOnly) == true) &&
									(isReadOnly == false))
								{
									editable = true;
								}
							}
						}
					}
				}
				// The item count equals the number of indexes handed out above.
				numberOfItems = index;

				if (listBoxVisible)
				{
					// With a real list box element, its recorded rectangles and scroll bars are
					// used directly.
					if (listBox != null)
					{
						var slp = listBox.GetProperty("Screen Relative Rectangle");
						if (slp != null)
						{
							listBoxRectangle = (Rectangle)slp.PropertyValue;
						}
						// List Items may dynamically change the rectangle as they are displayed/hidden
						var slcp = listBox.GetProperty("Screen Relative Client Rectangle");
						if (slcp != null)
						{
							listBoxClientRectangle = (Rectangle)slcp.PropertyValue;
						}
						foundListBox = listBox.IsFocused;
						bool foundScrollBar = false;

						if (listBox.VerticalScrollBar != null)
						{
							VerticalScrollBar = listBox.VerticalScrollBar;
							foundScrollBar = true;
						}
						if (listBox.HorizontalScrollBar != null)
						{
							HorizontalScrollBar = listBox.HorizontalScrollBar;
							foundScrollBar = true;
						}
						if (foundScrollBar)
						{
							AddUpdateScrollBarProperties();
						}
					}
					else
					{
						// Without a list box element, the union of the item rectangles serves as
						// both the list rectangle and the client rectangle.
						listBoxRectangle = listItemsRectangle;
						listBoxClientRectangle = listBoxRectangle;
						if (listBoxRectangle.Width > 0 && listBoxRectangle.Height > 0)
						{
							// Scroll bars are found through the combo box's own scroll pattern,
							// measured against the list rectangle.
							IUIAutomationScrollPattern scrollPattern = this.GetScrollPattern(true);
							ScrollBarPair scrollBarPair = CaptureScrollBarsByScrollPattern(scrollPattern, listBoxRectangle,
															IsEnabled, UIAFrameworkId);
							bool foundScrollBar = false;
							bool adjustItemRectangles = false;
							if (scrollBarPair.VScrollBarInfo != null)
							{
								VerticalScrollBar = scrollBarPair.VScrollBarInfo;
								// The client area narrows by the width of the vertical bar. For
								// example, a 200-wide list with a 17-wide bar leaves 183.
								listBoxClientRectangle.Width -= VerticalScrollBar.ScrollBarRectangle.Width;
								adjustItemRectangles = true;
								foundScrollBar = true;
							}
							if (scrollBarPair.HScrollBarInfo != null)
							{
								HorizontalScrollBar = scrollBarPair.HScrollBarInfo;
								// A horizontal bar shortens the client area by its own height, but
								// the items are not adjusted for it.
								listBoxClientRectangle.Height -= HorizontalScrollBar.ScrollBarRectangle.Height;
								foundScrollBar = true;
							}
							if (foundScrollBar)
							{
								AddUpdateScrollBarProperties();
							}
							if (adjustItemRectangles)
							{
								// we need to fit the items in the list box client rectangle
								foreach (UIAElement childUIAElement in childControls)
								{
									UIAListItem listItem = childUIAElement as UIAListItem;
									if (listItem != null)
									{
										// Only the width is changed. Items are made exactly as
										// wide as the client area, so they no longer run under the
										// vertical bar.
										listItem.ScreenRelativeRectangle.Width = listBoxClientRectangle.Width;
										// add the corrected rectangles in the element properties
										listItem.AddProperty("Screen Relative Rectangle", false,
																			listItem.ScreenRelativeRectangle);
										listItem.AddProperty("Screen Relative Client Rectangle", false,
																			listItem.ScreenRelativeRectangle);
									}
								}
							}
						}
					}
				}

				// Get the top visible list item if some items are either hidden
				int topVisibleItemIndex = -1;
				// The top visible item is the first one, in child order, that overlaps the client
				// rectangle. It stays -1 when the list is hidden, because the client rectangle is
				// then empty.
				foreach(CaptureElement captureElement in childControls)
				{
					UIAListItem  listItem = captureElement as UIAListItem;
					if (listItem != null)
					{
						Rectangle intersection = Rectangle.Intersect(listBoxClientRectangle, listItem.ScreenRelativeRectangle);
						if (intersection.Width > 0 && intersection.Height > 0)
						{
							topVisibleItemIndex = listItem.Index;
							break;
						}
					}
				}

				// This is legacy data from Captures, new captures should get the
				// EditBox Focused, ListBox Focused, and ComboBox Focused and compute this
				// information in the Editor.
				foundListBox = listBoxVisible;
				// Focus in the edit box also counts as focus for the combo box.
				if (editBoxFocused)
				{
					AddProperty("Focused", false, true);
				}
				AddProperty("Button Rectangle", false, buttonRectangle);
				AddProperty("Button Visible", false, buttonVisible);
				AddProperty("ListBox Visible", false, listBoxVisible);
				AddProperty("Editable", false, editable);
				AddProperty("Selected Index", false, selectedIndex);
				AddProperty("Top Visible Item Index", false, topVisibleItemIndex);
				AddProperty("Number of Items", false, numberOfItems);
				AddProperty("EditBox Rectangle", false, editBoxRectangle);
				AddProperty("EditBox Focused", false, editBoxFocused);
				AddProperty("ListBox Rectangle", false, listBoxRectangle);
				AddProperty("ListBox Client Rectangle", false, listBoxClientRectangle);
				// foundListBox was overwritten with listBoxVisible just above, so this property
				// reports whether the list is visible, not the focus read from the list box.
				AddProperty("ListBox Focused", false, foundListBox);
				AddProperty("ComboBox Focused", false, isFocused);

				if (elementToGetScrollBarsFrom != null)
				{
					// The edit box is adopted only after all properties have been written from the
					// child list.
					AdoptChildren(elementToGetScrollBarsFrom);
				}

				if (performSelectCommandAfterPostFiltering)
				{
					// The Select command is looked up again, and the first one is used. Its result
					// becomes this method's return code.
					ArrayList sciA = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
					ControlCommandInfo selectInfo = null;
					foreach (ControlCommandInfo sci in sciA)
					{
						if (sci.Name == "Select")
						{
							selectInfo = sci;
							break;
						}
					}

					if (selectInfo != null)
					{
						rc = PerformSelectControlCommand(captureConfigHandle, selectInfo);
					}
				}
			}
			return rc;
		}

		/// <summary>
		/// Tries up to three routes in order: write a string item through the value pattern; find
		/// the list item by Index property or by case-insensitive Text and select it, confirmed by
		/// the combo box's value text; or invoke that item. When a route finishes, the configured
		/// command is rewritten so it is not repeated.
		/// </summary>
		private int PerformSelectControlCommand(IntPtr captureConfigHandle, ControlCommandInfo selectCommandInfo)
		{
			bool succeeded = false;
			bool finished = false;

			int returnCode = 0;
			try
			{
				// Only a string is written straight into the value. An int always goes through the
				// list items.
				if (itemToSelect is string)
				{
					try
					{
						IUIAutomationValuePattern valuePattern = GetValuePattern(false);
						if (valuePattern != null)
						{
							valuePattern.SetValue(itemToSelect.ToString());
							succeeded = true;
							finished = true;
						}
					}
					catch (InvalidOperationException)
					{
						// A failed write records an error but falls through to the list-item
						// search. A later success replaces this code.
						returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
					}
					catch (Exception)
					{
						returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
					}
				}

				if (!succeeded && itemToSelect != null)
				{
					UIAListItem itemToSelectListItem = null;
					// find the item to select
					foreach (UIAElement childUIAElement in childControls)
					{
						UIAListItem listItem = childUIAElement as UIAListItem;
						if (listItem != null)
						{
							if (itemToSelect is int)
							{
								// find the item to select by index
								int itemIndex = -1;
								var indexProperty = listItem.GetProperty("Index");
								if (indexProperty != null)
								{
									if ((int.TryParse(indexProperty.PropertyValue.ToString(), out itemIndex)) &&
										(itemIndex == (int)itemToSelect))
									{
										itemToSelectListItem = listItem;
										break;
									}
								}
							}
							else
							{
								// find the item to select by string
								var textProperty = listItem.GetProperty("Text");
								if (textProperty != null)
								{
									// The text match ignores case, so "apple" selects an item
									// whose text is "Apple".
									if (string.Compare(textProperty.PropertyValue.ToString(), itemToSelect.ToString(), true) == 0)
									{
										itemToSelectListItem = listItem;
										break;
									}
								}
							}
						}
					}

					if (itemToSelectListItem != null)
					{
						// See who supports SelectionItemPattern and use it, or InvokePattern
						IUIAutomationSelectionItemPattern selectionItemPattern = GetSelectionItemPattern(itemToSelectListItem.ElementInfo.AutomationElement, false);
						try
						{
							if (selectionItemPattern != null)
							{
								selectionItemPattern.Select();

								// make sure the item got selected
								var valuePattern = GetValuePattern(false);
								if (valuePattern != null)
								{
									string editboxText = valuePattern.CurrentValue;
									// make sure the text got filled in with the item we tried to select
									var textProperty = itemToSelectListItem.GetProperty("Text");
									// Select counts as done only if the combo box now shows the
									// item's text, ignoring case. An empty text or a mismatch
									// falls through to Invoke.
									if (!string.IsNullOrEmpty(editboxText) && textProperty != null &&
														string.Compare(editboxText, textProperty.PropertyValue.ToString(), true) == 0)
									{
										succeeded = true;
										finished = true;
									}
								}
							}
						}
						catch (InvalidOperationException)
						{
							returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
						}
						catch (Exception)
						{
							returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
						}
						if (!succeeded)
						{
							// Invoke is tried whenever the selection route did not succeed,
							// including when there was no selection-item pattern.
							var invokePattern = GetInvokePattern(itemToSelectListItem.ElementInfo.AutomationElement, false);
							if (invokePattern != null)
							{
								try
								{
									invokePattern.Invoke();
									succeeded = true;
									finished = true;
								}
								catch (InvalidOperationException)
								{
									returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
								}
								catch (Exception)
								{
									returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
								}
							}
						}
					}
				}
			}
			catch (COMException)
			{
				returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
			}
			catch (NullReferenceException)
			{
				returnCode = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
			}

			if (finished)
			{
				// A finished select rewrites the Select command in the configuration as NoOp, and
				// the method returns the do-not-process code.
				CaptureConfiguration.UpdateControlCommand(captureConfigHandle, selectCommandInfo, "NoOp", selectCommandInfo.Name, "STRING");
				returnCode = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
			}

			return returnCode;
		}
	}
}
