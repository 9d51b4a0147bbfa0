/*
 * Builds a captured tree of WPFElements for one window handle by locating the window's root
 * FrameworkElement and walking its visual tree depth first. GenerateSnapshot runs EnumWindows,
 * which finds the root, builds its WPFElementInfo, and hands that info to ProcessFrameworkElement
 * as an override so the root is always processed. For each visible child, ProcessFrameworkElement
 * obtains an info carrying its addresses or control ID, asks ElementFactory for an element,
 * attaches it under the nearest created ancestor, then runs commands, collection, the children and
 * post-filtering in that order. Two dictionaries keyed by FrameworkElement cache the infos and the
 * created elements for the whole walk, and any non-zero result stops the walk and is returned.
 */
namespace Capture.WPF3
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Interop;
    using System.Windows.Media;
    using Capture.DNET11;
    using Application = System.Windows.Application;

    /// <summary>
    /// A container for running the capture routines.
    /// </summary>
    public class SnapshotGenerator
    {
        /// <summary>
        /// Selects the token placed between a parent's address and a child's segment. LOGICAL adds
        /// none, LOGICALISLAND adds the template token, ADORNER the adorner token and VISUAL the
        /// visual token; GetAddressingParentFrameworkElement picks the mode.
        /// </summary>
        private enum AddressingMode
        {
            LOGICAL,
            LOGICALISLAND,
            ADORNER,
            VISUAL
        }

        /// <summary>
        /// Tokens go after the parent address and before the '/' of the child segment, so a Border
        /// reached through its templated parent "Window[1]" becomes
        /// "Window[1]/&lt;Template&gt;/Border[1]".
        /// </summary>
        private const string ADDRESSTOKEN_ADORNER = "/<Adorner>";
        private const string ADDRESSTOKEN_LOGICALISLAND = "/<Template>";
        private const string ADDRESSTOKEN_VISUAL = "/<Visual>";

        public readonly string DllPath = string.Empty;

        /// <summary>
        /// Passed to PerformControlCommands and CollectInformation of every element this generator
        /// creates.
        /// </summary>
        public readonly IntPtr CaptureConfigurationHandle = IntPtr.Zero;

        /// <summary>
        /// A null return from CreateWPFElement means no element for that node, but its visible
        /// children are still walked and attached higher up.
        /// </summary>
        public readonly IWPFElementFactory ElementFactory;

        /// <summary>
        /// Set to the first element created without a parent element, before that element's
        /// children are walked; ElementInfoFromFrameworkElement depends on this when it resolves a
        /// logical parent without parent info, and WPFContextMenu reads it as the popup.
        /// </summary>
        public WPFElement RootWPFElement;
        private readonly WindowHandleInfo windowHandleInfo;

        /// <summary>
        /// Caches each element's info so it is built once; logical-parent lookups reuse the same
        /// info, which keeps sibling class indices and addresses consistent.
        /// </summary>
        private Dictionary<FrameworkElement, WPFElementInfo> processedFrameworkElements = new Dictionary<FrameworkElement, WPFElementInfo>();
        /// <summary>
        /// Holds the element created for each FrameworkElement; entries exist only where the
        /// factory returned an element.
        /// </summary>
        private Dictionary<FrameworkElement, WPFElement> processedWpfElements = new Dictionary<FrameworkElement, WPFElement>();

        /// <summary>
        /// Initializes a new instance of the SnapshotGenerator class.
        /// </summary>
        /// <param name="windowHandleInfo">Information about the window that the DllInjector will connect to.</param>
        /// <param name="dllPath">Dll path</param>
        /// <param name="captureConfigHandle">Capture configuration handle (as passed to the library when loaded).</param>
        /// <param name="elementFactory">The Element Factory that we should use to create WPFElements</param>
        public SnapshotGenerator(WindowHandleInfo windowHandleInfo, string dllPath, IntPtr captureConfigHandle, IWPFElementFactory elementFactory)
        {
            this.DllPath = dllPath;
            this.windowHandleInfo = windowHandleInfo;
            this.CaptureConfigurationHandle = captureConfigHandle;
            this.ElementFactory = elementFactory;
        }

        /// <summary>
        /// Gets a snapshot of the specified WPF application
        /// </summary>
        /// <returns>0 if successful;otherwise, a non-zero value that indicates the cause of the error.</returns>
        public int GenerateSnapshot()
        {
            return this.EnumWindows();
        }

        /// <summary>
        /// Determines whether this window can be snapshotted by a snapshot generator.
        /// </summary>
        /// <returns>A boolean indicating whether the window handle is eligible for snapshot capture.</returns>
        public bool IsSnapshotPossibleForWindowHandle()
        {
            // True only when the handle is visible and non-zero and resolves to a Window of the
            // application or to an HwndSource whose root visual is a FrameworkElement.
            return this.FindRootFrameworkElement() != null;
        }

        /// <summary>
        /// Looks in Application.Current.Windows for the Window whose interop handle equals the
        /// target, and otherwise falls back to the HwndSource for that handle; returns null when
        /// neither matches or the handle is hidden or zero.
        /// </summary>
        private FrameworkElement FindRootFrameworkElement()
        {
            FrameworkElement rootFrameworkElement = null;
            if (this.windowHandleInfo.IsVisible && this.windowHandleInfo.WindowHandle != IntPtr.Zero)
            {
                // First attempt to get the root element from the app's window collection
                if (Application.Current != null)
                {
                    foreach (Window window in Application.Current.Windows)
                    {
                        WindowInteropHelper helper = new WindowInteropHelper(window);

                        if (this.windowHandleInfo.WindowHandle == helper.Handle)
                        {
                            rootFrameworkElement = window;
                            break;
                        }
                    }
                }

                if (rootFrameworkElement == null)
                {
                    #region Attempt to find the window's frameworkelement from the hwnd
                    // Covers handles whose root is not a Window in the application's collection;
                    // FromHwnd returns null when the handle has no HwndSource.
                    HwndSource winSrc = HwndSource.FromHwnd(this.windowHandleInfo.WindowHandle);
                    if (winSrc != null)
                    {
                        // A root visual that is not a FrameworkElement yields null, the same as no
                        // match.
                        rootFrameworkElement = winSrc.RootVisual as FrameworkElement;
                    }
                    #endregion
                }
            }

            return rootFrameworkElement;
        }

        /// <summary>
        /// Enumerates all of the windwos of the current application.
        /// </summary>
        /// <returns>0 if successful;otherwise, a non-zero value that indicates the cause of the error.</returns>
        private int EnumWindows()
        {
            // Stays 0 when no root or info is found, so callers see success with RootWPFElement
            // still unset.
            int result = 0;
            // Same precondition as FindRootFrameworkElement, but here it is reported as error ERROR_WINAPICAPTURE_HWND_NOT_VISIBLE
            // instead of a null root.
            if (!this.windowHandleInfo.IsVisible || this.windowHandleInfo.WindowHandle == IntPtr.Zero)
            {
                result = ErrorCodes.ERROR_WINAPICAPTURE_HWND_NOT_VISIBLE;
            }
            else
            {
                // The root info is built first and passed as an override with forceProcessing
                // true, so the root is captured even when its Visibility is not Visible.
                FrameworkElement rootFrameworkElement = this.FindRootFrameworkElement();
                WPFElementInfo elementInfo = this.ElementInfoFromRootFrameworkElement(rootFrameworkElement);
                if (elementInfo != null)
                {
                    result = this.ProcessFrameworkElement(rootFrameworkElement, null, true, elementInfo);
                }
            }

            return result;
        }

        /// <summary>
        /// Recursive depth-first step that returns the first non-zero result, which also stops the
        /// remaining siblings and every ancestor's loop. The info comes from the override, from
        /// ElementInfoFromFrameworkElement when a parent element is known, or otherwise from the
        /// cache alone; with none available the node and its subtree are skipped with result 0.
        /// </summary>
        public int ProcessFrameworkElement(FrameworkElement frameworkElement, WPFElement parentWpfElement, bool forceProcessing, WPFElementInfo elementInfoOverride)
        {
            int result = 0;
            // A non-forced node that is null, Hidden or Collapsed is skipped together with its
            // whole subtree.
            if (forceProcessing || this.ShouldProcessFrameworkElement(frameworkElement))
            {
                #region Update the processed elements dictionary
                // Starts as the incoming parent and is replaced by the new element only if one is
                // created, so children of a node the factory declined attach to the grandparent.
                WPFElement parentElement = parentWpfElement;
                WPFElementInfo elementInfo = null;
                if (elementInfoOverride != null)
                {
                    elementInfo = elementInfoOverride;
                    // Registering the override lets later logical-parent lookups from descendants
                    // reach this info through the cache.
                    this.UpdateFrameworkElementInfo(frameworkElement, elementInfo);
                }
                else if (parentWpfElement != null)
                {
                    elementInfo = this.ElementInfoFromFrameworkElement(frameworkElement, parentWpfElement.ElementInfo);
                }
                else
                {
                    elementInfo = this.GetFrameworkElementInfo(frameworkElement);
                }
                #endregion

                if (elementInfo != null)
                {
                    #region Create the capture element for the current element
                    WPFElement wpfElement = this.ElementFactory.CreateWPFElement(elementInfo);
                    if (wpfElement != null)
                    {
                        // The indexer overwrites rather than throws if the same FrameworkElement
                        // is processed twice.
                        this.processedWpfElements[frameworkElement] = wpfElement;

                        parentElement = wpfElement;

                        if (parentWpfElement != null)
                        {
                            parentWpfElement.AddChildControl(wpfElement);
                        }
                        else
                        {
                            this.RootWPFElement = wpfElement;
                        }

                        #region Process WPF specific commands on the element
                        // Collection runs only after commands succeed, and the children are walked
                        // only if both returned 0.
                        result = wpfElement.PerformControlCommands(this.CaptureConfigurationHandle);
                        if (result == 0)
                        {
                            result = wpfElement.CollectInformation(this.CaptureConfigurationHandle);
                        }
                        #endregion
                    }
                    #endregion

                    #region Enumerate and process through the element's child elements
                    if (result == 0)
                    {
                        // Children come from the info's visual-tree list, in visual index order.
                        foreach (FrameworkElement childElement in elementInfo.VisualChildrenFrameworkElements)
                        {
                            result = this.ProcessFrameworkElement(childElement, parentElement, false, null);
                            if (result != 0)
                            {
                                break;
                            }

                            // After each child is processed, if this node's short type name is
                            // exactly FocusVisualAdorner (case-sensitive), that child's created
                            // element is flagged; children the factory declined have no entry and
                            // stay unflagged.
                            if (elementInfo.FrameworkElement != null && string.Compare(elementInfo.FrameworkElement.GetType().Name, "FocusVisualAdorner") == 0)
                            {
                                if (this.processedWpfElements.ContainsKey(childElement))
                                {
                                    this.processedWpfElements[childElement].IsFocusVisualControl = true;
                                }
                            }
                        }
                    }
                    #endregion

                    #region Process the post-filtering for the current element
                    // Runs after every child is attached, so the filter sees the finished subtree;
                    // it is skipped when no element was created or an error occurred.
                    if (result == 0 && wpfElement != null)
                    {
                        result = wpfElement.FilterPostCollect();
                    }
                    #endregion
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for elements never processed or for which the factory returned null.
        /// </summary>
        public WPFElement WpfElementFromFrameworkElement(FrameworkElement frameworkElement)
        {
            WPFElement result = null;
            if (this.processedWpfElements.ContainsKey(frameworkElement))
            {
                result = this.processedWpfElements[frameworkElement];
            }

            return result;
        }

        /// <summary>
        /// Lets code in one window resolve a FrameworkElement through the generator that captured
        /// another handle: the capture element registered for the handle in CapturedInfo supplies
        /// that generator, and null comes back when the handle has no WPFElement or the generator
        /// has no entry.
        /// </summary>
        public static WPFElement WpfElementFromFrameworkElementInHwnd(FrameworkElement frameworkElement, IntPtr windowHandle)
        {
            WPFElement result = null;

            WPFElement captureElementFromHWND = CapturedInfo.Instance.GetCaptureElementFromHWND(windowHandle) as WPFElement;
            if (captureElementFromHWND != null)
            {
                SnapshotGenerator snapshotGenerator = captureElementFromHWND.ElementInfo.SnapshotGenerator;
                if (snapshotGenerator != null)
                {
                    result = snapshotGenerator.WpfElementFromFrameworkElement(frameworkElement);
                }
            }

            return result;
        }

        private bool ShouldProcessFrameworkElement(FrameworkElement frameworkElement)
        {
            bool shouldProcess = false;
            if (frameworkElement != null)
            {
                shouldProcess = frameworkElement.Visibility == Visibility.Visible;
            }

            return shouldProcess;
        }

        private WPFElementInfo ElementInfoFromRootFrameworkElement(FrameworkElement rootFrameworkElement)
        {
            WPFElementInfo result = null;

            if (rootFrameworkElement != null)
            {
                string className = rootFrameworkElement.GetType().Name;

                string logicalAddressByIndex = className + "[1]";

                string automationId = this.GetAutomationId(rootFrameworkElement);
                string logicalAddressByAutomationId = string.Empty;
                if (!string.IsNullOrEmpty(automationId))
                {
                    logicalAddressByAutomationId += className + "[@AutomationId='" + automationId + "']";
                }
                else
                {
                    logicalAddressByAutomationId = className + "[1]";
                }

                result = new WPFElementInfo(this, rootFrameworkElement, rootFrameworkElement, this.windowHandleInfo, logicalAddressByIndex, logicalAddressByAutomationId, string.Empty, true);

                // When WPFElementFactory3.FrameworkElementInheritsFrom matches the PopupRoot type
                // and the root's Parent is a Popup, the Popup also gets root-style info in the
                // cache, so descendants' logical-parent lookups find it with address "Popup[1]".
                if (WPFElementFactory3.FrameworkElementInheritsFrom(rootFrameworkElement.GetType(), "System.Windows.Controls.Primitives.PopupRoot"))
                {
                    Popup rootFrameworkElementParentPopup = rootFrameworkElement.Parent as Popup;
                    if (rootFrameworkElementParentPopup != null)
                    {
                        this.ElementInfoFromRootFrameworkElement(rootFrameworkElement.Parent as FrameworkElement);
                    }
                }
                else if (rootFrameworkElement is Popup && Application.Current != null)
                {
                    // For a Popup root, each application Window without cached info also gets
                    // root-style info; a Window is neither a Popup nor a PopupRoot, so this goes
                    // only one level deep.
                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window != null && this.GetFrameworkElementInfo(window) == null)
                        {
                            this.ElementInfoFromRootFrameworkElement(window);
                        }
                    }
                }
            }

            // Cached after the nested calls; a null root is ignored by UpdateFrameworkElementInfo.
            this.UpdateFrameworkElementInfo(rootFrameworkElement, result);

            return result;
        }

        /// <summary>
        /// Returns cached info when present; otherwise resolves the addressing parent, recursively
        /// gets that parent's info with no parent info of its own, and appends the mode token and
        /// "/Class[index]". Indices are 1-based per class name among the parent's children, for
        /// example the second logical Button under "Window[1]" without an AutomationId gives
        /// "Window[1]/Button[2]". The climb stops at a cached ancestor, such as the root, or where
        /// no parent is found.
        /// </summary>
        private WPFElementInfo ElementInfoFromFrameworkElement(FrameworkElement frameworkElement, WPFElementInfo parentElementInfo)
        {
            WPFElementInfo result = this.GetFrameworkElementInfo(frameworkElement);

            if (result == null && frameworkElement != null)
            {
                string className = frameworkElement.GetType().Name;

                string controlId = String.Empty;
                string logicalAddressByIndex = String.Empty;
                string logicalAddressByAutomationId = String.Empty;

                #region Calculate the new frameworkElement's control ID, logical addresses
                AddressingMode addressingMode = AddressingMode.LOGICAL;
                FrameworkElement logicalParentFrameworkElement = SnapshotGenerator.GetAddressingParentFrameworkElement(frameworkElement, out addressingMode);

                WPFElementInfo parentLogicalElementInfo = null;
                if (logicalParentFrameworkElement != null)
                {
                    parentLogicalElementInfo = this.ElementInfoFromFrameworkElement(logicalParentFrameworkElement, null);
                }

                if (parentLogicalElementInfo != null)
                {
                    #region Element has a logical parent
                    string parentLogicalAddressByIndex = parentLogicalElementInfo.LogicalAddressByIndex;
                    string parentLogicalAddressByAutomationId = parentLogicalElementInfo.LogicalAddressByAutomationId;

                    ClassNameIndices classNameIndices = parentLogicalElementInfo.GetChildClassNameIndices(frameworkElement);
                    int classNameIndex = classNameIndices.VisualClassNameIndex;
                    // Only pure logical parents use the logical index; template, adorner and
                    // visual parents use the child's position among the parent's visual children.
                    if (addressingMode == AddressingMode.LOGICAL)
                    {
                        classNameIndex = classNameIndices.LogicalClassNameIndex;
                    }

                    StringBuilder indexLogicalAddressBuilder = new StringBuilder();
                    indexLogicalAddressBuilder.Append(parentLogicalAddressByIndex);

                    if (addressingMode == AddressingMode.LOGICALISLAND)
                    {
                        indexLogicalAddressBuilder.Append(SnapshotGenerator.ADDRESSTOKEN_LOGICALISLAND);
                    }
                    else if (addressingMode == AddressingMode.ADORNER)
                    {
                        indexLogicalAddressBuilder.Append(SnapshotGenerator.ADDRESSTOKEN_ADORNER);
                    }
                    else if (addressingMode == AddressingMode.VISUAL)
                    {
                        indexLogicalAddressBuilder.Append(SnapshotGenerator.ADDRESSTOKEN_VISUAL);
                    }

                    indexLogicalAddressBuilder.Append('/');
                    indexLogicalAddressBuilder.Append(className);
                    indexLogicalAddressBuilder.Append('[');
                    indexLogicalAddressBuilder.Append(classNameIndex);
                    indexLogicalAddressBuilder.Append(']');

                    string automationId = this.GetAutomationId(frameworkElement);

                    StringBuilder automationIdLogicalAddressBuilder = new StringBuilder();
                    automationIdLogicalAddressBuilder.Append(parentLogicalAddressByAutomationId);

                    if (addressingMode == AddressingMode.LOGICALISLAND)
                    {
                        automationIdLogicalAddressBuilder.Append(SnapshotGenerator.ADDRESSTOKEN_LOGICALISLAND);
                    }
                    else if (addressingMode == AddressingMode.ADORNER)
                    {
                        automationIdLogicalAddressBuilder.Append(SnapshotGenerator.ADDRESSTOKEN_ADORNER);
                    }
                    else if (addressingMode == AddressingMode.VISUAL)
                    {
                        automationIdLogicalAddressBuilder.Append(SnapshotGenerator.ADDRESSTOKEN_VISUAL);
                    }

                    automationIdLogicalAddressBuilder.Append('/');
                    // With an AutomationId the segment is keyed by it; otherwise it falls back to
                    // the same indexed segment as the index address.
                    if (!string.IsNullOrEmpty(automationId))
                    {
                        automationIdLogicalAddressBuilder.Append(className);
                        automationIdLogicalAddressBuilder.Append("[@AutomationId='");
                        automationIdLogicalAddressBuilder.Append(automationId);
                        automationIdLogicalAddressBuilder.Append("']");
                    }
                    else
                    {
                        automationIdLogicalAddressBuilder.Append(className);
                        automationIdLogicalAddressBuilder.Append('[');
                        automationIdLogicalAddressBuilder.Append(classNameIndex);
                        automationIdLogicalAddressBuilder.Append(']');
                    }

                    logicalAddressByIndex = indexLogicalAddressBuilder.ToString();
                    logicalAddressByAutomationId = automationIdLogicalAddressBuilder.ToString();
                    #endregion
                }
                #endregion

                #region Calculate control ID
                // A control ID is built only when no address was produced, which happens when no
                // addressing parent info was available.
                if (string.IsNullOrEmpty(logicalAddressByIndex) && string.IsNullOrEmpty(logicalAddressByIndex))
                {
                    if (parentElementInfo == null && parentLogicalElementInfo == null)
                    {
                        // We best not have a parent.  This is the root element, so it's guaranteed, but want to make sure nothing has gone wrong
                        controlId = string.Format("{0}:Unknown:{1}", this.windowHandleInfo.WindowHandle.ToInt64().ToString(), frameworkElement.GetHashCode().ToString());
                    }
                    else
                    {
                        WPFElementInfo parentVisualOrLogicalElementInfo = null;
                        if (parentLogicalElementInfo != null && addressingMode == AddressingMode.VISUAL)
                        {
                            parentVisualOrLogicalElementInfo = parentLogicalElementInfo;
                        }
                        else
                        {
                            parentVisualOrLogicalElementInfo = parentElementInfo;
                        }

                        // Uses the visual index under the visual parent's info, so the third
                        // Border of a parent with control ID "P" gets "P:V:Border[3]".
                        ClassNameIndices classNameIndices = parentVisualOrLogicalElementInfo.GetChildClassNameIndices(frameworkElement);
                        controlId = string.Format("{0}:V:{1}[{2}]", parentVisualOrLogicalElementInfo.ControlId, className, classNameIndices.VisualClassNameIndex);
                    }
                }
                #endregion

                #region Create the new element info
                // The window element is inherited from the parent info, or from the root element's
                // info during logical-parent resolution, which requires RootWPFElement to be set.
                FrameworkElement windowFrameworkElement = null;
                if (parentElementInfo != null)
                {
                    windowFrameworkElement = parentElementInfo.WindowFrameworkElement;
                }
                else
                {
                    windowFrameworkElement = this.RootWPFElement.ElementInfo.WindowFrameworkElement;
                }

                // The two constructors fill either the addresses or the control ID, never both.
                if (string.IsNullOrEmpty(controlId))
                {
                    result = new WPFElementInfo(this, frameworkElement, windowFrameworkElement, this.windowHandleInfo, logicalAddressByIndex, logicalAddressByAutomationId, string.Empty, false);
                }
                else
                {
                    result = new WPFElementInfo(this, frameworkElement, windowFrameworkElement, this.windowHandleInfo, controlId, false);
                }
                #endregion
            }

            this.UpdateFrameworkElementInfo(frameworkElement, result);

            return result;
        }

        /// <summary>
        /// Returns an empty string when the element supplies no automation peer.
        /// </summary>
        private string GetAutomationId(FrameworkElement childFrameworkElement)
        {
            string id = string.Empty;

            AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(childFrameworkElement);
            if (peer != null)
            {
                id = peer.GetAutomationId();
            }

            return id;
        }

        /// <summary>
        /// Picks the logical Parent in LOGICAL mode; otherwise the TemplatedParent in LOGICALISLAND
        /// mode; otherwise the visual parent, in ADORNER mode when the element is an AdornerLayer
        /// or that parent is an Adorner and in VISUAL mode otherwise. Parents that are not
        /// FrameworkElements count as absent through the casts.
        /// </summary>
        private static FrameworkElement GetAddressingParentFrameworkElement(FrameworkElement frameworkElement, out AddressingMode addressingMode)
        {
            FrameworkElement result = null;
            addressingMode = AddressingMode.LOGICAL;

            if (frameworkElement != null)
            {
                FrameworkElement parentFrameworkElement = frameworkElement.Parent as FrameworkElement;

                FrameworkElement templatedParentFrameworkElement = frameworkElement.TemplatedParent as FrameworkElement;

                if (parentFrameworkElement != null)
                {
                    result = parentFrameworkElement;
                }
                else
                {
                    result = templatedParentFrameworkElement;
                }

                if (parentFrameworkElement == null && templatedParentFrameworkElement != null)
                {
                    addressingMode = AddressingMode.LOGICALISLAND;
                }

                if (parentFrameworkElement == null && templatedParentFrameworkElement == null)
                {
                    FrameworkElement visualParentFrameworkElement = VisualTreeHelper.GetParent(frameworkElement) as FrameworkElement;

                    if (frameworkElement is AdornerLayer || visualParentFrameworkElement is Adorner)
                    {
                        addressingMode = AddressingMode.ADORNER;
                        result = visualParentFrameworkElement;
                    }
                    else if (visualParentFrameworkElement != null)
                    {
                        addressingMode = AddressingMode.VISUAL;
                        result = visualParentFrameworkElement;
                    }
                }
            }

            // With no parent found the mode is VISUAL and the result null, so the caller builds no
            // address and falls back to a control ID.
            if (result == null)
            {
                addressingMode = AddressingMode.VISUAL;
            }

            return result;
        }

        /// <summary>
        /// Null elements are not stored, but a null info may be stored for a real element.
        /// </summary>
        private void UpdateFrameworkElementInfo(FrameworkElement frameworkElement, WPFElementInfo elementInfo)
        {
            if (frameworkElement != null)
            {
                processedFrameworkElements[frameworkElement] = elementInfo;
            }
        }

        /// <summary>
        /// Null means the element was never cached or was cached with a null info.
        /// </summary>
        private WPFElementInfo GetFrameworkElementInfo(FrameworkElement frameworkElement)
        {
            WPFElementInfo result = null;
            if (processedFrameworkElements.ContainsKey(frameworkElement))
            {
                result = processedFrameworkElements[frameworkElement];
            }

            return result;
        }
    }
}
