/*
 * Captures WPF menus. WPFMenuBase reports the Menu archetype, adds fixed menu properties once base
 * collection succeeds, and describes its items as WPFMenuItem with the MenuItem archetype. Each
 * subclass supplies the Menu Type value and the subtype, and WPFMenu supplies those for a menu
 * bar.
 */
using System;
using System.Windows.Controls;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// WPF Capture Menu.
    /// </summary>
    public abstract class WPFMenuBase : WPFItemsControl
    {
        /// <summary>
        /// GetMenuType feeds the Menu Type property, and GetMenuSubType is what GetSubType returns.
        /// </summary>
        protected abstract string GetMenuType();
        protected abstract string GetMenuSubType();

        public WPFMenuBase(WPFElementInfo elementInfo) : base(elementInfo, "Menu")
        {
        }

        public override string GetSubType()
        {
            return GetMenuSubType();
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int captureErrorCode = base.CollectInformation(captureConfigHandle);
            if(captureErrorCode == CaptureEvents.NO_ERROR)
            {
                string menuType = GetMenuType();
                // Only Menu Type varies by subclass; the remaining five properties are constants
                // regardless of the element's state.
                AddProperty("Menu Type", false, menuType);
                AddProperty("Tabs Allowed", false, true);
                AddProperty("Drawn In Client Area", false, true);
                AddProperty("MDI Has Close Button", true, false);
                AddProperty("MDI Has Minimize Button", true, false);
                AddProperty("MDI Has Restore Button", true, false);
            }

            return captureErrorCode;
        }

        protected override string GetItemArchetype()
        { 
            return "MenuItem";
        }

        protected override Type[] GetItemTypes()
        { 
            return new Type[] { typeof(WPFMenuItem) };
        }
    }

    public class WPFMenu : WPFMenuBase
    {
        public WPFMenu(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }

        protected override string GetMenuType()
        { 
            return "MenuBar";
        }

        protected override string GetMenuSubType()
        { 
            return "MenuBarMenu";
        }
    }
}
