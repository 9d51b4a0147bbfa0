/*
 * Reads a UI Automation element's cached properties once, in the constructor, into read-only
 * fields, so that later code can build a capture element from plain values. Two static arrays list
 * UI Automation property and pattern ids, and each Cached* property read in this document appears
 * in the property list. When the snapshot generator allows it, the constructor also walks the
 * element's cached children and numbers each one among siblings with the same class name, ignoring
 * case. GetChildClassNameIndex answers from that numbering, and AutomationElementChildren exposes
 * the same child array. The runtime id is the only value fetched live, and any failure there
 * becomes an empty array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    /// <summary>
    /// Encapsulates UIA specific element information to be passed to an Element.CreateInstance method for CaptureElement object creation
    /// </summary>
    internal class UIAElementInfo
    {
        /// <summary>
        /// UI Automation property ids. The UI Automation client fails a Cached* read of a property
        /// that was not fetched into the element's cache, so each cached read must match an id
        /// here. These are the bounding rectangle, framework id, localized control type, focus and
        /// enabled flags, control type, orientation, name, password flag and class name read below,
        /// plus the range value and selection values read by the derived element classes.
        /// </summary>
        public static PropertyIds[] CachedPropertyIds = new PropertyIds[] { PropertyIds.BoundingRectanglePropertyId,
                                                                   PropertyIds.FrameworkIdPropertyId,
                                                                   PropertyIds.RuntimeIdPropertyId,
                                                                   PropertyIds.LocalizedControlTypePropertyId,
                                                                   PropertyIds.HasKeyboardFocusPropertyId,
                                                                   PropertyIds.IsKeyboardFocusablePropertyId,
                                                                   PropertyIds.IsEnabledPropertyId,
                                                                   PropertyIds.ControlTypePropertyId,
                                                                   PropertyIds.OrientationPropertyId,
                                                                   PropertyIds.NamePropertyId,
                                                                   PropertyIds.IsPasswordPropertyId,
                                                                   PropertyIds.ClassNamePropertyId,
                                                                   PropertyIds.AutomationIdPropertyId,
                                                                   PropertyIds.IsOffscreenPropertyId,
                                                                   PropertyIds.NativeWindowHandlePropertyId,
                                                                   PropertyIds.IsExpandCollapsePatternAvailablePropertyId,
                                                                   PropertyIds.ExpandCollapseExpandCollapseStatePropertyId,
                                                                   PropertyIds.IsGridPatternAvailablePropertyId,
                                                                   PropertyIds.IsGridItemPatternAvailablePropertyId,
                                                                   PropertyIds.GridItemColumnPropertyId,
                                                                   PropertyIds.GridItemRowPropertyId,
                                                                   PropertyIds.IsInvokePatternAvailablePropertyId,
                                                                   PropertyIds.IsMultipleViewPatternAvailablePropertyId,
                                                                   PropertyIds.IsRangeValuePatternAvailablePropertyId,
                                                                   PropertyIds.RangeValueValuePropertyId,
                                                                   PropertyIds.RangeValueMaximumPropertyId,
                                                                   PropertyIds.RangeValueMinimumPropertyId,
                                                                   PropertyIds.RangeValueLargeChangePropertyId,
                                                                   PropertyIds.RangeValueSmallChangePropertyId,
                                                                   PropertyIds.IsScrollPatternAvailablePropertyId,
                                                                   PropertyIds.ScrollVerticallyScrollablePropertyId,
                                                                   PropertyIds.ScrollVerticalScrollPercentPropertyId,
                                                                   PropertyIds.ScrollVerticalViewSizePropertyId,
                                                                   PropertyIds.ScrollHorizontallyScrollablePropertyId,
                                                                   PropertyIds.ScrollHorizontalScrollPercentPropertyId,
                                                                   PropertyIds.ScrollHorizontalViewSizePropertyId,
                                                                   PropertyIds.IsScrollItemPatternAvailablePropertyId,
                                                                   PropertyIds.IsSelectionPatternAvailablePropertyId,
                                                                   PropertyIds.SelectionCanSelectMultiplePropertyId,
                                                                   PropertyIds.SelectionSelectionPropertyId,
                                                                   PropertyIds.SelectionIsSelectionRequiredPropertyId,
                                                                   PropertyIds.IsSelectionItemPatternAvailablePropertyId,
                                                                   PropertyIds.SelectionItemIsSelectedPropertyId,
                                                                   PropertyIds.IsTablePatternAvailablePropertyId,
                                                                   PropertyIds.TableColumnHeadersPropertyId,
                                                                   PropertyIds.IsTogglePatternAvailablePropertyId,
                                                                   PropertyIds.ToggleToggleStatePropertyId,
                                                                   PropertyIds.IsTransformPatternAvailablePropertyId,
                                                                   PropertyIds.TransformCanMovePropertyId,
                                                                   PropertyIds.TransformCanResizePropertyId,
                                                                   PropertyIds.TransformCanRotatePropertyId,
                                                                   PropertyIds.IsValuePatternAvailablePropertyId,
                                                                   PropertyIds.ValueIsReadOnlyPropertyId,
                                                                   PropertyIds.ValueValuePropertyId,
                                                                   PropertyIds.IsWindowPatternAvailablePropertyId,
                                                                   PropertyIds.WindowCanMaximizePropertyId,
                                                                   PropertyIds.WindowCanMinimizePropertyId,
                                                                   PropertyIds.WindowIsModalPropertyId,
                                                                   PropertyIds.WindowIsTopmostPropertyId,
                                                                   PropertyIds.WindowWindowVisualStatePropertyId
                                                                               };

        /// <summary>
        /// Control pattern ids. For each pattern listed, CachedPropertyIds holds its availability
        /// property, and for most of them it also holds the pattern's state properties.
        /// </summary>
        public static PatternIds[] CachedPatternIds = new PatternIds[] { PatternIds.ExpandCollapsePatternId,
                                                                   PatternIds.GridPatternId,
                                                                   PatternIds.GridItemPatternId,
                                                                   PatternIds.InvokePatternId,
                                                                   PatternIds.MultipleViewPatternId,
                                                                   PatternIds.RangeValuePatternId,
                                                                   PatternIds.ScrollPatternId,
                                                                   PatternIds.ScrollItemPatternId,
                                                                   PatternIds.SelectionPatternId,
                                                                   PatternIds.SelectionItemPatternId,
                                                                   PatternIds.TablePatternId,
                                                                   PatternIds.TogglePatternId,
                                                                   PatternIds.TransformPatternId,
                                                                   PatternIds.ValuePatternId,
                                                                   PatternIds.WindowPatternId
                                                                     };
        /// <summary>
        /// UIA framework id for the element
        /// </summary>
        public readonly String UIAFrameworkId = string.Empty;

        /// <summary>
        /// UIA localized type for the element
        /// </summary>
        public readonly String LocalizedControlType = string.Empty;

        /// <summary>
        /// UIA Bounding rectangle for the element
        /// </summary>
        public readonly Rectangle BoundingRectangle = Rectangle.Empty;

        /// <summary>
        /// has keyboard focus
        /// </summary>
        public readonly bool HasKeyboardFocus;

        /// <summary>
        /// is keyboard focusable
        /// </summary>
        public readonly bool IsKeyboardFocusable;

        /// <summary>
        /// is enabled
        /// </summary>
        public readonly bool IsEnabled;

        /// <summary>
        /// UIA control type id for this element
        /// </summary>
        public readonly int ControlType;

        /// <summary>
        /// UIA orientation for this element
        /// </summary>
        public readonly OrientationType Orientation;

        /// <summary>
        /// UIA Name for the element
        /// </summary>
        public readonly String Name = string.Empty;

        /// <summary>
        /// UIA name passed in on construction
        /// </summary>
        public readonly String UIAName = string.Empty;

        /// <summary>
        /// UIA is a password
        /// </summary>
        public readonly bool IsPassword;

        /// <summary>
        /// UIA runtimeId information
        /// </summary>
        public readonly int[] RuntimeId = new int[0];

        /// <summary>
        /// UIA class name for this element
        /// </summary>
        public readonly String UIAClassName = string.Empty;

        /// <summary>
        /// UIA automation id for this element
        /// </summary>
        public readonly String AutomationId = string.Empty;

        /// <summary>
        /// root url window for this element; defaults to string.Empty if not resolvable
        /// </summary>
        public readonly string RootWindowUrl = string.Empty;

        /// <summary>
        /// parent UIa element this element is descending from; may be null
        /// </summary>
        public readonly UIAElement ParentUIAElement;

        /// <summary>
        /// control id of parent
        /// </summary>
        public readonly string ParentUIAElementControlId = string.Empty;

        /// <summary>
        /// is root element for window handle
        /// </summary>
        public readonly bool IsRootUIAWindowHandle = false;

        /// <summary>
        /// represents window information for the window handle the element was collected from
        /// </summary>
        public readonly DNET11.WindowHandleInfo WindowHandleInfo;

        /// <summary>
        /// UIA original implementation class name path by index; class name / index pair - in order descending from root to this element; may be string.Empty if indeterminate
        /// </summary>
        public readonly String UIAClassPathByIndex = string.Empty;

        /// <summary>
        /// UIA original implementation class name path by automation id; class name / automation id pair - in order descending from root to this element;
        /// may be string.Empty if indeterminate
        /// </summary>
        public readonly String UIAClassPathByAutomationId = string.Empty;

        /// <summary>
        /// control id of root element
        /// </summary>
        public readonly String RootUIAElementControlId = string.Empty;

        /// <summary>
        /// is combobox dropdown window
        /// </summary>
        public readonly bool IsComboboxDropdownWindow;

        /// <summary>
        /// automation element
        /// </summary>
        public readonly global::Interop.UIAutomationClient.IUIAutomationElement AutomationElement;

        /// <summary>
        /// indicies for child class names
        /// </summary>
        private Dictionary<global::Interop.UIAutomationClient.IUIAutomationElement, int> childrenIndices = new Dictionary<global::Interop.UIAutomationClient.IUIAutomationElement, int>();

        /// <summary>
        /// automation children
        /// </summary>
        private global::Interop.UIAutomationClient.IUIAutomationElementArray automationElementChildren;

        /// <summary>
        /// The naming, path and root values from the caller are stored as given, and the rest come
        /// from the element's cache. The element must therefore have been retrieved with a cache
        /// request that covers those properties and, for child numbering, its children. The
        /// snapshot generator is used only inside this constructor and is not kept.
        /// </summary>
        public UIAElementInfo(
            global::Interop.UIAutomationClient.IUIAutomationElement automationElement,
            String uiaName,
            String uiaClassName,
            String automationId,
            DNET11.WindowHandleInfo windowHandleInfo,
            String uiaClassPathByIndex,
            String uiaClassPathByAutomationId,
            String rootUIAElementControlId,
            string rootWindowUrl,
            bool isRootUIAWindowHandle,
            UIASnapshotGenerator uiaSnapshotGenerator,
            UIAElement parentUIAElement)
        {
            // Kept for later live calls; the list selection code, for one, selects child items
            // through this reference.
            this.AutomationElement = automationElement;
            // UIAName is the caller's value, while Name below is read from the element's cache,
            // and nothing here requires the two to match.
            this.UIAName = uiaName;
            this.UIAClassName = uiaClassName;
            this.AutomationId = automationId;
            this.WindowHandleInfo = windowHandleInfo;
            this.UIAClassPathByIndex = uiaClassPathByIndex;
            this.UIAClassPathByAutomationId = uiaClassPathByAutomationId;
            this.RootUIAElementControlId = rootUIAElementControlId;
            this.RootWindowUrl = rootWindowUrl;
            this.IsRootUIAWindowHandle = isRootUIAWindowHandle;

            // Cached* reads return what the element's cache holds and make no call to the
            // provider, so these values reflect the element as it was at the time of the cache
            // request.
            this.UIAFrameworkId = automationElement.CachedFrameworkId;
            this.LocalizedControlType = automationElement.CachedLocalizedControlType;

            // UI Automation gives the rectangle as four edges, but System.Drawing.Rectangle needs
            // an origin plus a size. Width is therefore right minus left and height is bottom
            // minus top. For left 10, top 20, right 110, bottom 70 this yields Rectangle(10, 20,
            // 100, 50).
            tagRECT boundingRectangle = automationElement.CachedBoundingRectangle;
            Size boundingSize = new Size(boundingRectangle.right - boundingRectangle.left, boundingRectangle.bottom - boundingRectangle.top);
            Point location = new Point(boundingRectangle.left, boundingRectangle.top);
            this.BoundingRectangle = new Rectangle(location, boundingSize);

            // The cached boolean values arrive as ints, and any nonzero value counts as true, not
            // only 1.
            this.HasKeyboardFocus = automationElement.CachedHasKeyboardFocus != 0;
            this.IsKeyboardFocusable = automationElement.CachedIsKeyboardFocusable != 0;
            this.IsEnabled = automationElement.CachedIsEnabled != 0;
            // A raw control type id, to be compared with the UIA_ControlTypeIds constants, as the
            // list scrolling code does.
            this.ControlType = automationElement.CachedControlType;
            this.Orientation = automationElement.CachedOrientation;
            this.Name = automationElement.CachedName;
            this.IsPassword = automationElement.CachedIsPassword != 0;
            // The only live read in the constructor. If the element can no longer be reached,
            // TryGetRuntimeId returns an empty array instead of letting construction fail.
            this.RuntimeId = TryGetRuntimeId(automationElement);
            this.ParentUIAElement = parentUIAElement;

            // Without a parent, ParentUIAElementControlId keeps its string.Empty default.
            if (null != parentUIAElement)
            {
                this.ParentUIAElementControlId = ParentUIAElement.ControlID;
            }

            // A local flag that ShouldCaptureChildren fills through ref; it is copied to the
            // read-only field at the end of the constructor.
            bool isComboboxDropdownWindow = false;
            // The third argument is true when there is no parent element. Children are numbered
            // only when this call returns true. Otherwise AutomationElementChildren stays null and
            // GetChildClassNameIndex gives 1 for every child.
            if (uiaSnapshotGenerator.ShouldCaptureChildren(this.AutomationElement, this.UIAClassName, parentUIAElement == null, ref isComboboxDropdownWindow))
            {

                // The OrdinalIgnoreCase comparer makes class names that differ only in letter case
                // share one counter. Children with classes Button, Edit, BUTTON get indices 1, 1
                // and 2.
                Dictionary<string, int> classCounts = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
                // Reads the children held in the cache, not the live tree, and keeps the array in
                // the field behind AutomationElementChildren.
                automationElementChildren = automationElement.GetCachedChildren();
                // With no cached children the index map stays empty, so every lookup falls back to
                // 1.
                if (null != automationElementChildren)
                {
                    // Children are numbered in cache array order, so each index is a 1-based
                    // position among same-class siblings in that order.
                    for (int i = 0; i < automationElementChildren.Length; ++i)
                    {
                        global::Interop.UIAutomationClient.IUIAutomationElement automationElementChild = automationElementChildren.GetElement(i);
                        string className = automationElementChild.CachedClassName;
                        int classCount = UpdateClassCounts(classCounts, className);
                        // Keyed by the child element object, so a lookup in GetChildClassNameIndex
                        // must pass an object that this dictionary treats as the same key.
                        this.childrenIndices[automationElementChild] = classCount;
                    }
                }
            }
            // Takes whatever value ShouldCaptureChildren left in the flag, whether or not that
            // call returned true.
            this.IsComboboxDropdownWindow = isComboboxDropdownWindow;
        }

        /// <summary>
        /// automation children
        /// </summary>
        public global::Interop.UIAutomationClient.IUIAutomationElementArray AutomationElementChildren { get { return automationElementChildren; } }

        /// <summary>
        /// Gets the index amongst other children with same class name
        /// </summary>
        /// <param name="childAutomationElement"></param>
        /// <returns>integer greater or equal to 1</returns>
        public int GetChildClassNameIndex(global::Interop.UIAutomationClient.IUIAutomationElement childAutomationElement)
        {
            // The default of 1 covers any child that is not in the map, including every child when
            // children were not captured. Stored values start at 1, so the result is always at
            // least 1.
            int index = 1;
            if (this.childrenIndices.ContainsKey(childAutomationElement))
            {
                index = this.childrenIndices[childAutomationElement];
            }
            return index;
        }

        /// <summary>
        /// Adds one to the counter for this class name, starting at 1 the first time a name is
        /// seen, and returns the new count. That count becomes the child's 1-based same-class
        /// index, and the dictionary's comparer decides which names count as the same.
        /// </summary>
        private int UpdateClassCounts(Dictionary<string, int> classCounts, string className)
        {
            int returnValue;
            if (classCounts.ContainsKey(className))
            {
                classCounts[className] += 1;
            }
            else
            {
                classCounts[className] = 1;
            }
            returnValue = classCounts[className];
            return returnValue;
        }

        /// <summary>
        /// Try to get the runtime id for automation element
        /// </summary>
        /// <param name="automationElement">automation element</param>
        /// <returns>runtime id; empty array if could not collect</returns>
        public static int[] TryGetRuntimeId(global::Interop.UIAutomationClient.IUIAutomationElement automationElement)
        {
            // GetRuntimeId is a live call to the element, not a cache read, so it can fail when
            // the element is gone. Every exception type is caught and replaced with an empty
            // array.
            int[] returnValue = null;
            try
            {
                returnValue = automationElement.GetRuntimeId();
            }
            catch (Exception)
            {
                // An empty array lets callers read Length or iterate without treating the failure
                // case separately.
                returnValue = new int[0];
            }

            return returnValue;
        }

    }
}
