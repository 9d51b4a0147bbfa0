/*
 * Builds a tree of UIA element capturers for one window. First, the root automation element is
 * fetched, with its properties, patterns and children cached, on a separate MTA thread. The tree
 * is then walked depth-first. For each element worth processing, an element info is built carrying
 * class paths, a window handle and the root control ID; the factory creates a capturer; control
 * commands run before information is collected; children are recursed; and post-collect filtering
 * runs last, once child capturers exist. Elements that vanish mid-walk are detached and reported
 * as unavailable instead of failing the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    // Class encapsulating the generation of the snapshot of the desktop ui being captured.
    internal class UIASnapshotGenerator
    {
        /// <summary>
        /// Backing field for RootUIAElement. It is null until a parentless capturer is created, and
        /// GenerateSnapshot resets it to null when the root window disappears.
        /// </summary>
        private UIAElement rootUIAElement;
        /// <summary>
        /// Assigning the root also caches its ControlID, which every element info built afterwards
        /// receives. Assigning null resets that cached ID to an empty string.
        /// </summary>
        public UIAElement RootUIAElement
        {
            get
            {
                return rootUIAElement;
            }

            set
            {
                rootUIAElement = value;
                if (rootUIAElement != null)
                {
                    this.rootUIAElementControlId = rootUIAElement.ControlID;
                }
                else
                {
                    this.rootUIAElementControlId = string.Empty;
                }
            }
        }

        /// <summary>
        /// Fixed at construction and passed to each capturer's PerformControlCommands,
        /// CollectInformation and FilterPostCollect.
        /// </summary>
        public readonly IntPtr CaptureConfigurationHandle = IntPtr.Zero;
        private readonly WindowHandleInfo windowHandleInfo;
        /// <summary>
        /// The root's own element info is built before RootUIAElement is assigned, so it receives
        /// the value held before the walk: an empty string on a new generator.
        /// </summary>
        private string rootUIAElementControlId = string.Empty;
        private readonly UIAElementFactory elementFactory = new UIAElementFactory();
        /// <summary>
        /// Cleared in the finally block of GenerateSnapshot, so entries do not carry over from one
        /// snapshot to the next.
        /// </summary>
        private Dictionary<IUIAutomationElement, UIAElementInfo> processedAutomationElements = new Dictionary<IUIAutomationElement, UIAElementInfo>();

        // Constructor.
        public UIASnapshotGenerator(WindowHandleInfo windowHandleInfo, IntPtr captureConfigHandle)
        {
            this.windowHandleInfo = windowHandleInfo;
            this.CaptureConfigurationHandle = captureConfigHandle;
        }

        /// <summary>
        /// Returns 0 in three cases: the walk succeeds, the root window disappears during the walk,
        /// or no root automation element is obtained. In that last case RootUIAElement keeps its
        /// previous value. A non-success code from a capturer is returned unchanged. An
        /// InvalidOperationException or COMException escaping the walk clears RootUIAElement.
        /// </summary>
        public int GenerateSnapshot()
        {
            int nErrorCode = 0;

            try
            {
                // Prime the table.
                UIATabItem.MarkTabItemsInCacheAsUnreferenced();
                IUIAutomationElement rootAutomationElement = AutomationElementFromWindowHandle(this.windowHandleInfo.WindowHandle);
                if (rootAutomationElement != null)
                {
                    nErrorCode = ProcessAutomationElement(rootAutomationElement, null);
                    // A vanished root yields an empty snapshot instead of an error.
                    if (nErrorCode == (int)ErrorCodes.WINDOW_NOT_AVAILABLE)
                    {
                        this.RootUIAElement = null;
                        nErrorCode = 0;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                this.RootUIAElement = null;
            }
            catch (COMException)
            {
                this.RootUIAElement = null;
            }
            finally
            {
                // Runs whether the walk succeeds or throws, so the tab item cache call always
                // pairs with the one made at the start of the try.
                processedAutomationElements.Clear();
                UIATabItem.ClearUnreferencedTabItemsFromCache();
            }

            return nErrorCode;
        }

        /// <summary>
        /// Returns false for WebView and WebBrowser class names, ignoring case. It also returns
        /// false for an Internet Explorer_Server root that is either a list itself or has exactly
        /// one child that is a list; in those two root cases it sets isComboboxDropdownWindow to
        /// true. In every other case it returns true and leaves the flag untouched. It reads only
        /// cached control type and children.
        /// </summary>
        public bool ShouldCaptureChildren(IUIAutomationElement automationElement,
                                          string uiaClassName,
                                          bool isRootElement,
                                          ref bool isComboboxDropdownWindow)
        {
            bool result = true;
            if ((string.Compare(uiaClassName, @"WebView", true) == 0) ||
               (string.Compare(uiaClassName, @"WebBrowser", true) == 0))
            {
                result = false;
            }
            else if (string.Compare(uiaClassName, @"Internet Explorer_Server", true) == 0)
            {
                // This class can be in two places. Under a window as the content of a web browser (the ControlType
                // is Pane), or as the root of a combo box dropdown, either as a list itself or holding a single list.
                if (isRootElement)
                {
                    if (automationElement.CachedControlType == (int)ControlType.List)
                    {
                        result = false; isComboboxDropdownWindow = true;
                    }
                    else
                    {
                        IUIAutomationElementArray children = automationElement.GetCachedChildren();
                        if (children != null)
                        {
                            if (children.Length == 1)
                            {
                                IUIAutomationElement child = children.GetElement(0);
                                if ((child != null) && (child.CachedControlType == (int)ControlType.List))
                                {
                                    result = false;
                                    isComboboxDropdownWindow = true;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        // Method that processes an IUIAutomationElement using the UIAElement class.
        // The root element is obtained from the window handle. Children are taken from the cached
        // children held by the element info.
        private int ProcessAutomationElement(IUIAutomationElement automationElement, UIAElement parentUIAElement)
        {
            int nErrorCode = (int)ErrorCodes.ERROR_SUCCESS;
            UIAElement uiaAutomationElement = null;
            // Set by either catch. It turns any COM or invalid-operation failure while handling
            // this element into WINDOW_NOT_AVAILABLE.
            bool windowNotAvailable = false;

            try
            {
                // Determine whether this is an element we care about for capture. If not, skip it and continue the tree walk
                if (ShouldProcessAutomationElement(automationElement))
                {
                    // Returns null only for a null automation element. In that case nothing is
                    // created and success is returned.
                    UIAElementInfo elementInfo = ElementInfoFromAutomationElement(automationElement, parentUIAElement);
                    if (elementInfo != null)
                    {
                        // A null capturer means this element is bypassed. It is not added to the
                        // tree, but its children are still walked and attached to
                        // parentUIAElement, or become roots themselves when that is null.
                        uiaAutomationElement = elementFactory.CreateUIAElement(elementInfo);
                        UIAElement parentOfChildElements = parentUIAElement; // Assume that the created element is bypassed, for children the parent of this element is the parent of it.
                        if (uiaAutomationElement != null)
                        {
                            parentOfChildElements = uiaAutomationElement; // This element was not bypassed, any children would have this as their parent.
                            if (parentUIAElement != null)
                            {
                                parentUIAElement.AddChildControl(uiaAutomationElement);
                            }
                            else
                            {
                                // With no parent, this capturer becomes the root, which also sets
                                // the control ID handed to every element info built after it.
                                this.RootUIAElement = uiaAutomationElement;
                            }

                            // Control commands run before information is collected. Any
                            // non-success code skips collection, children and post-collect
                            // filtering for this element and is returned to the caller, which then
                            // stops walking its own remaining children.
                            nErrorCode = uiaAutomationElement.PerformControlCommands(this.CaptureConfigurationHandle);
                            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
                            {
                                nErrorCode = uiaAutomationElement.CollectInformation(this.CaptureConfigurationHandle);
                            }
                        }

                        // Bypassed elements also reach here with success, so their subtrees are
                        // still captured.
                        if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
                        {
                            // Now process children
                            IUIAutomationElementArray children = elementInfo.AutomationElementChildren;
                            if (children != null)
                            {
                                // Children come from the element info's AutomationElementChildren
                                // and are visited in array order, each recursing with
                                // parentOfChildElements as its parent.
                                for (int childIndex = 0; childIndex < elementInfo.AutomationElementChildren.Length; childIndex++)
                                {
                                    IUIAutomationElement childAutomationElement = elementInfo.AutomationElementChildren.GetElement(childIndex);
                                    nErrorCode = ProcessAutomationElement(childAutomationElement, parentOfChildElements);
                                    // A child that vanished, such as a tooltip that closed, is
                                    // dropped and its siblings continue. Any other code stops the
                                    // loop and, because nErrorCode is no longer success, skips
                                    // this element's FilterPostCollect.
                                    if (nErrorCode == (int)ErrorCodes.WINDOW_NOT_AVAILABLE)
                                    {
                                        // It is possible that this is a tooltip element that's gone, continue.
                                        nErrorCode = (int)ErrorCodes.ERROR_SUCCESS;
                                    }
                                    else if ((nErrorCode != (int)ErrorCodes.ERROR_SUCCESS) && (nErrorCode != (int)ErrorCodes.WINDOW_NOT_AVAILABLE))
                                    {
                                        break; // Actual error, something wrong deeper in the control tree.
                                    }
                                }
                            }
                        }

                        // Allow any filtering that requires information from children.
                        if ((uiaAutomationElement != null) && (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS))
                        {
                            // Runs after every child has been added, so filters such as header
                            // numbering or clipping parent reassignment see the complete child
                            // list.
                            nErrorCode = uiaAutomationElement.FilterPostCollect(this.CaptureConfigurationHandle);
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                windowNotAvailable = true;
            }
            catch (COMException)
            {
                windowNotAvailable = true;
            }

            if (windowNotAvailable == true)
            {
                // The capturer is removed from its parent; it is still null if the failure came
                // before the factory call. A parentless root is instead cleared by
                // GenerateSnapshot when it sees WINDOW_NOT_AVAILABLE.
                if (parentUIAElement != null)
                {
                    parentUIAElement.RemoveChild(uiaAutomationElement);
                }

                // This code replaces any earlier result, so the caller treats the element as gone
                // no matter which step failed.
                nErrorCode = (int)ErrorCodes.WINDOW_NOT_AVAILABLE;
            }

            return nErrorCode;
        }

        private UIAElementInfo ElementInfoFromAutomationElement(IUIAutomationElement automationElement,
                                                                UIAElement parentUIAElement)
        {
            UIAElementInfo elementInfo = null;

            if (elementInfo == null)
            {
                if (automationElement != null)
                {
                    // The root window URL is inherited from the parent's info and stays empty for
                    // a parentless element.
                    string parentRootWindowUrl = string.Empty;
                    UIAElementInfo uiaParentElementInfo = null;
                    if (parentUIAElement != null)
                    {
                        uiaParentElementInfo = parentUIAElement.ElementInfo;
                        if (uiaParentElementInfo != null)
                        {
                            parentRootWindowUrl = uiaParentElementInfo.RootWindowUrl;
                        }
                    }

                    // These properties must be cached
                    string automationElementClassName = automationElement.CachedClassName;
                    string automationElementAutomationId = automationElement.CachedAutomationId;

                    // A parentless element uses index 1; otherwise the parent info supplies this
                    // child's index.
                    int indexOfMatchingChild = 1;
                    if (uiaParentElementInfo != null)
                    {
                        indexOfMatchingChild = uiaParentElementInfo.GetChildClassNameIndex(automationElement);
                    }

                    // The index path is the parent's index path, a slash, then ClassName[index].
                    // For example, a root of class Window gives Window[1]. A Button child given
                    // index 2 under it gives Window[1]/Button[2], provided the parent info returns
                    // the path built for it.
                    StringBuilder uiaClassPathBuilder = new StringBuilder();
                    if (uiaParentElementInfo != null)
                    {
                        uiaClassPathBuilder.Append(uiaParentElementInfo.UIAClassPathByIndex);
                        uiaClassPathBuilder.Append("/");
                    }
                    uiaClassPathBuilder.Append(automationElementClassName);
                    uiaClassPathBuilder.Append("[");
                    uiaClassPathBuilder.Append(indexOfMatchingChild);
                    uiaClassPathBuilder.Append("]");

                    StringBuilder uiaClassPathByAutomationIdBuilder = new StringBuilder();
                    if (uiaParentElementInfo != null)
                    {
                        uiaClassPathByAutomationIdBuilder.Append(uiaParentElementInfo.UIAClassPathByAutomationId);
                        uiaClassPathByAutomationIdBuilder.Append("/");
                    }
                    uiaClassPathByAutomationIdBuilder.Append(automationElementClassName);
                    // The automation ID form is used only when there is a parent and the ID is
                    // non-empty; otherwise the index segment is used, so a root's two paths are
                    // identical. For example, a Button with ID ok under Window[1] gives
                    // Window[1]/Button[@AutomationId='ok'].
                    if ((uiaParentElementInfo != null) && !string.IsNullOrEmpty(automationElementAutomationId))
                    {
                        uiaClassPathByAutomationIdBuilder.Append(@"[@AutomationId='");
                        uiaClassPathByAutomationIdBuilder.Append(automationElementAutomationId);
                        uiaClassPathByAutomationIdBuilder.Append(@"']");
                    }
                    else
                    {
                        uiaClassPathByAutomationIdBuilder.Append("[");
                        uiaClassPathByAutomationIdBuilder.Append(indexOfMatchingChild);
                        uiaClassPathByAutomationIdBuilder.Append("]");
                    }

                    string uiaClasspPath = uiaClassPathBuilder.ToString();
                    string uiaClasspPathByAutomationId = uiaClassPathByAutomationIdBuilder.ToString();

                    bool isRootUIAWindowHandle = false;
                    // Only the CoreWindow class name, matched ignoring case, marks the element as
                    // a root UIA window handle.
                    if (string.Compare(automationElementClassName, @"Windows.UI.Core.CoreWindow", true) == 0)
                    {
                        isRootUIAWindowHandle = true;
                    }

                    // Elements without their own native window use the window of their parent.
                    WindowHandleInfo windowHandleInfo = new WindowHandleInfo(automationElement.CachedNativeWindowHandle);
                    // A zero handle is kept when there is no parent info or the parent has no
                    // handle info.
                    if ((windowHandleInfo.WindowHandle == IntPtr.Zero) && (uiaParentElementInfo != null) && (uiaParentElementInfo.WindowHandleInfo != null))
                    {
                        windowHandleInfo = uiaParentElementInfo.WindowHandleInfo;
                    }

                    elementInfo = new UIAElementInfo(automationElement,
                                                    automationElement.CachedName,
                                                     automationElementClassName,
                                                     automationElementAutomationId,
                                                     windowHandleInfo,
                                                     uiaClasspPath,
                                                     uiaClasspPathByAutomationId,
                                                     this.rootUIAElementControlId,
                                                     parentRootWindowUrl,
                                                     isRootUIAWindowHandle,
                                                     this,
                                                     parentUIAElement);
                }
            }

            return elementInfo;
        }

        // Determine whether an element is one we should bypass on tree walk
        private bool ShouldProcessAutomationElement(IUIAutomationElement automationElement)
        {
            // Returning false skips the whole subtree, because ProcessAutomationElement walks
            // children only for processed elements. Offscreen windows, data items and header items
            // are skipped, while other offscreen elements are kept. On-screen elements are skipped
            // only when their cached name is exactly DCompTargetWindow.
            bool ret = true;

            int offscreenState = automationElement.CachedIsOffscreen;
            if (offscreenState != 0)
            {
                // These can come and go without being good captured, bypass them.
                int ct = automationElement.CachedControlType;
                if (ct == (int)ControlType.Window)
                {
                    ret = false;
                }
                else if (ct == (int)ControlType.DataItem)
                {
                    ret = false;
                }
                else if (ct == (int)ControlType.HeaderItem)
                {
                    ret = false;
                }
            }
            else
            {
                // Windows 10 App specific
                if (automationElement.CachedName == @"DCompTargetWindow")
                {
                    ret = false;
                }
            }

            return ret;
        }

        // Obtains the root element for a window handle with its properties and children cached.
        private static IUIAutomationElement AutomationElementFromWindowHandle(IntPtr windowHandle)
        {
            // Written by the worker thread and read after Join. It stays null if the handle yields
            // no element, a COMException occurs, or the wait times out.
            IUIAutomationElement rootAutomationElement = null;
            ThreadStart ts = delegate ()
            {
                try
                {
                    IUIAutomation automation = new CUIAutomation();
                    IUIAutomationElement element = automation.ElementFromHandle(windowHandle);
                    if (element != null)
                    {
                        IUIAutomationCacheRequest cacheRequest = automation.CreateCacheRequest();
                        // The raw view filter keeps every element, not just control view or
                        // content view elements.
                        cacheRequest.TreeFilter = automation.RawViewCondition;
                        // This request caches only the root and its direct children.
                        cacheRequest.TreeScope = TreeScope.TreeScope_Element | TreeScope.TreeScope_Children;
                        // The cached elements hold no live reference and serve only their cached
                        // properties and patterns, so the walk reads Cached members.
                        cacheRequest.AutomationElementMode = AutomationElementMode.AutomationElementMode_None;
                        foreach (var propertyId in UIAElementInfo.CachedPropertyIds)
                        {
                            cacheRequest.AddProperty((int)propertyId);
                        }

                        foreach (var patternId in UIAElementInfo.CachedPatternIds)
                        {
                            cacheRequest.AddPattern((int)patternId);
                        }

                        // BuildUpdatedCache returns a new element carrying the cache, and that
                        // element is the one returned.
                        rootAutomationElement = element.BuildUpdatedCache(cacheRequest);
                    }
                }
                catch (COMException)
                {
                    // Handled with null return.
                }
            };

            // Starting in Windows 8, the ElementFromHandle returns error code UIA_E_ELEMENTNOTENABLED unless the calling
            // code is operating in an MTA thread. Perform this within a new MTA operating thread with a time out.
            Thread mtaThread = new Thread(ts);
            // Being a background thread, it does not keep the process alive if it hangs.
            mtaThread.IsBackground = true;
            mtaThread.Name = @"GetAutomationElementFromWindowHandleThread";
            mtaThread.SetApartmentState(ApartmentState.MTA);
            mtaThread.Start();
            // Waits at most 5000 ms. On timeout the result is discarded and null is returned, so
            // GenerateSnapshot returns 0 without walking.
            if (!mtaThread.Join(5000))
            {
                // Abort the thread, result is null, continue.
                mtaThread.Abort();
                rootAutomationElement = null;
            }

            return rootAutomationElement;
        }
    }
}
