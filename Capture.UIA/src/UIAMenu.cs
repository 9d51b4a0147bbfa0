using System;
using System.Linq;
using Capture.DNET11;

namespace Capture.UIA
{
    //
    // Represents a control capturer for the "Menu" control.
    //
    //  -- UIA's patterns for menu are all off and useless. Menu is still an
    //     archetype that can't be used and should be converted to DropList regardless.
    //  -- Since Menu is usually disabled or removed outright when closed, it should
    //     not have nextStates set unless it is specified to have next states by the
    //     schema.
    //  -- If menu items are specified to be present when this menu is collected, the
    //     children of interest must be adopted from the second level. Adopt children of
    //     those children of interest by archetype until the desired archetype if found (recursively),
    //     then link the adopted children to the parent of those adopted that is not in the
    //     adopted archetype.
    //  -- This doesn't address handling duplication, when this element is captured
    //     it shouldn't be swallowed by a parent, rather adoption.
    internal class UIAMenu : UIAElement
    {
        public UIAMenu(UIAElementInfo elementInfo)
            : base(elementInfo, @"Menu")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.CollectInformation(captureConfigHandle);
            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
            {
                bool tabsAllowed = false;
                string menuSubtype = @"ContextMenu";
                string menuType = @"Context";
                // Menu bars are treated as MenuBarMenu with tabs allowed; everything else is a
                // context menu.
                if (this.ElementInfo.ControlType == (int)ControlType.MenuBar)
                {
                    tabsAllowed = true;
                    menuSubtype = @"MenuBarMenu";
                    menuType = @"MenuBar";

                    // Add MDI property type required by DotNetResolver::DotNetWindow to distinguish an MDI window from another, currently needed only on Simple children.
                    AddProperty("MDI Has Minimize Button", true, false);
                    AddProperty("MDI Has Restore Button", true, false);
                    AddProperty("MDI Has Close Button", true, false);
                }

                AddProperty("Subtype", false, menuSubtype);
                AddProperty("Menu Type", false, menuType);
                AddProperty("Tabs Allowed", false, tabsAllowed);
                AddProperty("Drawn In Client Area", false, true);
            }

            return nErrorCode;
        }
    }
}
