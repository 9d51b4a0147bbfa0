using System;
using System.Collections.Generic;
using System.Drawing;

using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;


namespace Capture.UIA
{
    /// <summary>
    /// This type represents the .net user control: <see cref="System.Windows.Forms.TabControl"/>.
    ///   It takes gathered UIA data and uses that to compare against the captured details
    ///   seen by the capture API on the hooked process executable.
    /// </summary>
    internal class UIATab : UIAElement
    {
        /// <summary>
        /// This is a container for capturing .net user controls of the TabControl/TabBar variety.
        /// </summary>
        /// <param name="elementInfo">UIA information about the pending element as the UIASnapshotGenerator
        ///   class knows it at this time. This is used to identify the element uniquely throughout the
        ///   capture session.</param>
        public UIATab(UIAElementInfo elementInfo)
            : base(elementInfo, "TabBar")
        {
        }

        /// <summary>
        /// This CollectInformation function is responsible for gathering the Tab control info from
        ///   the UIA tab control elements on the backend.  This is the override that is called from
        ///   <see cref="UIAElement.CollectInformation"/> for tabs.  This function guarantees that Tab
        ///   panel scroll buttons would be captured properly in the UIA info.
        ///   Then <see cref="DoPostCollectFiltering"/> is called to do the real internal population that
        ///   is relevant to the Named Object Template concept.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);
            if (returnValue == 0)
            {
                // Runs only after the base collection succeeds; scroll bars are captured through
                // the scroll pattern.
                CaptureScrollBarsByScrollPatternAndUpdate();
            }
            return returnValue;
        }

        /// <summary>
        /// This interface member is responsible for coelescing the important data from several tab item
        ///   elements.
        /// Why do this: Basically a Tab container (like the frame window in a tabbed browser (a Browser
        ///   Tab)) can only have one way to figure out what is selected and what the derived text name 
        ///   is. This decision logic will determine those important pieces.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error.</returns>
        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int returnValue = base.DoPostCollectFiltering(captureConfigHandle);
            if (returnValue == 0)
            {
                // Stays -1 and "Text" stays empty when no tab item reports itself as selected.
                int selectedIndex = -1;
                // Never changed here, so "Click Through" is always false.
                bool clickThrough = false;
                Rectangle tabItemArea = Rectangle.Empty;
                // Fabricate a name since we otherwise won't have one
                string name = "Tab List";

                string selectedItemText = String.Empty;
                int childIndex = 0;

                List<UIATabItem> childTabItems = new List<UIATabItem>();
                // Iterate this list of child controls to derive the index and text of the currently selected control.
                foreach (CaptureElement child in this.childControls)
                {
                    UIATabItem uiaChild = child as UIATabItem;
                    if (uiaChild != null)
                    {
                        childTabItems.Add(uiaChild);
                        // Counts tab items only, so other children between them do not shift the
                        // numbering.
                        uiaChild.Index = childIndex;
                        // Zero-size tabs still get an index but are left out of the item area, so
                        // a hidden tab does not stretch the union to the origin.
                        if (uiaChild.ScreenRelativeRectangle.Width > 0 &&
                            uiaChild.ScreenRelativeRectangle.Height > 0)
                        {
                            // Save off the enclosing rectangle for the tab items.
                            if (tabItemArea.IsEmpty)
                            {
                                tabItemArea = uiaChild.ScreenRelativeRectangle;
                            }
                            else
                            {
                                tabItemArea = Rectangle.Union(tabItemArea, uiaChild.ScreenRelativeRectangle);
                            }
                        }
                        // When several tabs report selected, the last one in child order wins.
                        if (uiaChild.IsSelected)
                        {
                            selectedItemText = uiaChild.UIAName;
                            selectedIndex = uiaChild.Index;
                        }
                        childIndex++;
                    }
                }

                // Reparenting runs in a second pass because it can change this.childControls,
                // which the loop above enumerates.
                foreach (UIATabItem tabItem in childTabItems)
                {
                    tabItem.ReparentChildrenOutsideOfBounds(this);
                }

                // Now save all the named object template properties into the UIAElement for this item.
                this.AddProperty("Selected Index", false, selectedIndex);
                this.AddProperty("Text", false, selectedItemText);
                this.AddProperty("Click Through", true, clickThrough);
                this.AddProperty("UseFabricatedAsProperty", true, name);
                this.AddProperty("Item Area Rectangle", false, tabItemArea);
            }
            return returnValue;
        }

    }
}
