/*
 * Captures a Windows Forms TreeView and every node reachable through expanded parents as child
 * elements. Each node gets screen rectangles, a slash-separated path and, when check boxes are
 * shown, a check box child. CollectInformation lists the nodes in display order and estimates the
 * first node's screen top from TopNode and ItemHeight. It packs this into a TreeNodeCaptureState
 * shared by all CaptureTreeNode calls. That state's CurrentScreenRelativeTop advances node by
 * node, so nodes must be captured in list order for fallback rectangles to line up.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Summary description for CaptureTreeView.
    /// </summary>
    [ComVisible(false)]
    public class CaptureTreeView : CaptureControl
    {
        // ------------------
        // Member Constants
        // ------------------
        private const uint TVS_HASBUTTONS = 0x0001;
        /// <summary>
        /// These are window style bits of the native tree-view control, tested against the style
        /// read from the tree's handle. Each "Style ..." property is true when its bit is set.
        /// </summary>
        private const uint TVS_HASLINES = 0x0002;
        private const uint TVS_LINESATROOT = 0x0004;

        private const uint TVS_EDITLABELS = 0x0008;
        private const uint TVS_DISABLEDRAGDROP = 0x0010;
        private const uint TVS_SHOWSELALWAYS = 0x0020;
        private const uint TVS_RTLREADING = 0x0040;

        private const uint TVS_NOTOOLTIPS = 0x0080;
        private const uint TVS_CHECKBOXES = 0x0100;
        private const uint TVS_TRACKSELECT = 0x0200;
        private const uint TVS_SINGLEEXPAND = 0x0400;

        private const uint TVS_INFOTIP = 0x0800;
        private const uint TVS_FULLROWSELECT = 0x1000;
        private const uint TVS_NOSCROLL = 0x2000;
        private const uint TVS_NONEVENHEIGHT = 0x4000;

        private const uint TVS_NOHSCROLL = 0x8000;

        private const uint TVIF_TEXT = 0x0001;
        private const uint TVIF_IMAGE = 0x0002;
        private const uint TVIF_PARAM = 0x0004;
        private const uint TVIF_STATE = 0x0008;
        private const uint TVIF_HANDLE = 0x0010;
        private const uint TVIF_SELECTEDIMAGE = 0x0020;
        private const uint TVIF_CHILDREN = 0x0040;
        private const uint TVIF_INTEGRAL = 0x0080;

        private const uint TVIS_SELECTED = 0x0002;
        private const uint TVIS_CUT = 0x0004;
        private const uint TVIS_DROPHILITED = 0x0008;
        private const uint TVIS_BOLD = 0x0010;
        private const uint TVIS_EXPANDED = 0x0020;
        private const uint TVIS_EXPANDEDONCE = 0x0040;
        private const uint TVIS_EXPANDPARTIAL = 0x0080;
        private const uint TVIS_OVERLAYMASK = 0x0F00;
        private const uint TVIS_STATEIMAGEMASK = 0xF000;
        private const uint TVIS_USERMASK = 0xF000;

        // ------------------
        // Constructors
        // ------------------
        public CaptureTreeView(Control tree) : base(tree, "Tree")
        {
        }

        #region CaptureControl Members
        // ------------------
        // CaptureControl Members
        // ------------------
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int retVal = base.CollectInformation(captureConfigHandle);
            if (retVal == 0)
            {
                // When the control is not a TreeView, nothing beyond the base capture is added and
                // the base result is returned.
                TreeView treeView = this.control as TreeView;
                if (treeView != null)
                {
                    WindowHandleInfo winHInfo = new WindowHandleInfo(treeView.Handle);
                    // This is the raw native window style. TVS_SINGLEEXPAND is reported twice, as
                    // "Select Causes Expand" and as "Style Single Expand".
                    uint treeViewStyle = winHInfo.Style;

                    bool rowSelect = treeView.FullRowSelect;
                    bool selectCausesExpand = ((treeViewStyle & TVS_SINGLEEXPAND) == TVS_SINGLEEXPAND);

                    // First build a list of all the available items.
                    ArrayList availableTreeNodes = new ArrayList();
                    // This is a pre-order walk: a node is listed before its children, and children
                    // are listed only under expanded nodes. The result is the order in which rows
                    // appear, including rows scrolled out of view.
                    foreach (TreeNode node in treeView.Nodes)
                    {
                        CollectAvailableTreeNodes(node, availableTreeNodes);
                    }
                    int totalAccessibleNodes = availableTreeNodes.Count;

                    int itemHeight = treeView.ItemHeight;
                    // A negative ItemHeight is clamped to 0 before being used for row arithmetic.
                    if (itemHeight < 0) { itemHeight = 0; }

                    // Determine the offset from the top of the TreeView to the top of the
                    // TopTreeNode. From there, we can calculate each displayed TreeNode's 
                    // top location and line rectangle height from the TreeView.ItemHeight.
                    TreeNode topMostNode = treeView.TopNode;
                    int topNodeOffsetFromTop = 0;
                    // Counts the rows that precede TopNode in the list; if TopNode is null or not
                    // found, the count equals the list length. Example: TopNode third in the list
                    // gives 2.
                    foreach (TreeNode browseNode in availableTreeNodes)
                    {
                        if (browseNode == topMostNode)
                        {
                            break;
                        }
                        topNodeOffsetFromTop++;
                    }

                    Rectangle topNodeLineRectangle = Rectangle.Empty;
                    // The native row rectangle of TopNode is mapped to the screen when it can be
                    // read. Otherwise the tree's bounds are used, trimmed to one row's height.
                    if ((topMostNode != null) &&
                        NativeUtils.TreeViewGetItemRect(treeView.Handle, topMostNode.Handle, false, ref topNodeLineRectangle))
                    {
                        topNodeLineRectangle = treeView.RectangleToScreen(topNodeLineRectangle);
                    }
                    else
                    {
                        if (treeView.Parent != null)
                        {
                            topNodeLineRectangle = treeView.RectangleToScreen(treeView.Bounds);
                        }
                        else
                        {
                            topNodeLineRectangle = treeView.Bounds;
                        }
                        topNodeLineRectangle.Height = itemHeight;
                    }

                    // Projects the list's first row upward from TopNode as though scrolled-off
                    // rows were stacked above it. A top of 200, ItemHeight 16 and offset 2 give
                    // 168.
                    int firstVisibleTreeNodeScreenTop = topNodeLineRectangle.Top - (itemHeight * topNodeOffsetFromTop);

                    // That projected top seeds CurrentScreenRelativeTop, the running position for
                    // rows whose native rectangle cannot be fetched.
                    TreeNodeCaptureState state = new TreeNodeCaptureState(treeView,
                        firstVisibleTreeNodeScreenTop, itemHeight, treeViewStyle,
                        topNodeLineRectangle);


                    // Iterate through each Available TreeNode.
                    for (int index = 0; (index < totalAccessibleNodes) && (retVal == 0); index++)
                    {
                        TreeNode treeNode = (TreeNode)availableTreeNodes[index];

                        StringBuilder nodeControlId = new StringBuilder();
                        TreeNode tn = treeNode;
                        // Builds the ID from the node upward, each step inserting ":Index" at the
                        // front so the root's index ends up first. A node at index 2 under root
                        // index 0 gets the tree's control ID followed by ":0:2".
                        do
                        {
                            nodeControlId.Insert(0, String.Format(":{0}", tn.Index));
                            tn = tn.Parent;
                        } while (tn != null);
                        nodeControlId.Insert(0, controlID);

                        // Any nonzero result stops the loop and skips all summary properties
                        // below.
                        retVal = CaptureTreeNode(nodeControlId.ToString(),
                            treeNode, state, captureConfigHandle);
                    }

                    if (retVal == 0)
                    {
                        // This counts nodes under expanded parents, including rows scrolled out of
                        // view, not just the rows on screen.
                        this.AddProperty("Number of Accessible Items", false, totalAccessibleNodes);
                        this.AddProperty("Select Causes Expand", false, selectCausesExpand);
                        this.AddProperty("Row Select", false, rowSelect);
                        this.AddProperty("Style Check Boxes", true, ((treeViewStyle & TVS_CHECKBOXES) == TVS_CHECKBOXES));
                        this.AddProperty("Style Disable Drag Drop", true, ((treeViewStyle & TVS_DISABLEDRAGDROP) == TVS_DISABLEDRAGDROP));
                        this.AddProperty("Style Edit Labels", true, ((treeViewStyle & TVS_EDITLABELS) == TVS_EDITLABELS));
                        this.AddProperty("Style Full Row Select", true, ((treeViewStyle & TVS_FULLROWSELECT) == TVS_FULLROWSELECT));
                        this.AddProperty("Style Has Buttons", true, ((treeViewStyle & TVS_HASBUTTONS) == TVS_HASBUTTONS));
                        this.AddProperty("Style Has Lines", true, ((treeViewStyle & TVS_HASLINES) == TVS_HASLINES));
                        this.AddProperty("Style Info Tip", true, ((treeViewStyle & TVS_INFOTIP) == TVS_INFOTIP));
                        this.AddProperty("Style Lines At Root", true, ((treeViewStyle & TVS_LINESATROOT) == TVS_LINESATROOT));
                        this.AddProperty("Style No HScroll", true, ((treeViewStyle & TVS_NOHSCROLL) == TVS_NOHSCROLL));
                        this.AddProperty("Style Non Even Height", true, ((treeViewStyle & TVS_NONEVENHEIGHT) == TVS_NONEVENHEIGHT));
                        this.AddProperty("Style No Scroll", true, ((treeViewStyle & TVS_NOSCROLL) == TVS_NOSCROLL));
                        this.AddProperty("Style No Tooltips", true, ((treeViewStyle & TVS_NOTOOLTIPS) == TVS_NOTOOLTIPS));
                        this.AddProperty("Style RTL Reading", true, ((treeViewStyle & TVS_RTLREADING) == TVS_RTLREADING));
                        this.AddProperty("Style Show Sel Always", true, ((treeViewStyle & TVS_SHOWSELALWAYS) == TVS_SHOWSELALWAYS));
                        this.AddProperty("Style Single Expand", true, ((treeViewStyle & TVS_SINGLEEXPAND) == TVS_SINGLEEXPAND));
                        this.AddProperty("Style Track Select", true, ((treeViewStyle & TVS_TRACKSELECT) == TVS_TRACKSELECT));
                    }
                }
            }

            return retVal;
        }

        // ------------------
        // CollectAvailableTreeNodes  (recursive method)
        // ------------------
        private static void CollectAvailableTreeNodes(TreeNode treeNode,
            ArrayList availableTreeNodes)
        {
            // A null node adds nothing. Nodes are appended to the caller's list, which is shared
            // across the whole recursion.
            if (treeNode != null)
            {
                availableTreeNodes.Add(treeNode);
                if (treeNode.IsExpanded && (treeNode.Nodes.Count > 0))
                {
                    foreach (TreeNode childNode in treeNode.Nodes)
                    {
                        CollectAvailableTreeNodes(childNode, availableTreeNodes);
                    }
                }
            }
        }

        // ------------------
        // CaptureTreeNode
        // ------------------
        private int CaptureTreeNode(string nodeControlId,
            TreeNode treeNode, TreeNodeCaptureState state,
            IntPtr captureConfigHandle)
        {
            int retVal = 0;
            string text = treeNode.Text;
            string path = string.Empty;
            bool selected = treeNode.IsSelected;
            bool expanded = treeNode.IsExpanded;
            bool hasChildren = treeNode.Nodes.Count > 0;
            bool hasExpansionBox = false;

            Rectangle lineRectangle = Rectangle.Empty;
            Rectangle expansionBoxRectangle = Rectangle.Empty;
            Rectangle textRectangle = Rectangle.Empty;
            // The call with false fills the whole-row rectangle; only if it succeeds does the call
            // with true fill the text-only rectangle. Both results are mapped to screen
            // coordinates, and textRectangle stays empty if either call fails.
            if (NativeUtils.TreeViewGetItemRect(state.TreeView.Handle,
                treeNode.Handle, false, ref lineRectangle))
            {
                // A fetched row resets the running top to its bottom, so a later unreadable row is
                // placed directly below it. Otherwise the row is synthesized one ItemHeight tall
                // at the running top, using the left and right edges of the first visible row. The
                // running top then moves down one row, for example from 168 to 184 with ItemHeight
                // 16.
                lineRectangle = state.TreeView.RectangleToScreen(lineRectangle);
                if (NativeUtils.TreeViewGetItemRect(state.TreeView.Handle,
                    treeNode.Handle, true, ref textRectangle))
                {
                    textRectangle = state.TreeView.RectangleToScreen(textRectangle);
                }
                // Unlike the Treeview, the expand box is not returned via the 
                // TVM_GETITEMRECT message, and the TreeView does not seem to expose 
                // a parallel API to retrieve the expand box locations. The code below 
                // makes a good-faith attempt to |guesstimate| those locations and will be
                // approximately correct, unless the application is using specialized layouts 
                // and/or Windows Classic display properties.

                state.CurrentScreenRelativeTop = lineRectangle.Bottom;
            }
            else
            {
                // Otherwise fallback to the preexisting window encompassing the TreeView itself.
                lineRectangle = Rectangle.FromLTRB(state.FirstVisibleTreeNodeLineRectangle.Left,
                    state.CurrentScreenRelativeTop,
                    state.FirstVisibleTreeNodeLineRectangle.Right,
                    state.CurrentScreenRelativeTop + (state.ItemHeight));

                // Move the Screen-relative top down the Height.
                state.CurrentScreenRelativeTop += state.ItemHeight;
            }


            int nodeImageWidth = 0;
            int nodeStateImageWidth = 0;
            int imageIndex = 0;
            int selectedImageIndex = 0;
            int stateImageIndex = 0;
            // Widths come from the image actually shown: the selected image when the node is
            // selected, otherwise the normal one, plus the state image. Both widths stay 0 if the
            // indices cannot be read.
            if (NativeUtils.TreeViewGetItemImageIndices(state.TreeView.Handle, treeNode.Handle,
                ref imageIndex, ref selectedImageIndex, ref stateImageIndex))
            {
                int currentImageIndex = imageIndex;
                if (selected)
                {
                    currentImageIndex = selectedImageIndex;
                }
                nodeImageWidth = NativeUtils.ImageListGetImageWidth(state.NormalImageListHandle, currentImageIndex);
                nodeStateImageWidth = NativeUtils.ImageListGetImageWidth(state.StateImageListHandle, stateImageIndex);
            }

            // Backslashes are doubled before "/" becomes "\/", so the added backslash is not
            // doubled again. Parent "a/b" with child "c\d" gives the path "a\/b/c\\d".
            string escapedText = text.Replace("\\", "\\\\");
            escapedText = escapedText.Replace("/", "\\/");
            path = escapedText;
            TreeNode nextTreeNode = treeNode.Parent;
            // Walks up to the root, prepending each ancestor's escaped text and a "/" separator,
            // so the path reads from the root down.
            while (nextTreeNode != null)
            {
                string escapedNextItemText = nextTreeNode.Text;
                escapedNextItemText = escapedNextItemText.Replace("\\", "\\\\");
                escapedNextItemText = escapedNextItemText.Replace("/", "\\/");
                path = escapedNextItemText + "/" + path;
                nextTreeNode = nextTreeNode.Parent;
            }

            hasExpansionBox = false;

            // Any node with children needs TVS_HASBUTTONS to get a box, and a root node also needs
            // TVS_LINESATROOT. Children count whether or not the node is expanded.
            TreeNode knownParentTreeNode = treeNode.Parent;
            if (knownParentTreeNode != null)
            {
                if (hasChildren != false)
                {
                    if ((state.Style & TVS_HASBUTTONS) == TVS_HASBUTTONS)
                    {
                        hasExpansionBox = true;
                    }
                }
            }
            else // TreeNode Row is at the root
            {
                if (hasChildren)
                {
                    if ((state.Style & TVS_HASBUTTONS) == TVS_HASBUTTONS)
                    {
                        if ((state.Style & TVS_LINESATROOT) == TVS_LINESATROOT)
                        {
                            hasExpansionBox = true;
                        }
                    }
                }
            }

            expansionBoxRectangle = Rectangle.Empty;
            if (hasExpansionBox)
            {
                // Determines the size of the traditional plus and minus box expand boxes
                const int EXPAND_SIZE = 9;
                // Adds a 5 pixel gutter to TreeView expand/collapse buttons
                const int EXPAND_GUTTER = 5;

                // Adds a 2 pixel gutter around ImageList icons
                const int IMGLIST_GUTTER = 4;

                // The gap between the box and the icons is 5 pixels, growing to 9 when the node
                // has a normal image.
                int imgExpansion = EXPAND_GUTTER;
                if (nodeImageWidth > 0)
                {
                    imgExpansion += IMGLIST_GUTTER;
                }

                // Since the rectangles returned by the TreeView result in an expansion box that 
                // is immediately adjacent to the first character, these boxes are added to the left of
                // that location.
                int expansionBoxRight = textRectangle.Left - nodeImageWidth - nodeStateImageWidth - imgExpansion;
                // Example: text Left 100, a 16-pixel image and no state image give right = 100 -
                // 16 - 0 - 9 = 75 and left = 66.
                int expansionBoxLeft = expansionBoxRight - EXPAND_SIZE;

                // Next, determine the expansion box's vertical pixels by first figuring out how much
                // extra room there is when comparing the height of the vertical pixels that would be
                // assigned to an expansion box to the size of the text box.
                int extraHeight = textRectangle.Height - EXPAND_SIZE;
                // Centres the 9-pixel box in the text row, with any odd pixel going above it. Text
                // Top 50 and Height 16 give extra 7, top 50 + 3 + 1 = 54 and bottom 63.
                int expansionBoxTop = textRectangle.Top + (extraHeight / 2) + (extraHeight % 2);
                int expansionBoxBottom = expansionBoxTop + EXPAND_SIZE;

                // Finally, assign the computed rectangle.
                expansionBoxRectangle = Rectangle.FromLTRB(expansionBoxLeft, expansionBoxTop,
                    expansionBoxRight, expansionBoxBottom);
            }

            // A node counts as focused only when it is selected and the tree itself has focus.
            bool focused = state.TreeView.Focused && selected;
            if (focused)
            {
                // RemoveProperty and call AddProperty directly to ensure that TreeNodes
                // that are not availble by .NET as being focused do NOT have Focus set
                // to true (only 1 TreeNode can be focus for the TreeControl's item
                // to be focused).
                this.RemoveProperty("Focused");
                this.AddProperty("Focused", false, false);
            }

            // Visible is passed as true for every node, including rows scrolled out of view.
            CapturedTreeNode captureNode = new CapturedTreeNode(nodeControlId, text, path,
                focused, selected, true, expanded, hasChildren,
                hasExpansionBox, lineRectangle, textRectangle,
                expansionBoxRectangle);

            // The check box is captured only after the node's own capture succeeds, and it is
            // attached to the node. The node is added once its own capture succeeds;
            // CaptureTreeNodeCheckbox's return value does not affect that.
            retVal = captureNode.CollectInformation(captureConfigHandle);
            if (retVal == 0)
            {
                if (state.TreeView.CheckBoxes)
                {
                    captureNode.CaptureTreeNodeCheckbox(treeNode, state, captureConfigHandle);
                }
            }
            if (retVal == 0)
            {
                this.AddChildControl(captureNode);
            }

            return retVal;
        }

        #endregion


        /******************************************************
         * Protected TreeNodeCaptureState Child Class
         * ****************************************************/
        #region TreeNodeCaptureState Class Member Data

        // ------------------
        // TreeNodeCaptureState Class Member Data
        // ------------------
        protected class TreeNodeCaptureState
        {
            public readonly TreeView TreeView = null;
            /// <summary>
            /// This is the only mutable field: the screen y where the next row without a native
            /// rectangle will be placed, advanced by CaptureTreeNode.
            /// </summary>
            public int CurrentScreenRelativeTop = 0;
            public readonly int ItemHeight = 0;
            public readonly uint Style = 0;
            /// <summary>
            /// This is the screen rectangle of TopNode's row, or the tree-bounds fallback. Its left
            /// and right edges are reused for synthesized rows.
            /// </summary>
            public readonly Rectangle FirstVisibleTreeNodeLineRectangle = Rectangle.Empty;
            public readonly IntPtr NormalImageListHandle = IntPtr.Zero;
            public readonly IntPtr StateImageListHandle = IntPtr.Zero;

            public TreeNodeCaptureState(TreeView treeView, int currentScreenRelativeTop,
                int itemHeight, uint style, Rectangle firstVisibleTreeNodeLineRectangle)
            {
                this.TreeView = treeView;
                this.CurrentScreenRelativeTop = currentScreenRelativeTop;
                this.ItemHeight = itemHeight;
                this.Style = style;
                this.FirstVisibleTreeNodeLineRectangle = firstVisibleTreeNodeLineRectangle;
                // Image lists are fetched once per capture, false giving the normal list and true
                // the state list. They are used only for image width lookups.
                this.NormalImageListHandle = NativeUtils.TreeViewGetImageList(
                    treeView.Handle, false);
                this.StateImageListHandle = NativeUtils.TreeViewGetImageList(
                    treeView.Handle, true);
            }
        }

        #endregion


        /******************************************************
         * Protected CapturedTreeNode Child Class
         * ****************************************************/
        #region CapturedTreeNode Class Member Data

        // ------------------
        // CapturedTreeNode Class Member Data
        // ------------------
        protected class CapturedTreeNode : CaptureTreeItem
        {
            // CheckBox Specific Constants
            private const int CHECKBOXOFFSET = 1; // Number of pixels separating Text from Checkbox.


            /// <summary>
            /// All captured values go straight to CaptureTreeItem; this class adds only the check
            /// box helper.
            /// </summary>
            public CapturedTreeNode(string nodeControlId,
                string text, string itemPath, bool focused, bool selected, bool visible,
                bool expanded, bool hasChildren, bool hasExnapsionBox,
                Rectangle lineRectangle, Rectangle textRectangle,
                Rectangle expansionBoxRectangle)
                : base(nodeControlId, text, itemPath, focused, selected, visible,
                expanded, hasChildren, hasExnapsionBox, lineRectangle, textRectangle,
                expansionBoxRectangle)
            {
                return;
            }

            // CaptureTreeNodeCheckbox determines the state of the TreeNode's check box
            // and adds it as a child element.
            public int CaptureTreeNodeCheckbox(TreeNode treeNode, TreeNodeCaptureState state,
                IntPtr captureConfigHandle)
            {
                int retVal = 0;

                // CheckBoxes is rechecked, so on a tree without check boxes the method returns 0
                // and adds nothing. The box is a square of side Height+1 placed left of the text.
                // Text Left 100, Top 50 and Height 16 give a 17-by-17 box at (84, 50).
                if (state.TreeView.CheckBoxes)
                {
                    // Compute the Check Box Rectangle
                    Rectangle checkBoxRectangle = new Rectangle(
                        this.TextRectangle.Left - this.TextRectangle.Height,
                        this.TextRectangle.Top,
                        this.TextRectangle.Height + 1,
                        this.TextRectangle.Height + 1);

                    // The ID is the node's ID with "CheckButton" appended directly, and the text
                    // is the node's text.
                    CaptureTreeViewCheckBox capTvCheck = new CaptureTreeViewCheckBox(
                        controlID + "CheckButton", checkBoxRectangle, this.Text,
                        treeNode.Checked);
                    retVal = capTvCheck.CollectInformation(captureConfigHandle);
                    if (retVal == 0)
                    {
                        base.AddChildControl(capTvCheck);
                    }
                }
                return retVal;
            }
        }

        /******************************************************
         * Protected CaptureTreeViewCheckBox Child Class
         * ****************************************************/
        // ------------------
        // CaptureElementTreeViewCheckBox Class Member Data
        // ------------------
        protected class CaptureTreeViewCheckBox : CaptureElement
        {
            private Rectangle checkBoxRectangle = Rectangle.Empty;
            private string text = string.Empty;
            private bool isChecked = false;

            public CaptureTreeViewCheckBox(string controlID, Rectangle checkBoxRectangle,
                string text, bool isChecked)
                : base(controlID, "CheckButton")
            {
                this.checkBoxRectangle = checkBoxRectangle;
                this.text = text;
                this.isChecked = isChecked;
            }

            // ------------------
            // CaptureElement Class Members
            // ------------------
            public override int CollectInformation(IntPtr captureConfigHandle)
            {
                int retVal = base.CollectInformation(captureConfigHandle);
                if (retVal == 0)
                {
                    // The check box is reported as enabled and visible, with the same rectangle
                    // passed for both rectangle arguments.
                    this.AddBaseProperties(true, true, false, false,
                        this.checkBoxRectangle, this.checkBoxRectangle,
                        false, false);
                    this.AddProperty("Text", false, this.text);
                    this.AddProperty("Checked", false, this.isChecked);
                    // Tristate and Indeterminate are always recorded as false, whatever
                    // the node's state.
                    this.AddProperty("Tristate", false, false);
                    this.AddProperty("Indeterminate", false, false);
                }
                return retVal;
            }
        }
        #endregion
    }
}
