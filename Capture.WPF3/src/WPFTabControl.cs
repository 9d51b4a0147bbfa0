namespace Capture.WPF3 {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using Capture.DNET11;

	/// <summary>
	/// A WPF TabControl
	/// </summary>
	public class WPFTabControl : WPFSelector {
		/// <summary>
		/// Create the archetyped control using the element info
		/// </summary>
		/// <param name="elementInfo">Source element info</param>
		public WPFTabControl(WPFElementInfo elementInfo)
			// Any TabControl archetype maps to TabBar
			: base(elementInfo, "TabBar") {
		}

		/// <summary>
		/// Collects the information that describes a control
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <returns>0 = ok; otherwise error</returns>
		public override int CollectInformation(nint captureConfigHandle) {
			// Delegate to the ancestor
			int returnCode = base.CollectInformation(captureConfigHandle);
			if (returnCode == Constants.CAPTUREERR_OK) {
				// Extract the tab control's information
				TabControl tabControl = elementInfo.FrameworkElement as TabControl;

				// The index is stored as returned, so -1 is recorded when no tab is selected.
				AddProperty("Selected Index", false, tabControl.SelectedIndex);
				AddProperty("Click Through", true, false);
				AddProperty("UseFabricatedAsProperty", true, "Tab List");

				// If the selectedItem has a Header, use it
				// otherwise, the Header is the empty string
				string selectedtItemText = string.Empty;
				if ((tabControl.SelectedItem is TabItem) && ((tabControl.SelectedItem as TabItem).HasHeader)) {
					object header = (tabControl.SelectedItem as TabItem).Header;
					if (header != null) {
						if (header is FrameworkElement) {
							// If the object is a framework element, then extract its text
							selectedtItemText = CalculateTextOfFrameworkElement(header as FrameworkElement);
						} else {
							// otherwise, just use the stringized value of the item
							selectedtItemText = header.ToString();
						}
					}
				}
				AddProperty("Text", false, selectedtItemText);
			}
			return returnCode;
		}

		/// <summary>
		/// Perform the control commands on the control to establish its state
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <returns>0 = ok; otherwise error</returns>
		public override int PerformControlCommands(nint captureConfigHandle) {
			int returnCode = base.PerformControlCommands(captureConfigHandle);
			if (returnCode == Constants.CAPTUREERR_OK) {
				// Handle specific control command types
				object commandValue = null;

				// Utilize the appropriate supported commands ("Select", "Text", "Index") based on the element
				base.AddSupportedControlCommand("Select");
				base.AddSupportedControlCommand("Text");
				base.AddSupportedControlCommand("Index");
				ArrayList arrayCommands = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
				if (arrayCommands.Count > 0) {
					// Order matters: a "Text" or "Index" entry must come before "Select" to supply
					// its value, and a later "NoOp" clears it.
					foreach (ControlCommandInfo commandInfo in arrayCommands) {
						if (commandInfo.Name == "Select") {
							// An int value selects by position and a string by header text; any
							// other value, including none, fails with ERROR_CCMD_SELECT_ARGS.
							if (commandValue is int) {
								int indexValue = (int)commandValue;
								returnCode = SelectTabItemByIndex(captureConfigHandle, commandInfo, indexValue);
							} else if (commandValue is string) {
								returnCode = SelectTabItemByText(captureConfigHandle, commandInfo, commandValue.ToString());
							} else {
								returnCode = ErrorCodes.ERROR_CCMD_SELECT_ARGS;
							}
							// Only the first "Select" is performed; later commands in the list are
							// ignored.
							break;
						} else if ((commandInfo.Name == "Text") || (commandInfo.Name == "Index")) {
							commandValue = commandInfo.Name == "Index" && Int32.TryParse(Convert.ToString(commandInfo.Value), out int index) ? (object)index : commandInfo.Value;
						} else if (commandInfo.Name == "NoOp") {
							commandValue = null;
						}
					}
				}
			}
			return returnCode;
		}

		/// <summary>
		/// Return the "archetype name" for the Item archetype.
		/// </summary>
		/// <returns>The name</returns>
		protected override string GetItemArchetype() {
			return "TabItem";
		}

		/// <summary>
		/// Gets the types of the items that are supported children
		/// </summary>
		/// <returns>The types</returns>
		protected override Type[] GetItemTypes() {
			return new Type[] { typeof(WPFTabItem) };
		}

		/// <summary>
		/// Select an item in the tab control by the text of the tab item.
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <param name="commandInfo">The command info that is the "Select" command that led to this method to be called.</param>
		/// <param name="textOfItemToSelect">The text value of the item to get.</param>
		/// <returns>0 = OK; other is an error</returns>
		int SelectTabItemByText(nint captureConfigHandle, ControlCommandInfo commandInfo, string textOfItemToSelect) {
			int returnCode = Constants.CAPTUREERR_OK;
			TabControl tabControl = this.ElementInfo.FrameworkElement as TabControl;
			// Enumerate the existing TabItems in the TabControl until it finds one with a matching [tab] Text value
			int itemIndexFound = -1;
			List<int> virtualizedItems = new List<int>();
			// The loop stops at the first nonzero code, and indices already in processedItems are
			// not captured again or tested for a match.
			for (int tabItemIndex = 0; tabItemIndex < tabControl.Items.Count && returnCode == 0; tabItemIndex++) {
				// Skip over any processed items
				if (!this.processedItems.ContainsKey(tabItemIndex)) {
					// Process the item
					WPFElement wpfItemFound = null;
					returnCode = this.CaptureItemByIndex(tabItemIndex, null /*captureConfigHandle already done*/, virtualizedItems, ref wpfItemFound);
					if (returnCode == Constants.CAPTUREERR_OK && wpfItemFound != null) {
						// Each newly captured item is cached, so a later search will not test it
						// again.
						processedItems.Add(tabItemIndex, wpfItemFound);
						// Now test this item to see if its the one we want
						if (this.MatchTabItemText(wpfItemFound as WPFTabItem, textOfItemToSelect)) {
							itemIndexFound = (wpfItemFound as WPFTabItem).Index;
							break;
						}
					}
				}
			}
			// If virtualized items were generated, undo that now
			WPFItemsControl.RemoveNonVirtualizedGeneratedItemContainers(virtualizedItems, tabControl);
			// A capture error and a missing match both end as ERROR_CCMD_SELECT_ARGS, so the capture error code is
			// replaced.
			if (returnCode == Constants.CAPTUREERR_OK && itemIndexFound != -1) {
				// Go to index position
				returnCode = SelectTabItemByIndex(captureConfigHandle, commandInfo, itemIndexFound);
			} else {
				returnCode = ErrorCodes.ERROR_CCMD_SELECT_ARGS;
			}
			return returnCode;
		}

		/// <summary>
		/// Select an item in the tab control by the index of the tab item.
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <param name="commandInfo">The command info that is the "Select" command that led to this method to be called.</param>
		/// <param name="indexToSelect">The index of the item to select.</param>
		/// <returns>0 = OK; other is an error</returns>
		int SelectTabItemByIndex(nint captureConfigHandle, ControlCommandInfo commandInfo, int indexToSelect) {
			int returnCode = Constants.CAPTUREERR_OK;
			try {
				TabControl tabControl = this.ElementInfo.FrameworkElement as TabControl;
				// An index outside the range of items fails with ERROR_CCMD_SELECT_ARGS and leaves the selection
				// unchanged.
				if (indexToSelect >= 0 && indexToSelect < tabControl.Items.Count) {
					tabControl.SelectedIndex = indexToSelect;
					// Indicate that the command was already performed
					CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", "Select", "STRING");
					// Success returns CONTROL_COMMAND_PUBLISHED, not zero, after the command has been rewritten to
					// "NoOp".
					returnCode = CaptureErrorCodes.CONTROL_COMMAND_PUBLISHED;
				} else {
					// Can't select item
					returnCode = ErrorCodes.ERROR_CCMD_SELECT_ARGS;
				}
			} catch (Exception) {
				// An exception while selecting reports ERROR_CCMD_SELECT_UNKNOWN.
				returnCode = ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
			}
			return returnCode;
		}

		/// <summary>
		/// Determines if a WPFTabItem has the same Text value as the provided text
		/// </summary>
		/// <param name="wpfTabItem">The Wrapped TabItem to consider.</param>
		/// <param name="textOfItemToSelect">The text to match (case free compare).</param>
		/// <returns>true indicates a match; false = not a match.</returns>
		bool MatchTabItemText(WPFTabItem wpfTabItem, string textOfItemToSelect) {
			bool matched = false;
			CapturedProperty textProperty = wpfTabItem.GetProperty("Text");
			// Only a single-valued Text property can match; a missing or multi-valued Text never
			// matches.
			if (textProperty != null && textProperty.PropertyValueType == CapturedProperty.ValueType.SingleValued) {
				// The compare ignores case, so "settings" matches a tab whose text is "Settings".
				matched = String.Compare(textOfItemToSelect, textProperty.PropertyValue.ToString(), true) == 0;
			}
			return matched;
		}
	}
}
