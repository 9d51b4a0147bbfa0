/*
 * Builds capture records for several Win32 controls: header bars, menus, month calendar drop-downs
 * and tooltips. Each class extends CaptureWinAPIControl and overrides CollectInformation. Each
 * override first runs the base collection and adds its own child controls and properties only when
 * that call returns 0. It then hands back the base result unchanged. The header and menu classes
 * query native control state through NativeUtils and turn each item into a child control, while
 * the drop-down and tooltip classes add only their window text and a fixed transient flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

using Microsoft.Win32;
using System.Runtime.CompilerServices;



namespace Capture.DNET11
{
    [ComVisible(false)]
    public class CaptureWinAPIHeader : CaptureWinAPIControl
    {
        /// <summary>
        /// Window class name of the native header control; the flag constants below are bit masks
        /// tested against the window style in CollectInformation.
        /// </summary>
        public const string HEADERWINDOWCLASSNAME = "SysHeader32";
        const uint HDS_HORZ = 0x0000;
        const uint HDS_BUTTONS = 0x0002;
        const uint HDS_HOTTRACK = 0x0004;
        const uint HDS_HIDDEN = 0x0008;
        const uint HDS_DRAGDROP = 0x0040;
        const uint HDS_FULLDRAG = 0x0080;
        const uint HDS_FILTERBAR = 0x0100;
        const uint HDS_FLAT = 0x0200;
        const uint HDS_CHECKBOXES = 0x0400;
        const uint HDS_NOSIZING = 0x0800;
        const uint HDS_OVERFLOW = 0x1000;


        public CaptureWinAPIHeader(WindowHandleInfo windowHandleInfo)
            : base(windowHandleInfo, "GenericControl")
        {
        }


        /// <summary>
        /// Adds one CaptureListViewHeaderItem child per header item, then a property for the item
        /// count and one for each style flag. Nothing is added when the base collection fails.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ccResult = base.CollectInformation(captureConfigHandle);

            if (ccResult == 0)
            {
                uint headerControlStyle = this.windowHandleInfo.Style;

                // When the count is zero or negative the loop below does not run, and the count is
                // still reported as a property.
                int numItemsAvailable = NativeUtils.HeaderGetItemCount(this.windowHandleInfo.WindowHandle);

                for (int i = 0; i < numItemsAvailable; ++i)
                {
                    Rectangle itemRectangle = Rectangle.Empty;
                    NativeUtils.HeaderGetItemRectangle(this.windowHandleInfo.WindowHandle, i, ref itemRectangle);
                    // Shifts the item rectangle by the screen position of the header's client
                    // area. For example, an item at (10, 0) in a client area whose screen origin
                    // is (200, 150) ends up at (210, 150).
                    itemRectangle.Offset(this.windowHandleInfo.ScreenRelativeClientCoordinates.Left,
                        this.windowHandleInfo.ScreenRelativeClientCoordinates.Top);

                    string headerItemText = NativeUtils.HeaderGetItemText(this.windowHandleInfo.WindowHandle, i);

                    // Every item takes its visibility from the header window as a whole, not from
                    // its own rectangle, and keeps its index i as its position.
                    CaptureListViewHeaderItem item = new CaptureListViewHeaderItem(base.ControlID,
                        itemRectangle,
                        this.windowHandleInfo.IsVisible,
                        headerItemText,
                        i);

                    base.AddChildControl(item);
                }


                base.AddProperty("Number of Items", true, numItemsAvailable);
                base.AddProperty("StyleButtons", true, ((headerControlStyle & HDS_BUTTONS) == HDS_BUTTONS));
                base.AddProperty("StyleDragDrop", true, ((headerControlStyle & HDS_DRAGDROP) == HDS_DRAGDROP));
                base.AddProperty("StyleFilterBar", true, ((headerControlStyle & HDS_FILTERBAR) == HDS_FILTERBAR));
                base.AddProperty("StyleFlat", true, ((headerControlStyle & HDS_FLAT) == HDS_FLAT));
                base.AddProperty("StyleFullDrag", true, ((headerControlStyle & HDS_FULLDRAG) == HDS_FULLDRAG));
                base.AddProperty("StyleHidden", true, ((headerControlStyle & HDS_HIDDEN) == HDS_HIDDEN));
                // HDS_HORZ is zero, so a mask test like the others would always pass; the property
                // is written as true directly.
                base.AddProperty("StyleHorz", true, true);
                base.AddProperty("StyleHotTrack", true, ((headerControlStyle & HDS_HOTTRACK) == HDS_HOTTRACK));
            }

            return ccResult;
        }
    }

    [ComVisible(false)]
    public class CaptureWinAPIMenu : CaptureWinAPIControl
    {
        /// <summary>
        /// CONTEXT is 0, MENUBAR 1 and SYSTEM 2. The value picks the native menu id, the subtype
        /// text and whether MDI properties are reported.
        /// </summary>
        public enum MenuType
        {
            CONTEXT = 0,
            MENUBAR,
            SYSTEM
        }

        /// <summary>
        /// Remains false until CollectInformation runs, and is reset at the start of each run.
        /// </summary>
        bool containsFocus;
        MenuType captureMenuType;

        public CaptureWinAPIMenu(WindowHandleInfo containerWindowHandleInfo, MenuType menuType)
            :base(containerWindowHandleInfo, "Menu")
        {
            this.containsFocus = false;
            this.captureMenuType = menuType;
            // Menu bars and system menus get the enum name appended to the control id, so an id H
            // becomes H:MENUBAR or H:SYSTEM. A context menu keeps the base id unchanged.
            if (this.captureMenuType != MenuType.CONTEXT)
            {
                base.controlID = base.controlID + ":" + this.captureMenuType.ToString();
            }
        }


        public bool ContainsFocus
        {
            get { return containsFocus; }
        }



        /// <summary>
        /// Links the first focused menu item among the children to the given submenu id and stops
        /// there. If no child is focused, or children have not been collected yet, nothing changes,
        /// so call this after CollectInformation.
        /// </summary>
        public void SetSubmenu(string submenuControlId)
        {
            foreach (CaptureElement child in base.childControls)
            {
                CapturedMenuItem menuItem = child as CapturedMenuItem;
                if (menuItem != null && menuItem.Focused)
                {
                    menuItem.SubmenuControlId = submenuControlId;
                    break;
                }
            }
        }


        /// <summary>
        /// Yields "ContextMenu", "MenuBarMenu" or "SystemMenu".
        /// </summary>
        public override string GetSubType()
        {
            return GetMenuTypeString() + "Menu";
        }


        /// <summary>
        /// Reads the native menu for this menu type and adds each item as a child. On menu bars
        /// whose capture flags at least three title bar items, the last three children are treated
        /// as MDI minimize, restore and close buttons. They are removed from the children and
        /// reported as properties instead.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ccResult = base.CollectInformation(captureConfigHandle);
            if (ccResult == 0)
            {
                MenuType menuType = this.captureMenuType;

                bool isContextMenu = (menuType == MenuType.CONTEXT);

                // Reset before it is passed by reference, so a failed query cannot leave focus
                // from an earlier run.
                this.containsFocus = false;
                System.Drawing.Rectangle menuBarRectangle = Rectangle.Empty;
                bool menuIsMDI = false;
                IntPtr hMenu = IntPtr.Zero;
                // Fills the bar rectangle, MDI flag, focus state and menu handle in one native
                // call; the returned bool decides whether items are enumerated at all.
                bool menuBarStatsRetrieved = NativeUtils.GetMenuBarOrMenuItemStats(this.windowHandleInfo.WindowHandle,
                    WindowsMenuIdFromMenuType(menuType),
                    0,
                    ref menuBarRectangle,
                    ref menuIsMDI,
                    ref this.containsFocus,
                    ref hMenu);

                // A context menu is visible when its shown window has a size; a menu bar or system
                // menu when its bar rectangle has one.
                Rectangle visibleRectangle = menuBarRectangle;
                if (isContextMenu)
                {
                    visibleRectangle = this.windowHandleInfo.IsVisible ? this.windowHandleInfo.ScreenRelativeCoordinates : Rectangle.Empty;
                }
                bool visible = visibleRectangle.Width > 0 && visibleRectangle.Height > 0;

                bool isEnabled = this.windowHandleInfo.Enabled;

                bool isMDI = false;
                bool hasMDIRestoreButton = false;
                bool hasMDICloseButton = false;
                bool isMDIMinimizeButtonEnabled = false;
                bool isMDIRestoreButtonEnabled = false;
                bool isMDICloseButtonEnabled = false;
                Rectangle mdiMinimizeButtonRectangle = Rectangle.Empty;
                Rectangle mdiRestoreButtonRectangle = Rectangle.Empty;
                Rectangle mdiCloseButtonRectangle = Rectangle.Empty;



                // If the query fails, no children are added and every MDI value keeps its false or
                // empty default.
                if (menuBarStatsRetrieved)
                {
                    int numMenuItems = NativeUtils.GetMenuItemCount(hMenu);
                    if (numMenuItems >= 0)
                    {
                        int numTitleBarElements = 0;

                        // Passed to each item capture as a hint; it can only be true for menu bars
                        // with at least three items.
                        bool appearsToBeTitleBarMenus =
                            (numMenuItems >= 3) &&
                            (menuType == MenuType.MENUBAR);

                        for (int iMenu = 0; iMenu < numMenuItems; ++iMenu)
                        {
                            bool isTitleBarItem = false;

                            CapturedMenuItem item = NativeUtils.CaptureNativeMenuItem(this.windowHandleInfo.WindowHandle,
                                hMenu, WindowsMenuIdFromMenuType(menuType), base.ControlID, (uint)iMenu, numMenuItems,
                                appearsToBeTitleBarMenus, ref isTitleBarItem);

                            // Null items are skipped, so a child's position in the list need not
                            // match its native menu index.
                            if (item != null)
                            {
                                if (isTitleBarItem)
                                {
                                    numTitleBarElements++;
                                }

                                base.AddChildControl(item);
                            }
                        }

                        // Relies on the title bar items being the last three children, in
                        // minimize, restore, close order. For example, a bar with File, Edit and
                        // three title bar items gives five children: indices 2, 3 and 4 become the
                        // buttons, and RemoveRange leaves File and Edit.
                        if (numTitleBarElements >= 3)
                        {
                            CapturedMenuItem closeItem = (CapturedMenuItem)base.childControls[base.childControls.Count - 1];
                            CapturedMenuItem restoreItem = (CapturedMenuItem)base.childControls[base.childControls.Count - 2];
                            CapturedMenuItem minimizeItem = (CapturedMenuItem)base.childControls[base.childControls.Count - 3];
                            isMDI = true;
                            hasMDIRestoreButton = true;
                            hasMDICloseButton = true;
                            isMDIMinimizeButtonEnabled = minimizeItem.Enabled;
                            isMDIRestoreButtonEnabled = restoreItem.Enabled;
                            isMDICloseButtonEnabled = closeItem.Enabled;
                            mdiMinimizeButtonRectangle = minimizeItem.ItemRect;
                            mdiRestoreButtonRectangle = restoreItem.ItemRect;
                            mdiCloseButtonRectangle = closeItem.ItemRect;

                            base.childControls.RemoveRange(base.childControls.Count - 3, 3);
                        }
                    }
                }

                base.AddProperty("Subtype", false, GetSubType());
                // Only context menus are reported as transient. Menu bars and system menus report
                // false.
                base.AddProperty("Visible", false, visible);
                base.AddProperty("Enabled", false, isEnabled);
                base.AddProperty("Transient", false, isContextMenu);
                base.AddProperty("Focused", false, containsFocus);
                // Both rectangle properties use the bar rectangle from the native query, not the
                // window coordinates used above for context menu visibility.
                base.AddProperty("Screen Relative Rectangle", false, menuBarRectangle);
                base.AddProperty("Screen Relative Client Rectangle", false, menuBarRectangle);
                base.AddProperty("Horizontal Scroll Bar Visible", true, false);
                base.AddProperty("Vertical Scroll Bar Visible", true, false);

                base.AddProperty("Menu Type", false, GetMenuTypeString());
                base.AddProperty("Drawn In Client Area", true, false);
                base.AddProperty("Tabs Allowed", true, false);

                // MDI properties are written only for menu bars. The enabled state and rectangle
                // of each button appear only when that button was found.
                if (menuType == MenuType.MENUBAR)
                {
                    base.AddProperty("MDI Has Minimize Button", true, isMDI);
                    if (isMDI)
                    {
                        base.AddProperty("MDI Minimize Button Enabled", true, isMDIMinimizeButtonEnabled);
                        base.AddProperty("MDI Minimize Button Rectangle", true, mdiMinimizeButtonRectangle);
                    }
                    base.AddProperty("MDI Has Restore Button", true, hasMDIRestoreButton);
                    if (hasMDIRestoreButton)
                    {
                        base.AddProperty("MDI Restore Button Enabled", true, isMDIRestoreButtonEnabled);
                        base.AddProperty("MDI Restore Button Rectangle", true, mdiRestoreButtonRectangle);
                    }
                    base.AddProperty("MDI Has Close Button", true, hasMDICloseButton);
                    if (hasMDICloseButton)
                    {
                        base.AddProperty("MDI Close Button Enabled", true, isMDICloseButtonEnabled);
                        base.AddProperty("MDI Close Button Rectangle", true, mdiCloseButtonRectangle);
                    }    
                }
            }

            return ccResult;
        }


        /// <summary>
        /// Any value other than MENUBAR or SYSTEM falls through to "Context".
        /// </summary>
        private string GetMenuTypeString()
        {
            MenuType menuType = this.captureMenuType;
            string menuTypeString = "Context";
            if (menuType == MenuType.MENUBAR)
            {
                menuTypeString = "MenuBar";
            }
            else if (menuType == MenuType.SYSTEM)
            {
                menuTypeString = "System";
            }
            return menuTypeString;
        }


        /// <summary>
        /// Maps the menu type to the id passed to NativeUtils: -3 for a menu bar, -1 for a system
        /// menu, and -4 for a context menu or any other value.
        /// </summary>
        private static int WindowsMenuIdFromMenuType(MenuType menuType)
        {
            int windowsMenuID = -4;
            if (menuType == MenuType.MENUBAR)
            {
                windowsMenuID = -3;
            }
            else if (menuType == MenuType.SYSTEM)
            {
                windowsMenuID = -1;
            }
            return windowsMenuID;
        }

    }


    [ComVisible(false)]
    public class CaptureWinAPIMonthCalendarDropDown : CaptureWinAPIControl
    {
        public CaptureWinAPIMonthCalendarDropDown(WindowHandleInfo windowHandleInfo)
            : base(windowHandleInfo, "Window")
        {
        }


        /// <summary>
        /// On success, adds the window's text and marks the drop-down as transient; the flag is
        /// fixed and does not depend on window state.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ccResult = base.CollectInformation(captureConfigHandle);

            if (ccResult == 0)
            {
                string windowText = NativeUtils.WindowHandleGetText(this.windowHandleInfo.WindowHandle);

                base.AddProperty("Transient", false, true);
                base.AddProperty("Text", false, windowText);
            }

            return ccResult;
        }
    }

    [ComVisible(false)]
    public class CaptureWinAPIToolTip : CaptureWinAPIControl
    {
        public CaptureWinAPIToolTip(WindowHandleInfo windowHandleInfo)
            : base(windowHandleInfo, "Window")
        {
        }

        /// <summary>
        /// Same steps as the month calendar drop-down: after a successful base collection it
        /// reports the window text and a fixed Transient value of true.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ccResult = base.CollectInformation(captureConfigHandle);

            if (ccResult == 0)
            {
                string windowText = NativeUtils.WindowHandleGetText(this.windowHandleInfo.WindowHandle);

                base.AddProperty("Transient", false, true);
                base.AddProperty("Text", false, windowText);
            }

            return ccResult;
        }
    }
}
