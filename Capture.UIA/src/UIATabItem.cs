/*
 * Captures a tab item, recording its text and selected state and working around tabs that report
 * no usable rectangle. A static cache keyed by control ID keeps each tab's last rectangle across
 * matching passes. The constructor substitutes a cached rectangle when its own has no area, then
 * stores its rectangle marked as referenced. Marking every entry unreferenced before a pass and
 * clearing the unreferenced ones after it therefore keeps only the tabs built in that pass.
 * DoPostCollectFiltering adopts labels inside the tab and sets aside children outside it, and
 * ReparentChildrenOutsideOfBounds later moves those children to another parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Capture.Interop;
using UIAutomationCore = Interop.UIAutomationClient;
using Capture.DNET11;

namespace Capture.UIA
{
    #region Helper Classes

    /// <summary>
    /// The UIA enabled version of Microsoft's .NET's TabItem control (Called a TabHeader in some setups)
    /// </summary>
    class UIATabItem : UIAElement
    {
        #region Members

        /// <summary>
        /// Stays false when the element offers no selection item pattern.
        /// </summary>
        public readonly bool IsSelected;
        private int index = -1;
        private List<UIAElement> childrenOutsideOfBounds = new List<UIAElement>();
        /// <summary>
        /// A cache entry: the stored rectangle plus a flag that MarkTabItemsInCacheAsUnreferenced
        /// clears and UpdateTabItemRectangleInCache sets again.
        /// </summary>
        class TabItemRectanglePair
        {
            public Boolean Referenced;
            public readonly Rectangle TabItemRectangle = Rectangle.Empty;

            public TabItemRectanglePair(Rectangle tabItemRectangle, Boolean referenced)
            {
                this.TabItemRectangle = tabItemRectangle;
                this.Referenced = referenced;
            }
        }
        /// <summary>
        /// Shared by every instance; entries leave only through ClearUnreferencedTabItemsFromCache.
        /// </summary>
        static Dictionary<String, TabItemRectanglePair> tabItemRectangleCache = new Dictionary<String, TabItemRectanglePair>();

        #endregion Members

        #region Initialization

        /// <summary>
        /// Creates a new UIATabItem
        /// </summary>
        /// <param name="elementInfo">Information about the UIA element to be encapsulated</param>
        public UIATabItem(UIAElementInfo elementInfo)
            : base(elementInfo, "TabItem")
        {
            UIAutomationCore.IUIAutomationSelectionItemPattern selectionItemPattern = this.GetSelectionItemPattern(true);
            if (selectionItemPattern != null)
            {
                this.IsSelected = selectionItemPattern.CachedIsSelected != 0;
            }

            // Some apps fail to provide a valid tab rectangle. We work around that by using cache info
            if (this.ScreenRelativeRectangle.Width <= 0 || this.ScreenRelativeRectangle.Height <= 0)
            {
                // A rectangle with zero or negative width or height, such as 0 by 20, is replaced
                // only when the cache holds one with positive width and height.
                Rectangle cachedRectangle = GetTabItemRectangleFromCache(this.controlID);
                if (cachedRectangle.Width > 0 && cachedRectangle.Height > 0)
                {
                    this.ScreenRelativeRectangle = cachedRectangle;
                }
            }

            // Tell the cache about all the active tabItemRectangles in this matching session
            UpdateTabItemRectangleInCache(this.controlID, this.ScreenRelativeRectangle);
        }

        #endregion Initialization

        #region Capture Methods

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ret = base.CollectInformation(captureConfigHandle);
            if (ret == 0)
            {
                string name = UIAName;

                AddProperty("Text", false, name);
                AddProperty("Selected", false, IsSelected);

                // Index starts at -1 and is written through its setter so that the Index property
                // appears as well.
                this.Index = -1;
            }
            return ret;
        }

        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int ret = base.DoPostCollectFiltering(captureConfigHandle);
            if (ret == 0)
            {
                // Fail safe - if we don't get a rectangle try to find a child with a rectangle to use as its rectangle
                if (this.ScreenRelativeRectangle.IsEmpty && this.childControls.Count > 0 && this.childControls[0] is UIAElement)
                {
                    // Only the first child is considered, and only when it is a UIAElement; the
                    // borrowed rectangle is also republished as Screen Relative Rectangle.
                    this.ScreenRelativeRectangle = (this.childControls[0] as UIAElement).ScreenRelativeRectangle;
                    this.AddProperty("Screen Relative Rectangle", false, this.ScreenRelativeRectangle);
                }

                // Collect the labels inside our bounds for adoption, and remember the children outside of them.
                List<UIAElement> untaggedLabelsInsideBoundsAndAdoptables = new List<UIAElement>();
                foreach (CaptureElement captureElement in this.childControls)
                {
                    UIAElement childElement = captureElement as UIAElement;
                    if (childElement != null)
                    {
                        // Rectangle.Contains requires the child to lie entirely inside the tab, so
                        // a child straddling the edge counts as outside.
                        if (this.ScreenRelativeRectangle.Contains(childElement.ScreenRelativeRectangle))
                        {
                            if (childElement.GetArchetype() == "Label")
                            {
                                untaggedLabelsInsideBoundsAndAdoptables.Add(childElement);
                            }
                        }
                        else
                        {
                            childrenOutsideOfBounds.Add(childElement);
                        }
                    }
                }

                // Adopt them!
                if (untaggedLabelsInsideBoundsAndAdoptables.Count > 0)
                {
                    foreach (UIAElement untaggedLabel in untaggedLabelsInsideBoundsAndAdoptables)
                    {
                        // Labels outside the bounds are not adopted; they are among the children
                        // kept for reparenting.
                        AdoptChildren(untaggedLabel);
                    }
                }
            }
            return ret;
        }

        // Workaround for tabs that have child elements outside of their bounding box
        public void ReparentChildrenOutsideOfBounds(UIAElement parentUIAElement)
        {
            // Each recorded child is removed from this tab's children and added to the given
            // parent.
            foreach (UIAElement childElement in this.childrenOutsideOfBounds)
            {
                this.childControls.Remove(childElement);
                parentUIAElement.AddChildControl(childElement);
            }
        }

        #endregion Capture Methods

        #region Instance Properties

        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
                this.RemoveProperty("Index");
                this.AddProperty("Index", false, this.index);
            }
        }

        #endregion Instance Properties

        #region Class Methods

        public static Rectangle GetTabItemRectangleFromCache(String controlId)
        {
            Rectangle tabItemRectangle = Rectangle.Empty;
            // Unknown IDs return Rectangle.Empty, whose zero size the constructor treats as
            // unusable.
            if (tabItemRectangleCache.ContainsKey(controlId))
            {
                tabItemRectangle = tabItemRectangleCache[controlId].TabItemRectangle;
            }
            return tabItemRectangle;
        }

        public static void UpdateTabItemRectangleInCache(String controlId, Rectangle tabItemRectangle)
        {
            // Always replaces the entry and marks it referenced, even when the rectangle is empty.
            tabItemRectangleCache[controlId] = new TabItemRectanglePair(tabItemRectangle, true);
        }

        public static void MarkTabItemsInCacheAsUnreferenced()
        {
            foreach (TabItemRectanglePair tabItemRectanglePair in tabItemRectangleCache.Values)
            {
                tabItemRectanglePair.Referenced = false;
            }
        }

        public static void ClearUnreferencedTabItemsFromCache()
        {
            // Keys are gathered first because removing entries while enumerating the dictionary
            // would throw InvalidOperationException.
            List<String> controlIdsToClear = new List<string>();
            foreach(KeyValuePair<String, TabItemRectanglePair> kvp in tabItemRectangleCache)
            {
                if (kvp.Value.Referenced == false)
                {
                    controlIdsToClear.Add(kvp.Key);
                }
            }

            foreach (String controlId in controlIdsToClear)
            {
                tabItemRectangleCache.Remove(controlId);
            }
        }
        #endregion Class Methods
    }

    #endregion Helper Classes
}
