/*
 * Captures a native menu (context, menu bar or system menu) as a control with one child per menu
 * item and a set of descriptive properties. The constructor fixes the menu type and, for
 * non-context types, suffixes the control ID. CollectInformation then reads menu stats and items
 * through NativeUtils, moves any trailing MDI minimize, restore and close items out of the
 * children into properties, and records focus. SetSubmenu works on the children collected there,
 * so it has an effect only after CollectInformation has added items.
 */
using System;
using System.Runtime.InteropServices;

namespace Capture.DNET2
{
	[ComVisible(false)]
	public class CaptureWinAPIMenu : CaptureWinAPIControl
	{
		private bool containsFocus;
		/// <summary>
		/// Fixed at construction; selects the native menu id, the type string and which properties
		/// CollectInformation adds.
		/// </summary>
		private CaptureWinAPIMenu.MenuType captureMenuType;

		public CaptureWinAPIMenu(WindowHandleInfo containerWindowHandleInfo, CaptureWinAPIMenu.MenuType menuType) : base(containerWindowHandleInfo, "Menu")
		{
			this.captureMenuType = menuType;
			if (this.captureMenuType != CaptureWinAPIMenu.MenuType.CONTEXT)
			{
				// Enum ToString yields the member name, so a base ID of "X" becomes "X:MENUBAR" or
				// "X:SYSTEM"; context menus keep the base ID.
				base.controlID = base.controlID + ":" + this.captureMenuType.ToString();
			}
		}

		public bool ContainsFocus
		{
			get
			{
				return this.containsFocus;
			}
		}

		/// <summary>
		/// Gives the submenu ID to the first focused CapturedMenuItem among the children and stops;
		/// if no child is focused, nothing changes.
		/// </summary>
		public void SetSubmenu(string submenuControlId)
		{
			foreach (CaptureElement captureElement in base.childControls)
			{
				CapturedMenuItem capturedMenuItem = captureElement as CapturedMenuItem;
				if (capturedMenuItem != null && capturedMenuItem.Focused)
				{
					capturedMenuItem.SubmenuControlId = submenuControlId;
					return;
				}
			}
		}

