using System;
using System.Collections.Generic;
using System.Drawing;


using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;


namespace Capture.UIA
{
    /// <summary>
    /// This type represents the structure-y <see cref="System.Windows.Forms.TreeView"/> that holds
    ///   <see cref="UIATreeItem"/>s. This is one of a select number of pattern based types that can
    ///   process, capture, and analyze details based on the gathered UIA properties and handle 
    ///   actions appropriately.
    /// </summary>
    internal class UIATree : UIAElement
    {
        /// <summary>
        /// A gap of one pixel is left between stacked rows. For example, a row ending at 120 puts
        /// the next one at 121.
        /// </summary>
        private const int PADDINGBETWEENITEMS = 1;

        /// <summary>
        /// This class represents a TreeView user control. This is one of a select number of 
        ///   <see cref="PatternType"/> based types that can be visited and captured in a most flexible way.
        ///   It is also responsible for capturing all of the tree's <see cref="UIATreeItem"/> elements,
        ///   too.
        /// </summary>
        /// <param name="elementInfo">This is information about the element the UIASnapshotGenerator
        ///   class gathered about this object through the class/namespace-model of the Microsoft .net
        ///   runtime.</param>
        public UIATree(UIAElementInfo elementInfo)
            : base(elementInfo, "Tree")
        {
            // Do a pre-check to see if the tree will think it has multiple 
            //   selections later when the static view in NamedObjectTemplates 
            //   is instantiated.
            IUIAutomationSelectionPattern selectionPattern = this.GetSelectionPattern(true);
            if (selectionPattern != null)
            {
                // The constructor runs before the field initializers would matter; these readonly
                // fields default to false when there is no selection pattern.
                isMultiSelect = selectionPattern.CachedCanSelectMultiple != 0;
                isSelectionRequired = selectionPattern.CachedIsSelectionRequired != 0;
            }
        }

        private readonly bool isMultiSelect;
        private readonly bool isSelectionRequired;

        /// <summary>
        /// This interface member is responsible for identifying important information about the <see cref="UIATree"/>
        ///   and its child elements so that they are coherent to the user with respect to their intention.
        /// Why do this: we want to find important children doing the rest of the capture, so having them around will just unnecessarily 
        ///   pollute the user's template with excess data that is useless for their use case.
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
                // Never changed here, so "Row Select" is always false.
                bool rowSelect = false;
                int numberOfAccessibleItems = 0;
                
                this.CaptureScrollBarsByScrollPatternAndUpdate();

                // See if the tree has to be flattened and flatten it. It will need to be flattened if it was
                //  captured in depth-first or random order fashion.

                // NOTE: We have to do this pre-flattened gathering in order to preserve the d**n tree structure to figure
                //   out exactly what vertical coordinates we need to stack the tree items into.
                List<UIATreeItem> treeItems = new List<UIATreeItem>();
                // Only the top-level items are copied before flattening, because flattening
                // inserts into childControls.
                foreach (CaptureElement child in childControls)
                {
                    UIATreeItem treeItem = child as UIATreeItem;
                    if (treeItem != null)
                    {
                        treeItems.Add(treeItem);
                    }
                }
                foreach (UIATreeItem treeItem in treeItems)
                {
                    treeItem.FlattenTreeItems(this);
                }

                // Now go through the total list of child elements and fix up the location rectangle
                //   for each tree item so that it has a contiguous
                //   list of silly-walk items that work for matching in the Web template.
                bool treeStarted = false;
                UIATreeItem previousTreeItem = null;

                // Iterate each child element and place them into the right scope for the UI.
                for (int iter = 0; iter < childControls.Count; iter++)
                {
                    UIATreeItem treeItem = childControls[iter] as UIATreeItem;
                    if (treeItem != null)
                    {
                        numberOfAccessibleItems++;

                        // Does the tree we're getting count rows as rectangles or something else?
                        // Well, if it works for the first one then let's continue to use it
                        // versus uselessly going down our list on each consecutive node.
                        if (treeStarted == false)
                        {
                            Rectangle childRect = treeItem.ScreenRelativeRectangle;
                            int middleLeft = childRect.Left + childRect.Width / 2;
                            int midHeight = childRect.Top + childRect.Height / 2;

                            if (this.ScreenRelativeRectangle.Contains(new Point(childRect.Left, midHeight)) ||
                                this.ScreenRelativeRectangle.Contains(new Point(middleLeft, midHeight)) ||
                                this.ScreenRelativeRectangle.Contains(new Point(childRect.Right, midHeight)))
                            {
                                treeStarted = true;
                            }
                        }

                        // ... but only update the location if it is valid to do so, which sometimes it isn't.
                        if (treeStarted)
                        {
                            // We need to figure out where to stack the tree items
                            //   vertically so when we do stack them they'll need to know
                            //   where to drop in the next one.
                            if (previousTreeItem != null)
                            {
                                // NOTE: We're in a pre-child expanded mode so expand the top and pass-through the rest; but width stays the same.
                                Rectangle newRect = new Rectangle(treeItem.ScreenRelativeRectangle.X,
                                                                  previousTreeItem.ScreenRelativeRectangle.Bottom + PADDINGBETWEENITEMS,
                                                                  treeItem.ScreenRelativeRectangle.Width,
                                                                  treeItem.ScreenRelativeRectangle.Height);
                                // Both keys and the field are updated so the properties and the
                                // rectangle agree.
                                treeItem.RemoveProperty("Screen Relative Rectangle");
                                treeItem.AddProperty(new CapturedProperty("Screen Relative Rectangle", 
                                                                          false, 
                                                                          newRect));
                                treeItem.RemoveProperty("Screen Relative Client Rectangle");
                                treeItem.AddProperty(new CapturedProperty("Screen Relative Client Rectangle", 
                                                                          false, 
                                                                          newRect));
                                // Updated so the next item stacks under this item's new bottom and
                                // not its old one.
                                treeItem.ScreenRelativeRectangle = newRect;
                            }
                            // Save off the item we just altered to it can be used in the next iteration.
                            previousTreeItem = treeItem;
                        }
                    }
                }

                // Add the number of accessible items to our tree node.
                AddProperty("Number of Accessible Items", false, numberOfAccessibleItems);
                AddProperty("Row Select", false, rowSelect);
                AddProperty("Multiple Selections", false, isMultiSelect);
                AddProperty("Select Causes Expand", false, isSelectionRequired);
            }
            return returnValue;
        }
    }
}
