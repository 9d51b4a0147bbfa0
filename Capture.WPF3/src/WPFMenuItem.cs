namespace Capture.WPF3 {
	using System;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using Capture.DNET11;

	/// <summary>
	/// A WPF Menu and its child items
	/// </summary>
	public class WPFMenuItem : WPFHeaderedItemsControl, IPopupOwner {
		// The chararacter that defines an acclerator
		private const char WPFMNEUMONICCHAR = '_';

		// Indicates that the MenuItem does have a Popup component that wasn't captured
		bool hasUncapturedPopup;
		// Indicates what kind of menu item is this one
		public string MenuItemType = string.Empty;

		/// <summary>
		/// Create the archetyped control using the element info
		/// </summary>
		/// <param name="elementInfo">Source element info</param>
		public WPFMenuItem(WPFElementInfo elementInfo)
			: base(elementInfo, "MenuItem") {
		}

		/// <summary>
		/// Collects the information that describes a control
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <returns>0 = ok; otherwise error</returns>
		public override int CollectInformation(nint captureConfigHandle) {
			int returnCode = base.CollectInformation(captureConfigHandle);
			if (returnCode == 0) {
				MenuItem menuItem = elementInfo.FrameworkElement as MenuItem;
				// Change the text (title) of the menu item, so the underscore mneumonic char is removed
				// Change __ to _
				// Change _t to t
				string text = GetSimplifiedMenuItemText(this.headerText);
				// Override the null Text with a more appropriate text for this control
				AddProperty("Text", false, text);

				// A menu item with children is a "Submenu" even when its header is a
				// FrameworkElement; "Command" is the fallback.
				MenuItemType = "Command";
				if (menuItem.HasItems) {
					MenuItemType = "Submenu";
				} else if (menuItem.HasHeader && (menuItem.Header is FrameworkElement)) {
					MenuItemType = "Control";
				}
				// Identify the submenu, if possible
				AddProperty("SubMenuControlId", true, string.Empty);
				// Is there a submenu window that is open
				nint submenuWindowHandle = GetVisibleSubmenuWindowHandle(menuItem);
				// A zero handle means no item of an open submenu lies in a visible window.
				if (submenuWindowHandle != IntPtr.Zero) {
					// Is that window captured?
					// Try to locate the submenu window to see if it was a captured item
					WPFPopup pe = CapturedInfo.Instance.GetCaptureElementFromHWND(submenuWindowHandle) as WPFPopup;
					if (pe != null) {
						returnCode = SetSubmenu(pe);
					} else {
						// No, remember that the submenu could be displayed, but wasn't captured
						hasUncapturedPopup = true;
					}
				}
				// Identify what type of submenu this is (expandable submenu item with children, a command item, or a control)
				AddProperty("MenuItem Type", false, MenuItemType);

				// If the menu item is checkable and checked, note that
				AddProperty("Checked", false, (menuItem.IsCheckable && menuItem.IsChecked));
			}
			return returnCode;
		}

		/// <summary>
		/// Do the filtering of the control model and properties after collection and before performing
		/// scripting actions.  This allows the details of the information to be simplified, or the 
		/// organization of the model to be reworked to facilitate control operations, or to create 
		/// "potential" or "what if" scenarios where the initial scripting actions discover the 
		/// "what if" values, e.g., initializing combobox items.
		/// </summary>
		/// <returns>0 = ok; otherwise error</returns>
		protected override int DoPostCollectFiltering() {
			// The code starts as OK so that skipping all filtering still reports success.
			int returnCode = Constants.CAPTUREERR_OK;
			// Don't filter if it has an uncaptured popup
			if (!hasUncapturedPopup) {
				// Let the ancestor do it's work first
				returnCode = base.DoPostCollectFiltering();
				if (returnCode == Constants.CAPTUREERR_OK) {
					// For a MenuItem, a submenu is often represented as a Popup within the menuitem, so get rid of it
					RemoveAllDescendantsByName(new string[] { "PART_Popup" }, false, 1);
					// Adopt the Label grandchildren
					AdoptGrandChildrenOfAllChildrenByArchetype("Label");
				}
			}
			return returnCode;
		}

		/// <summary>
		/// Return the "archetype name" for the Item archetype.
		/// </summary>
		/// <returns>The name</returns>
		protected override string GetItemArchetype() {
			return "MenuItem";
		}

		/// <summary>
		/// Gets the types of the items that are supported children
		/// </summary>
		/// <returns>The types</returns>
		protected override Type[] GetItemTypes() {
			return new Type[] { typeof(WPFMenuItem) };
		}

		/// <summary>
		/// Set the popup that was captured for this menu item (same as submenu)
		/// </summary>
		/// <param name="popup">The popup</param>
		/// <returns>0 = OK; != 0 is error</returns>
		public int SetPopup(WPFPopup popup) {
			// Filtering runs again after a popup arrives late, because the earlier pass may have
			// been skipped for an uncaptured popup.
			int returnCode = SetSubmenu(popup);
			if (returnCode == 0) {
				hasUncapturedPopup = false;
				returnCode = DoPostCollectFiltering();
			}
			return returnCode;
		}

		/// <summary>
		/// Get the window handle that holds the submenu of the menu item if there is one
		/// </summary>
		/// <param name="menuItem">A MenuItem</param>
		/// <returns>NULL if no visible submenu can be found; otherwise the window handle</returns>
		static nint GetVisibleSubmenuWindowHandle(MenuItem menuItem) {
			nint retHandle = IntPtr.Zero;
			// Without items, or with the submenu closed, zero is returned at once.
			if (menuItem.HasItems && menuItem.IsSubmenuOpen) {
				foreach (Object item in menuItem.Items) {
					HwndSource sourceWindow = null;
					// First, see if the item is itself a type of element derived from Visual3D or Visual that has a HwndSource
					if (item is DependencyObject) {
						// Items that are themselves dependency objects are looked up directly;
						// data items need their generated container.
						sourceWindow = PresentationSource.FromDependencyObject(item as DependencyObject) as HwndSource;
					} else {
						// Otherwise, try the ItemContainerGenerator approach (which will return null if the item should be wrapped in a Visual type object)
						if (menuItem.ItemContainerGenerator != null) {
							DependencyObject o = menuItem.ItemContainerGenerator.ContainerFromItem(item);
							if (o != null) {
								sourceWindow = PresentationSource.FromDependencyObject(o) as HwndSource;
							}
						}
					}
					// If it could be found, then test it to see if its visible - if so, return it
					if (sourceWindow != null && sourceWindow.Handle != IntPtr.Zero) {
						WindowHandleInfo whi = new WindowHandleInfo(sourceWindow.Handle);
						// The first item whose window is visible decides the result; later items
						// are not examined.
						if (whi.IsVisible) {
							retHandle = sourceWindow.Handle;
							break;
						}
					}
				}
			}
			return retHandle;
		}

		/// <summary>
		/// Set the submenu based on the captured popup underlying it
		/// </summary>
		/// <param name="popupElement">The popup underlying the submenu</param>
		/// <returns>0 = OK; != 0 is error</returns>
		int SetSubmenu(WPFPopup popupElement) {
			// If there is a menu, then add the child menu as child of the menu item
			int returnCode = 0;
			string submenuId = string.Empty;
			if (popupElement != null) {
				// Set the popup as a submenu - which will cause the popup to get removed and have its children adopted
				returnCode = popupElement.SetAsSubmenu(true);
				// now that it has been adopted, the controlID property is meaningful
				submenuId = popupElement.ControlID;
				// Simulate the focus events
				AddProperty("Focused", false, true);
			}
			// This is also called with a null popup and then records an empty submenu id.
			AddProperty("SubMenuControlId", true, submenuId);
			return returnCode;
		}

		/// <summary>
		/// Convert menu item text to the version that is operatable from a script.  Remove the mneumonics
		/// </summary>
		/// <param name="menuItemText">Menu item text</param>
		/// <returns>New value</returns>
		string GetSimplifiedMenuItemText(string menuItemText) {
			string returnText = menuItemText;
			// Text without the mnemonic char is returned unchanged and without copying.
			if (menuItemText.IndexOf(WPFMNEUMONICCHAR) != -1) {
				StringBuilder sb = new StringBuilder();
				int length = menuItemText.Length;
				for (int i = 0; i < length; i++) {
					char c = menuItemText[i];
					// Doubling gives one char and a lone char is dropped: "__Save _As" becomes
					// "_Save As", and a trailing "_" vanishes.
					if (c == WPFMNEUMONICCHAR) {
						char nc = (i + 1 < length) ? menuItemText[i + 1] : '\0';
						// A doubled mneumonic char stands for the character itself;
						// otherwise the mneumonic char is removed.
						if (nc == WPFMNEUMONICCHAR) {
							sb.Append(WPFMNEUMONICCHAR);
							// The index skips the second char of the pair so it is not read again
							// as a mnemonic.
							i++;
						}
					} else {
						sb.Append(c);
					}
				}
				returnText = sb.ToString();
			}
			return returnText;
		}
	}
}