		/// <summary>
		/// Yields "ContextMenu", "MenuBarMenu" or "SystemMenu".
		/// </summary>
		public override string GetSubType()
		{
			return this.GetMenuTypeString() + "Menu";
		}

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int ret = base.CollectInformation(captureConfigHandle);
			if (ret == 0)
			{
				CaptureWinAPIMenu.MenuType menuType = this.captureMenuType;
				bool isContextMenu = menuType == CaptureWinAPIMenu.MenuType.CONTEXT;
				// The field read by ContainsFocus; the stats call below fills it through its out
				// argument, queried with item index 0.
				this.containsFocus = false;
				bool visible = false;
				System.Drawing.Rectangle menuRect = System.Drawing.Rectangle.Empty;
				bool menuIsMDI = false;
				IntPtr menuHandle = IntPtr.Zero;
				bool menuBarStatsRetrieved = NativeUtils.GetMenuBarOrMenuItemStats(base.windowHandleInfo.WindowHandle, CaptureWinAPIMenu.WindowsMenuIdFromMenuType(menuType), 0U, out menuRect, out menuIsMDI, out this.containsFocus, out menuHandle);
				// Context menus judge visibility from the window's own visibility flag and screen
				// rectangle; other types need the returned menu rectangle to have positive width
				// and height.
				if (menuType == CaptureWinAPIMenu.MenuType.CONTEXT)
				{
					if (base.windowHandleInfo.IsVisible)
					{
						System.Drawing.Rectangle screenRelativeCoordinates = base.windowHandleInfo.ScreenRelativeCoordinates;
						if (screenRelativeCoordinates.Width > 0)
						{
							screenRelativeCoordinates = base.windowHandleInfo.ScreenRelativeCoordinates;
							visible = screenRelativeCoordinates.Height > 0;
						}
					}
				}
				else if (menuRect.Width > 0)
				{
					visible = menuRect.Height > 0;
				}
				bool enabled = base.windowHandleInfo.Enabled;
				bool hasMinimizeButton = false;
				bool hasRestoreButton = false;
				bool hasCloseButton = false;
				bool minimizeEnabled = false;
				bool restoreEnabled = false;
				bool closeEnabled = false;
				System.Drawing.Rectangle minimizeRect = System.Drawing.Rectangle.Empty;
				System.Drawing.Rectangle restoreRect = System.Drawing.Rectangle.Empty;
				System.Drawing.Rectangle closeRect = System.Drawing.Rectangle.Empty;
				if (menuBarStatsRetrieved)
				{
					int menuItemCount = NativeUtils.GetMenuItemCount(menuHandle);
					// A negative item count skips item capture entirely, leaving no children and
					// no MDI button data.
					if (0 <= menuItemCount)
					{
						int mdiButtonCount = 0;
						// MDI buttons are looked for only on a menu bar with at least three items,
						// matching the three buttons taken off the end below.
						bool checkMdiButtons = 3 <= menuItemCount && menuType == CaptureWinAPIMenu.MenuType.MENUBAR;
						for (uint itemIndex = 0U; itemIndex < (uint)menuItemCount; itemIndex++)
						{
							bool isMdiButton;
							CapturedMenuItem capturedMenuItem = NativeUtils.CaptureNativeMenuItem(base.windowHandleInfo.WindowHandle, menuHandle, CaptureWinAPIMenu.WindowsMenuIdFromMenuType(menuType), base.ControlID, itemIndex, menuItemCount, checkMdiButtons, out isMdiButton);
							// Items returned as null are skipped and not counted.
							if (capturedMenuItem != null)
							{
								if (isMdiButton)
								{
									mdiButtonCount++;
								}
								base.AddChildControl(capturedMenuItem);
							}
						}
						// With three or more MDI buttons counted, the last three children are read
						// as minimize, restore and close, in that order, then removed so they
						// appear only as MDI properties; for example 8 children with 3 buttons
						// leave 5 menu items.
						if (3 <= mdiButtonCount)
						{
							CapturedMenuItem closeItem = (CapturedMenuItem)base.childControls[base.childControls.Count - 1];
							CapturedMenuItem restoreItem = (CapturedMenuItem)base.childControls[base.childControls.Count - 2];
							CapturedMenuItem minimizeItem = (CapturedMenuItem)base.childControls[base.childControls.Count - 3];
							hasMinimizeButton = true;
							hasRestoreButton = true;
							hasCloseButton = true;
							minimizeEnabled = minimizeItem.Enabled;
							restoreEnabled = restoreItem.Enabled;
							closeEnabled = closeItem.Enabled;
							minimizeRect = minimizeItem.ItemRect;
							restoreRect = restoreItem.ItemRect;
							closeRect = closeItem.ItemRect;
							base.childControls.RemoveRange(base.childControls.Count - 3, 3);
						}
					}
				}
				base.AddProperty("Subtype", false, this.GetSubType());
				// Visible follows the menu dimensions read above; Transient follows
				// isContextMenu, so it is true only for context menus.
				base.AddProperty("Visible", false, visible);
				base.AddProperty("Enabled", false, enabled);
				base.AddProperty("Transient", false, isContextMenu);
				base.AddProperty("Focused", false, this.containsFocus);
				// Both the screen and client rectangle properties carry the same menu rectangle.
				base.AddProperty("Screen Relative Rectangle", false, menuRect);
				base.AddProperty("Screen Relative Client Rectangle", false, menuRect);
				base.AddProperty("Horizontal Scroll Bar Visible", true, false);
				base.AddProperty("Vertical Scroll Bar Visible", true, false);
				base.AddProperty("Menu Type", false, this.GetMenuTypeString());
				base.AddProperty("Drawn In Client Area", true, false);
				base.AddProperty("Tabs Allowed", true, false);
				// MDI properties appear only for menu bars; each button's enabled flag and
				// rectangle are added only when that button was found.
				if (menuType == CaptureWinAPIMenu.MenuType.MENUBAR)
				{
					base.AddProperty("MDI Has Minimize Button", true, hasMinimizeButton);
					if (hasMinimizeButton)
					{
						base.AddProperty("MDI Minimize Button Enabled", true, minimizeEnabled);
						base.AddProperty("MDI Minimize Button Rectangle", true, minimizeRect);
					}
					base.AddProperty("MDI Has Restore Button", true, hasRestoreButton);
					if (hasRestoreButton)
					{
						base.AddProperty("MDI Restore Button Enabled", true, restoreEnabled);
						base.AddProperty("MDI Restore Button Rectangle", true, restoreRect);
					}
					base.AddProperty("MDI Has Close Button", true, hasCloseButton);
					if (hasCloseButton)
					{
						base.AddProperty("MDI Close Button Enabled", true, closeEnabled);
						base.AddProperty("MDI Close Button Rectangle", true, closeRect);
					}
				}
			}
			return ret;
		}

		private string GetMenuTypeString()
		{
			CaptureWinAPIMenu.MenuType menuType = this.captureMenuType;
			string result = "Context";
			if (menuType == CaptureWinAPIMenu.MenuType.MENUBAR)
			{
				result = "MenuBar";
			}
			else if (menuType == CaptureWinAPIMenu.MenuType.SYSTEM)
			{
				result = "System";
			}
			return result;
		}

		/// <summary>
		/// Maps the menu type to the id passed to the native stats and item calls: MENUBAR to -3,
		/// SYSTEM to -1, and CONTEXT or any other value to -4.
		/// </summary>
		private static int WindowsMenuIdFromMenuType(CaptureWinAPIMenu.MenuType menuType)
		{
			int result = -4;
			if (menuType == CaptureWinAPIMenu.MenuType.MENUBAR)
			{
				result = -3;
			}
			else if (menuType == CaptureWinAPIMenu.MenuType.SYSTEM)
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Declaration order gives CONTEXT the value 0, which is also the enum's default value.
		/// </summary>
		public enum MenuType
		{
			CONTEXT,
			MENUBAR,
			SYSTEM
		}
	}
}
