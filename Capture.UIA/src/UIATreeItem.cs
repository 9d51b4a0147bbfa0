using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    /// <summary>
    /// This type represents the tree item elements found in a <see cref="UIATree"/>
    ///   container type. This is one of a select number of pattern based types that 
    ///   can process, capture, and analyze details based on the gathered UIA properties 
    ///   and handle actions appropriately.
    /// </summary>
    internal class UIATreeItem : UIAElement
    {
        /// <summary>
        /// These flags come from cached patterns in the constructor and stay false when the pattern
        /// is missing.
        /// </summary>
        private readonly bool isSelected = false;
        private readonly bool isExpanded = false;
        private readonly bool isCollapsed = false;
        private readonly bool hasChildren = false;
        private string itemPath = String.Empty;
        /// <summary>
        /// Holds the nested tree items so that UIATree can flatten them later, even after they are
        /// removed from childControls.
        /// </summary>
        private List<UIATreeItem> childrenTreeItems = new List<UIATreeItem>();

        /// <summary>
        /// This class represents a UIA tree element. It is responsible for gathering only those
        ///   properties that make a tree element have the meaning for the named object template
        ///   it belongs to. Look at the UIATree class for compositional details next.
        /// </summary>
        /// <param name="elementInfo">This is information about the element the UIASnapshotGenerator
        ///   class gathered about this object through the class/namespace-model of the Microsoft .net
        ///   runtime.</param>
        public UIATreeItem(UIAElementInfo elementInfo)
            : base(elementInfo, "TreeItem")
        {
            // Do a pre-check to see if the tree item will think it is selected later when
            //   the static view in NamedObjectTemplates is instantiated.
            IUIAutomationSelectionItemPattern selectionItemPattern = this.GetSelectionItemPattern(true);
            if (selectionItemPattern != null)
            {
                // Cached UIA BOOLs are ints, so any nonzero value means selected.
                isSelected = selectionItemPattern.CachedIsSelected != 0;
            }

            // Get the information about if the element is expanded or collapsed
            //   and stuff that data into well known properties the template can pick
            //   up (and hope that someone during templates matching time uses them).
            IUIAutomationExpandCollapsePattern expandCollapsePattern = this.GetExpandCollapsePattern(true);
            if (expandCollapsePattern != null)
            {
                ExpandCollapseState state = expandCollapsePattern.CachedExpandCollapseState;

                isExpanded = state == ExpandCollapseState.ExpandCollapseState_Expanded;
                // A leaf counts as collapsed, so its tree-item children get stripped in
                // DoPostCollectFiltering.
                isCollapsed = state == ExpandCollapseState.ExpandCollapseState_Collapsed ||
                              state == ExpandCollapseState.ExpandCollapseState_LeafNode;
                // Only a leaf reports no children; an expanded or collapsed node reports children
                // even if it has none loaded.
                hasChildren = state != ExpandCollapseState.ExpandCollapseState_LeafNode;
            }
        }

        /// <summary>
        /// This interface member is responsible for identifying important information and assembling it
        ///   coherently into the expanded or collapsed state of the tree.
        /// Why do this: a tree item has several child elements of which we are only interested in a few.
        ///   First we need to fetch the child details like the expander button and the text. Second, we
        ///   need to handle disclosing or hiding the follow-on nested tree items, and lastly we need to 
        ///   compact all that info into the current element so it makes coherent sense in a named
        ///   object template/query comparison environment.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error</returns>
        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            // Call the base to give the other modules and user-defined modules a chance to do
            //   their thing to a tree item.
            int returnValue = base.DoPostCollectFiltering(captureConfigHandle);
            // None of the properties below are added when the base filtering fails.
            if (returnValue == 0)
            {
                // Both rectangles fall back to Empty or to this item's own bounds when no
                // ExpanderButton or Header child is found.
                bool hasExpansionBox = false;
                Rectangle expansionRectangle = Rectangle.Empty;
                Rectangle textRectangle = this.ScreenRelativeRectangle;
                // The UIA name takes priority; text gathered from the children is used only when
                // the name is null or empty.
                string cleanTreeItemText = this.UIAName;
                StringBuilder rawTreeItemText = new StringBuilder();

                // Save off where the child items need to start so they can
                //   be moved into position.
                int childStartLocation = this.ScreenRelativeRectangle.Bottom;

                // ExpanderButton and Header children are collected here and adopted only after the
                // loop, because adopting changes childControls while foreach is still walking it.
                List<UIAElement> childWithCoercedProperties = new List<UIAElement>();

                // Iterate through the child controls, gathering the Rectangle for the expander
                //   button, the Rectangle for the Text of this item. If one of the child
                //   controls is a tree item then just put the raw text it would contribute
                //   into the rawTreeItemText for when we use it in the cleanTreeItemText.
                foreach (CaptureElement child in this.childControls)
                {
                    // The text branch below and the tree-item branch further down are separate
                    // checks, so one child can go through both.
                    UIAElement uiaChild = child as UIAElement;
                    if (uiaChild != null)
                    {
                        // This if-block is where we clean up the child details
                        //  and convert it into valuable UIAElemnent details.
                        if (uiaChild.AutomationId == "ExpanderButton")
                        {
                            expansionRectangle = uiaChild.ScreenRelativeRectangle;
                            // A zero-size expander rectangle is recorded, but it is not counted as
                            // an expansion box.
                            hasExpansionBox = expansionRectangle.Width > 0 && expansionRectangle.Height > 0;
                            childWithCoercedProperties.Add(uiaChild);
                        }
                        else if (uiaChild.AutomationId == "Header")
                        {
                            textRectangle = uiaChild.ScreenRelativeRectangle;
                            childWithCoercedProperties.Add(uiaChild);
                        }
                        // This if-block just gathers up the raw text that makes up this tree item
                        //   from the combined set of children. This ends up being used as
                        //   a backup if we can't hydrate any other property source with 
                        //   this data.
                        if (!(uiaChild is UIATreeItem)) // There is no need to put raw text of stuff that doesn't matter in.
                        {
                            CapturedProperty property = uiaChild.GetProperty("Text");
                            if ((property != null) && (property.PropertyValue != null))
                            {
                                // This is the raw non-expanded or collapsed text that makes
                                //   up a tree item.
                                rawTreeItemText.Append(property.PropertyValue.ToString());
                            }
                        }
                    }

                    // The rest of the if-block is responsible for locating and positioning
                    //   all child tree item type elements (like we might find inside of
                    //   an expanded tree node).
                    UIATreeItem uiaTreeItem = child as UIATreeItem;
                    // Holds only direct tree-item children; deeper levels stay in each child's own
                    // childrenTreeItems.
                    if (uiaTreeItem != null)
                    {
                        // Some of the Microsoft UIA providers don't work properly and they position the first node
                        //   wrong if it doesn't have any children.

                        // We save the location of the first located tree item child so we
                        //   can position all the tree items called out so they are
                        //   visual children on this tree item, themselves.
                        if (uiaTreeItem.ScreenRelativeRectangle.Top < childStartLocation)
                        {
                            // This is one of the first tree item children we have located
                            //   so it gives us a non-zero start location for placing
                            //   nested children.
                            childStartLocation = uiaTreeItem.ScreenRelativeRectangle.Top;
                        }

                        // Save-off all child tree nodes in case we need to flatten this
                        //   item's children outside of the scope of this tree item. IF
                        //   we did not save these off then we wouldn't be able to find
                        //   them on future round-trips for queries and the parent tree
                        //   container would never get to flatten these child items. Not doing this
                        //   flattening can cause problems with automation queries from the webs
                        //   where they would expect all nodes to be in a continuous list and not
                        //   nested.
                        childrenTreeItems.Add(uiaTreeItem);
                    }
                }

                // This little if-block is just in case we didn't attempt to populate
                //   the text field for this item with the tree item's text. So this
                //   is like the backup plan for tree item content hydration.
                if (string.IsNullOrEmpty(cleanTreeItemText))
                    cleanTreeItemText = rawTreeItemText.ToString();

                // This is pretty cool - we can automagically reposition the tree node
                //  bounding rectangle when it is expanded to encapsulate the total
                //  bounding rectangle and positions up the chain.
                if (isExpanded)
                {
                    // Resize the RECT of this guy.
                    this.ScreenRelativeRectangle = Rectangle.FromLTRB(this.ScreenRelativeRectangle.Left,
                                                                      this.ScreenRelativeRectangle.Top,
                                                                      this.ScreenRelativeRectangle.Right,
                                                                      childStartLocation);

                    // Update the UIAElementInfo values so that it'll get readjusted next time the UIA info is compared to the web info.
                    RemoveProperty("Screen Relative Rectangle");
                    // The client rectangle is replaced with the whole rectangle, so both keys hold
                    // the same value.
                    RemoveProperty("Screen Relative Client Rectangle");
                    AddProperty("Screen Relative Rectangle", false, ScreenRelativeRectangle);
                    AddProperty("Screen Relative Client Rectangle", false, ScreenRelativeRectangle);
                }

                // Do the adoption sometime after we've run through stuff 
                //   in the loop and after we setup the rectangle for the tree node
                //   when it gets expanded.
                foreach (UIAElement element in childWithCoercedProperties)
                {
                    // Runs after the resize so the adopted children are placed against the final
                    // rectangle.
                    this.AdoptChildren(element);
                }

                // This if-block is also serving as a backup content population
                //   strategy for tree items.
                if (string.IsNullOrEmpty(cleanTreeItemText))
                {
                    // Reached only when both the UIA name and the first pass produced no text. The
                    // builder is not cleared, so any text it holds is kept and added to again.
                    foreach (CaptureElement child in this.childControls)
                    {
                        UIAElement uiaChild = child as UIAElement;
                        if (uiaChild != null && !(uiaChild is UIATreeItem)) // There is no need to put raw text of stuff that doesn't matter in.
                        {
                            CapturedProperty property = uiaChild.GetProperty("Text");
                            if ((property != null) && (property.PropertyValue != null))
                            {
                                // This is the raw non-expanded or collapsed text that makes
                                //   up a tree item.
                                rawTreeItemText.Append(property.PropertyValue.ToString());
                            }
                        }
                    }

                    cleanTreeItemText = rawTreeItemText.ToString();
                }

                // This code will eliminate any child elements from "me" that are tree items.
                // Called out and separated so if the requirements for the UIATree type changes
                //   we can handle it, cleanly.
                if (this.isCollapsed)
                {
                    // A collapsed or leaf item drops its nested tree items, so FlattenTreeItems
                    // has nothing to move out of it.
                    foreach (UIATreeItem child in this.childrenTreeItems)
                    {
                        this.childControls.Remove(child);
                    }
                    this.childrenTreeItems.Clear();
                }    

                // Put together the item's path for later easy-disambiguation.
                this.ItemPath = EscapedTreeItemText(cleanTreeItemText);
                // Only direct children are prepended here; each child passes the same parent
                // prefix on to its own children.
                foreach (UIATreeItem child in this.childrenTreeItems)
                {
                    // This updates the entire path from the item all the way up
                    //   the chain. This way any child tree item has its entire
                    //   path without requiring an additional traversal afterwards.
                    child.PrependParentItemPath(this.ItemPath);
                }

                // Now save all the named object template properties into the UIAElement for this item.
                this.AddProperty("Text", false, cleanTreeItemText);
                // Passed true where the flat display properties are passed false; the meaning of
                // that flag is decided by AddProperty.
                this.AddProperty("Has Expansion Box", true, hasExpansionBox);
                this.AddProperty("Expansion Rectangle", true, expansionRectangle);
                this.AddProperty("Text Rectangle", true, textRectangle);
                this.AddProperty("Selected", false, isSelected);
                this.AddProperty("Expanded", false, isExpanded);
                this.AddProperty("Has Children", true, hasChildren);
                this.AddProperty("Line Rectangle", true, ScreenRelativeRectangle);
            }
            return returnValue;
        }

        /// <summary>
        /// This property represents the hierarchical path to this particular tree item from the
        ///   tree view's root level. This has been constructed by gathering the item's raw
        ///   text value to this point as it is contained by the parent tree container 
        ///   (<see cref="UIATree"/>). The container will call <see cref="PrependParentItemPath"/>
        ///   to move this node into proper relative positions.
        /// </summary>
        /// <example>
        ///   TV|item1\/item2|item3
        ///   This is how this should be formatted because the '\/' represents an item path
        ///     separator within a parent node and '|' is the standard tree item path entry
        ///     separator.
        ///   <seealso cref="EscapedTreeItemText"/>.
        /// </example>
        public string ItemPath
        {
            // Starts as String.Empty until DoPostCollectFiltering sets it.
            get { return this.itemPath; }
            set
            {
                // A null value is ignored, so the "Item Path" property always matches the stored
                // field.
                if (value != null)
                {
                    this.itemPath = value;
                    this.RemoveProperty("Item Path");
                    this.AddProperty("Item Path", false, this.itemPath);
                }
            }
        }

        /// <summary>
        /// This method is called to recurse through the hierarchy of tree item elements;
        ///   each time deleting the nested tree items (they are saved off of course) and
        ///   reparenting the current child tree items to the tree directly. when they
        ///   get reparented they also invoke <see cref="PrependParentItemPath"/> so
        ///   they will get GREATLY manipulated at that time.
        /// </summary>
        /// <param name="parentUIATree">This is the reparenting location for the child nodes
        ///   when we need to flatten them up (so, via queries from the web) or down 
        ///   (because we captured an out-of-order tree like MSAA sometimes provides).</param>
        public void FlattenTreeItems(UIATree parentUIATree)
        {
            // Inserts all direct children right after this item first, then recurses, so each
            // child's own children end up right after that child.
            if (this.childrenTreeItems.Count > 0)
            {
                // Skipped when the list is empty, so InsertRangeAfterChild never gets an empty
                // range.
                parentUIATree.InsertRangeAfterChild(this, this.childrenTreeItems);
            }

            // The recursion runs while the children are still in this item's childControls; they
            // are removed only afterwards.
            foreach (UIATreeItem child in this.childrenTreeItems)
            {
                child.FlattenTreeItems(parentUIATree);
            }

            foreach (UIATreeItem child in this.childrenTreeItems)
            {
                // Removed from this item but kept in childrenTreeItems, so a later flatten or path
                // update can still reach them.
                this.childControls.Remove(child);
            }
        }

        /// <summary>
        /// Call this method to prepend the parent's item path onto this one recursively working down
        ///   all child tree items when each child's item path is updated.
        /// </summary>
        /// <param name="parentItemPath">To prepend a set of item paths this variable should contain
        ///   a string that looks like:
        ///   TV|item1\/item2|item3
        ///   This is how this should be formatted because the '\/' represents an item path
        ///     separator within a parent node and '|' is the standard tree item path entry
        ///     separator.
        /// </param>
        protected void PrependParentItemPath(string parentItemPath)
        {
            // The prefix is joined with a bare '/', while '/' inside item text was escaped to
            // "\/". For example, parent "A" and child "b/c" give "A/b\/c".
            this.ItemPath = parentItemPath + "/" + this.ItemPath;
            foreach (UIATreeItem child in this.childrenTreeItems)
            {
                // The children get the parent prefix only; they are expected to already carry this
                // item's own path from its DoPostCollectFiltering.
                child.PrependParentItemPath(parentItemPath);
            }
        }

        /// <summary>
        /// This will escape the item path content so it'll be suitable for embedding into a path
        ///   parseable by the web template. This is done by escaping out the '\' item path
        ///   separator with another '\' character and putting on in front of a new like
        ///   character. This would happen on items whose contents already included '\' and/or
        ///   '/'. Then the '/' is escaped in a similar fashion.
        /// </summary>
        /// <param name="rawTreeItemText">The string to be parsed in order to escape the separators.</param>
        /// <returns>The string seen in the parameter with escaped-out separators for later parsing
        ///   purposes.</returns>
        private static string EscapedTreeItemText(string rawTreeItemText)
        {
            // Null or empty text gives an empty segment, so an unnamed item still adds a separator
            // to the path.
            string returnVal = string.Empty;
            if (!string.IsNullOrEmpty(rawTreeItemText))
            {
                // Backslashes must be doubled before '/' is escaped; in the other order the
                // backslash added before '/' would be doubled too. For example, "a\/b" becomes
                // "a\\\/b".
                returnVal = rawTreeItemText.Replace("\\", "\\\\"); // Replace '\' with '\\'
                returnVal = returnVal.Replace("/", "\\/");  // Replace '/' with '\/'
            }
            return returnVal;
        }
    }
}
