using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    /// <summary>
    /// Basic UIAutomation element
    /// </summary>
    class UIAElement : CaptureElement
    {
        /// <summary>
        /// Delegate for actions to be taken on UIAElements
        /// </summary>
        protected internal delegate void UIAElementActionFn(UIAElement uiaElement, UIAElement parentUIAElement);

        /// <summary>
        /// Delegate to determine if an action should be applied
        /// </summary>
        protected delegate bool ShouldApplyFn(UIAElement uiaElement, ref bool continueChildDescent);

        /// <summary>
        /// Result of a capture method that finished without a final result: processing goes on.
        /// </summary>
        protected const int SUCCESS = 0;

        /// <summary>
        /// Result of a control command that changed the control and was rewritten to NoOp.
        /// </summary>
        protected const int SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS = DNET11.ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;

        /// <summary>
        /// The encapsulated ElementInfo member
        /// </summary>
        public readonly UIAElementInfo ElementInfo;

        /// <summary>
        /// Whether the UIA element has had the KeyboardFocus captured.  Used to
        /// indicate that input (button clicks, keys being pressed) will be
        /// directed at UIA element
        /// </summary>
        public readonly bool IsFocused;

        /// <summary>
        /// Whether the UIA element can have the KeyboardFocus applied to it
        /// </summary>
        public readonly bool IsKeyboardFocusable;

        /// <summary>
        /// Whether the UIA element is interactive.  Some elements may be visible
        /// but not interactive (static text)
        /// </summary>
        public readonly bool IsEnabled;

        /// <summary>
        /// Whether the UIA window control element is visible(can be seen//does not mean it is
        /// on top of other windows)
        /// </summary>
        public readonly bool IsVisible;

        /// <summary>
        /// Maintained to handle pecularities where the actual children of a UIA Element 
        /// by framework will have a different archetype than what a particular
        /// framework dictates.  An example is the Header Items in a WPF ListView.  When
        /// a control is being captured as a GenericControl but is acutally a list box with header items,
        /// we need to inspect the children... but they are are Header Items as far as UIA is reporting
        /// </summary>
        private ArrayList postProcessingChildrenWithInvalidArchetypes;

        /// <summary>
        /// Dictionary of an archetype to an integer.  Under certain conditions (i.e. virtualized lists) 
        /// list item children do not have a runtime id that can be used to differentiate them.
        /// We'll keep track of instances of archetypes and append it to the name of the archetype
        /// to generate a unique id
        /// </summary>
        private Dictionary<string, int> childCountByArcheTypeWNoRunTimeIds = new Dictionary<string, int>();


        /// <summary>
        /// UIAFrameworkId For the UIA_FrameworkIdPropertyId - Win32, WinForms, Edge, MicrosoftMLInbox, XAML, DirectUI
        /// </summary>
        public readonly string UIAFrameworkId = String.Empty; 

        /// <summary>
        /// Screen relative rectangle of the control.
        /// </summary>
        public Rectangle ScreenRelativeRectangle = Rectangle.Empty;

        /// <summary>
        /// AutomationId of control
        /// </summary>
        public readonly string AutomationId = String.Empty;

        /// <summary>
        /// UIAName value of element
        /// </summary>
        public readonly string UIAName = String.Empty;

        /// <summary>
        /// UIAClassName value of element
        /// </summary>
        public readonly string UIAClassName = String.Empty;

        /// <summary>
        /// user determined screen rectangle.  Most controls will be equal to the control rect.
        /// </summary>
        public readonly Rectangle UIABoundingRectangle = Rectangle.Empty;


        /// <summary>
        /// Ctor for a UIAElement.  This is the concrete implementation of CaptureElement
        /// that will wire up the UI Automation object to the capture mechanism.
        /// </summary>
        /// <param name="elementInfo">UIAElmentInfo encapsulated by UIAElement</param>
        /// <param name="archetype">Archetype to give element</param>
        public UIAElement(UIAElementInfo elementInfo, string archetype)
            : base(ControlIdFromElementInfo(elementInfo, archetype), archetype)
        {
            ElementInfo = elementInfo;

            UIABoundingRectangle = ElementInfo.BoundingRectangle;													 
            AutomationId = ElementInfo.AutomationId;
            UIAName = ElementInfo.UIAName;
            UIAClassName = ElementInfo.UIAClassName;

            // Focused only when both the element has keyboard focus and its hosting window has
            // focus. An element that is focused inside an inactive window does not count.
            IsFocused = ElementInfo.HasKeyboardFocus && ElementInfo.WindowHandleInfo.HasFocus;
            IsKeyboardFocusable = ElementInfo.IsKeyboardFocusable;
            IsEnabled = ElementInfo.IsEnabled;
            IsVisible = ElementInfo.WindowHandleInfo.IsVisible;
            UIAFrameworkId = elementInfo.UIAFrameworkId;

            // The element info may supply null strings; they are normalised to empty so that
            // comparisons and property output never see null.
            if (AutomationId == null)
            {
                AutomationId = String.Empty;
            }
            if (UIAName == null)
            {
                UIAName = System.String.Empty;
            }
            if (UIAClassName == null)
            {
                UIAClassName = System.String.Empty;
            }

            // Stays Empty when the bounding rectangle is empty or unusable, and also when reading
            // it throws InvalidCastException.
            ScreenRelativeRectangle = System.Drawing.Rectangle.Empty;
            try
            {
                if (!UIABoundingRectangle.IsEmpty && 
                    !(Double.IsInfinity(UIABoundingRectangle.X)) &&
                    !(Double.IsInfinity(UIABoundingRectangle.Y)) &&
                    !(Double.IsInfinity(UIABoundingRectangle.Width)) &&
                    !(Double.IsInfinity(UIABoundingRectangle.Height)) &&
                    !(Double.IsNaN(UIABoundingRectangle.X)) &&
                    !(Double.IsNaN(UIABoundingRectangle.Y)) &&
                    !(Double.IsNaN(UIABoundingRectangle.Width)) &&
                    !(Double.IsNaN(UIABoundingRectangle.Height)))
                {
                    ScreenRelativeRectangle = new System.Drawing.Rectangle(
                        UIABoundingRectangle.X,
                        UIABoundingRectangle.Y,
                        UIABoundingRectangle.Width,
                        UIABoundingRectangle.Height);
                }
            }
            catch (InvalidCastException)
            {
                // seems that read of uiABoundingRect can sometimes result in cast exception
                ScreenRelativeRectangle = System.Drawing.Rectangle.Empty;
            }
        }

        #region child management and heirarchy

        /// <summary>
        /// Adds to this element's child controls collection
        /// If the element is a Window type, the child is inserted at the beginning of the children
        /// </summary>
        /// <param name="childToAdd">CaptureElement under control</param>
        public override void AddChildControl(CaptureElement childToAdd)
        {
            // Windows go to the front of the children so they are processed first, except combobox
            // drop-down windows. Those keep their normal place because their rectangle is close to
            // the combobox's own.
            if (childToAdd.GetArchetype() == "Window")
            {
                // don't move windows childup for combobox dropdowns or will break as those
                // combobox and dropdown window rectangles are similar in size
                bool isComboboxDropdownWindow = false;
                UIAElement uiaElement = (childToAdd as UIAElement);
                if (uiaElement != null)
                {
                    isComboboxDropdownWindow = uiaElement.ElementInfo.IsComboboxDropdownWindow;
                }
                
                if (!isComboboxDropdownWindow)
                {
                    this.childControls.Insert(0, childToAdd);
                }
                else
                {
                    base.AddChildControl(childToAdd);
                }
            }
            else
            {
                bool enterAtEnd = true;
                // Non-window children go in front of the first existing non-window sibling that
                // overlaps them and that UI Automation reports as the element actually under the
                // centre of the overlap. If no sibling qualifies, the child is appended.
                if (this.childControls.Count > 0)
                {
                    int insertPos = 0;
                    for (insertPos = 0; insertPos < this.childControls.Count; insertPos++)
                    {
                        UIAElement currentUIAChild = this.childControls[insertPos] as UIAElement;
                        if (currentUIAChild != null && 
                            currentUIAChild.GetArchetype() != "Window" &&
                            ((childToAdd as UIAElement).ScreenRelativeRectangle.IntersectsWith(currentUIAChild.ScreenRelativeRectangle)))
                        {
                            Rectangle intersectionRect = Rectangle.Intersect((childToAdd as UIAElement).ScreenRelativeRectangle, currentUIAChild.ScreenRelativeRectangle);
                            // Centre of the overlap, using integer halves. For example, an overlap
                            // of X=10, Y=20, W=31, H=9 probes the point (25, 24).
                            tagPOINT tagPoint = new tagPOINT() { x = intersectionRect.X + intersectionRect.Width/2, y = intersectionRect.Y + intersectionRect.Height/2 };
                            // Hit-tests the live screen, so the resulting order depends on what is
                            // on top at capture time, not only on the tree.
                            var automationElementFromPoint = AutomationElementFromPoint(tagPoint);
                            if (automationElementFromPoint != null)
                            {
                                bool areAtPointTheSame = false;
                                int[] newTestRuntimeId = UIAElementInfo.TryGetRuntimeId(automationElementFromPoint);
                                // Runtime ids are compared when both sides have them; an empty
                                // array means the id was not available.
                                if (newTestRuntimeId.Length > 0 && currentUIAChild.ElementInfo.RuntimeId.Length > 0)
                                {
                                    areAtPointTheSame = EqualRuntimeIds(newTestRuntimeId, currentUIAChild.ElementInfo.RuntimeId);
                                }
                                else
                                {
                                    // Without runtime ids, only the identity of the COM wrapper
                                    // objects is compared, which can report "different" for the
                                    // same element.
                                    areAtPointTheSame = automationElementFromPoint == currentUIAChild.ElementInfo.AutomationElement;
                                }

                                if (areAtPointTheSame)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // insertPos equals Count only when the loop ran to the end without breaking,
                    // and in that case the child is appended.
                    if (insertPos < this.childControls.Count)
                    {
                        this.childControls.Insert(insertPos, childToAdd);
                        enterAtEnd = false;
                    }
                }

                if (enterAtEnd)
                {
                    base.AddChildControl(childToAdd);
                }
            }
        }

        /// <summary>
        /// Thread to get an AutomationElement at a specific point
        /// </summary>
        /// <param name="tagPoint">The point to check</param>
        /// <returns></returns>
        private static IUIAutomationElement AutomationElementFromPoint(tagPOINT tagPoint)
        {
            IUIAutomationElement retval = null;
            // The hit test runs on a separate MTA background thread with a fresh automation
            // object, so a hung provider cannot block the calling thread past the timeout.
            System.Threading.ThreadStart threadStart = delegate
            {
                IUIAutomation iuia = (CUIAutomation)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("FF48DBA4-60EF-4201-AA87-54103EEF594E")));
                // experience/testing found that sometime this '.ElementFromPoint' call throws
                // a COM exception - seems just trying once again works though
                int numRetries = 0;
                // Up to 3 attempts. A COMException counts as a failed attempt, and the loop stops
                // at the first non-null result.
                while (numRetries < 3 && retval == null)
                {
                    try
                    {
                        retval = iuia.ElementFromPoint(tagPoint);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        retval = null;
                    }
                    numRetries++;
                }
            };

            var thread = new System.Threading.Thread(threadStart);
            thread.IsBackground = true;
            thread.Name = "GetAutomationElementFromPointThread";
            thread.SetApartmentState(System.Threading.ApartmentState.MTA);
            thread.Start();
            // Waits at most 5000 ms. On timeout the thread is aborted and null is returned, which
            // callers treat as "no element at this point".
            if (thread.Join(5000) == false)
            {
                // We have waited 5 seconds for the thread to complete which it has failed
                // to do.  Abort the thread and assume that we have failed to capture this
                // control.
                thread.Abort();
                retval = null;
            }
            return retval;
        }
        #endregion child management and heirarchy

        /// <summary>
        /// Get the Unmanaged type of the control;
        /// </summary>
        /// <returns>string value of the control type</returns>
        public override string GetSubType()
        {
            // For example, archetype "ListBox" gives "UIA ListBox".
            return "UIA " + GetArchetype();
        }

        #region CaptureElement Overrides

        /// <summary>
        /// Adds the UIAElement properties for the object
        /// </summary>
        /// <param name="captureConfigHandle">The capture configuration handle</param>
        /// <returns>Status indicator</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Call the CaptureElement's CollectInformation routine to set up and add the basic properties
            int retval = base.CollectInformation(captureConfigHandle);
            if (retval == 0)
            {
                // The control rectangle is passed twice because this element has no separate
                // client area at this point. Scroll bar handling may later replace "Screen
                // Relative Client Rectangle".
                Rectangle cr = ScreenRelativeRectangle;

                bool hscrollVisible = false;
                this.AddBaseProperties(this.IsEnabled, this.IsVisible, this.IsFocused, false, this.ScreenRelativeRectangle, 
                    cr, false, hscrollVisible);

                this.AddProperty("UIA Class Name", false, this.UIAClassName);
                this.AddProperty("UIA Name", false, this.UIAName);
                this.AddProperty("UIA Class Path By Index", false, this.ElementInfo.UIAClassPathByIndex);
                this.AddProperty("UIA Class Path By Automation Id", false, this.ElementInfo.UIAClassPathByAutomationId);
                // "Name" and "Automation Id" both carry the AutomationId; UIAName is recorded
                // separately as "UIA Name".
                this.AddProperty("Name", false, this.AutomationId);
                this.AddProperty("Automation Id", false, this.AutomationId);
            }


            return retval;
        }

        /// <summary>
        /// Adds the UIAElement commands for the object
        /// </summary>
        /// <param name="captureConfigHandle">The capture configuration handle</param>
        /// <returns>Status indicator</returns>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            // Return codes: 0 means continue, -335 means a scroll-into-view command could not be
            // performed, and -521 means a command changed the UI so the capture has to be
            // refreshed. The loop stops at the first non-zero code.
            int errorCode = base.PerformControlCommands(captureConfigHandle);
            if (errorCode == 0)
            {
                // Add supported control commands
                if (this.IsFocusControlCommandSupported())
                {
                    AddSupportedControlCommand("Focus");
                }

                // Determine supported commands
                bool scrollabilityCheckPerformed = (this.GetScrollItemPattern(true) != null);
                if (scrollabilityCheckPerformed)
                {
                    AddSupportedControlCommand("ScrollIntoViewSimple");
                }
            
            
                // Process supported control commands
                bool needsUpdate = false;
                bool completed = false;

                ICollection controlCommands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                foreach (ControlCommandInfo currCommand in controlCommands)
                {
                    if (currCommand.Name == "Focus")
                    {
                        try
                        {
                            ElementInfo.AutomationElement.SetFocus();
                            completed = true;
                            needsUpdate = true;
                        }
                        catch (System.InvalidOperationException)
                        {
                            // From MSDN - InvalidOperationException is thrown if the given element is off 
                            // the desktop, or if it is not a keyboard focusable element, or if the 
                            // underlying UI is any type of exclusive window, such as a top-level menu, 
                            // and try to set focus on a non-child element.
                            completed = true;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
							// Focus failures still count as completed, so the command is rewritten
							// to NoOp and is not retried; focus problems never produce an error
							// code.
							completed = true;
                        }
                    }
                    else if (currCommand.Name == "ScrollIntoViewSimple")
                    {
                        if (scrollabilityCheckPerformed)
                        {
                            try
                            {
                                IUIAutomationScrollItemPattern scrollItemPattern = GetScrollItemPattern(false);
                                if (scrollItemPattern != null)
                                {
                                    scrollItemPattern.ScrollIntoView();
                                    completed = true;
                                    needsUpdate = true;
                                }
                                else
                                {
                                    // A missing live pattern or a failed ScrollIntoView ends
                                    // command processing with ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN.
                                    errorCode = DNET11.ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN;
                                }
                            }
                            catch (System.InvalidOperationException)
                            {
                                // From MSDN - InvalidOperationException is thrown if the given element is off 
                                // the desktop, or if it is not a keyboard focusable element, or if the 
                                // underlying UI is any type of exclusive window, such as a top-level menu, 
                                // and try to set focus on a non-child element.
                                errorCode = DNET11.ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN;
                            }
                            catch (System.Runtime.InteropServices.COMException)
                            {
                                errorCode = DNET11.ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN;
                            }
                        }
                        else
                        {
                            errorCode = DNET11.ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN;
                        }
                    }

                    if (errorCode == 0)
                    {
                        if (completed)
                        {
                            // Rewrites a finished command to NoOp so that a re-capture does not
                            // run it again.
                            CaptureConfiguration.UpdateControlCommand(captureConfigHandle, currCommand, "NoOp", currCommand.Name, "STRING");
                        }
                    }

                    if (errorCode == 0)
                    {
                        if (needsUpdate)
                        {
                            // After a successful Focus or ScrollIntoView, -521 is returned to
                            // request a fresh capture; because of the break below, at most one
                            // state-changing command runs per pass.
                            errorCode = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                        }
                    }

                    if (errorCode != 0)
                    {
                        break;
                    }
                }
            }

            return errorCode;
        }

        
        /// <summary>
        /// Pre process capture.  Maintain assumptions used to perform modifications to the 
        /// capture results
        /// </summary>
        /// <returns></returns>
        protected override int DoPrePostProcessing()
        {
            int errorCode = base.DoPrePostProcessing();
            if (errorCode == 0)
            {
                // Store children atries with invalid configurations
                postProcessingChildrenWithInvalidArchetypes = GetChildrenItemsWithInvalidArchetypes();
            }

            return errorCode;
        }

        /// <summary>
        /// Process after the capture.  Handle actions to take based what we have found.
        /// </summary>
        /// <returns></returns>
        protected override int DoPostProcessing()
        {
            int result = base.DoPostProcessing();

            if (result == 0)
            {

                // -- Pairing with child lists for combo boxes --
                if (postProcessingChildrenWithInvalidArchetypes != null)
                {
                    // some list boxes get captured as Generic controls but actually have child list items
                    // we need to reace instances where list boxes get captured as generic... to correct
                    // this issue
                    // this can be useful for scenarios where there is a list box control that has
                    // children list items but is captured as generic control (maybe some blank categories 
                    // with no children are part of the listbox)

                    // helper function
                    static bool HasListItem(UIAElement element) =>
                    element.GetArchetype() is "ComboBox" or "ListBox";

                    // Only direct ComboBox and ListBox children are searched for a matching
                    // element.
                    List<UIAElement> listForComboMatching = new List<UIAElement>(
                       FindAllChildren(HasListItem));

                    if (listForComboMatching.Count > 0)
                    {
                        var convertedArchetypeIds = new List<CaptureElement>();

                        // An invalid-archetype child is dropped from this element when some
                        // ComboBox or ListBox child already holds a direct child with the same
                        // control id. That way the item appears once, under the list.
                        foreach (CaptureElement element in postProcessingChildrenWithInvalidArchetypes)
                        {
                            // compare by matching controld ids
                            string controlIdToMatch = element.ControlID;
                            Predicate<UIAElement> hasSameControlId = childElement => childElement.ControlID == controlIdToMatch;


                            foreach (UIAElement matchingUIAElement in listForComboMatching)
                            {
                                if (matchingUIAElement.FindFirstChild(hasSameControlId) != null)
                                {
                                    convertedArchetypeIds.Add(element);
                                    break;
                                }
                            }
                        }

                        // Removal happens in a second loop because the list being iterated above
                        // cannot be modified during the foreach.
                        foreach (CaptureElement captureElemenetToRemove in convertedArchetypeIds)
                        {
                            postProcessingChildrenWithInvalidArchetypes.Remove(captureElemenetToRemove);
                            RemoveChild(captureElemenetToRemove);
                        }
                    }

                    // Whatever was not matched to a list stays in the tree and is downgraded to
                    // GenericControl.
                    foreach (CaptureElement captureElemenetToReArchetype in postProcessingChildrenWithInvalidArchetypes)
                    {
                        captureElemenetToReArchetype.SetArchetype("GenericControl");
                    }

                }

                // -- Special processing for certain UIA controls --
                if (UIAFrameworkId == "XAML" && AutomationId == "semanticZoom")
                {
                    IUIAutomationTogglePattern togglePattern = GetTogglePattern(true);
                    if (togglePattern != null)
                    {
                        UIAElement scrollViewer = FindFirstChild(uiaElement =>
                        {
                            return uiaElement.GetType() == typeof(UIAScrollViewer);
                        });
                        if (scrollViewer != null && scrollViewer.childControls.Count == 2)
                        {
                            // When the toggle is On, child 0 is marked visible and child 1 hidden.
                            // Child 0 is then removed and re-added through AddChildControl, which
                            // places it by the overlap rule instead of at index 0.
                            if (togglePattern.CachedToggleState == ToggleState.ToggleState_On)
                            {
                                (scrollViewer.childControls[0] as UIAElement).AddProperty(new CapturedProperty("Visible", false, true));
                                (scrollViewer.childControls[1] as UIAElement).AddProperty(new CapturedProperty("Visible", false, false));
                                UIAElement selectedElement = scrollViewer.childControls[0] as UIAElement;
                                scrollViewer.RemoveChild(selectedElement);
                                scrollViewer.AddChildControl(selectedElement);
                            }
                            else if (togglePattern.CachedToggleState == ToggleState.ToggleState_Off)
                            {
                                (scrollViewer.childControls[0] as UIAElement).AddProperty(new CapturedProperty("Visible", false, false));
                                (scrollViewer.childControls[1] as UIAElement).AddProperty(new CapturedProperty("Visible", false, true));
                            }
                        }
                    }
                }

                // -- menus sometimes appear over and underneath other objects.  move the object up to be captured first to keep order predictable
                {
                    // Special processing for MenuPopups and things that have menus...
                    List<UIAElement> menuMatchingChildren = new List<UIAElement>(
                        FindAllChildren((childElement) => { return childElement.GetArchetype() == "Menu"; })
                    );

                    // All matches are removed before any are re-added, so each re-insertion is
                    // compared only against non-menu siblings.
                    foreach (UIAElement childToRemove in menuMatchingChildren)
                    {
                        RemoveChild(childToRemove);
                    }

                    foreach (UIAElement childtoAdd in menuMatchingChildren)
                    {
                        this.AddChildControl(childtoAdd);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Performs optional post-capture filtering on this UIAElement's captured properties.
        /// </summary>
        /// <param name="captureConfigHandle">A handle to the current capture configuration settings.</param>
        /// <returns>The updated execution result value.</returns>
        public int FilterPostCollect(IntPtr captureConfigHandle)
        {
            // Perform common capture filtering
            return DoPostCollectFiltering(captureConfigHandle);
        }

        /// <summary>
        /// Removes the reference to the child element from the children list.  Used by UIAElements
        /// that child elements need to be removed from the capture such as may have been pulled
        /// from another part of the tree.
        /// </summary>
        /// <param name="childCapElement"></param>
        public void RemoveChild(CaptureElement childCapElement)
        {
            this.childControls.Remove(childCapElement);
        }


        /// <summary>
        /// Determines whether the control can be focused 
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsFocusControlCommandSupported()
        {
            
            return this.IsKeyboardFocusable;
        }

        /// <summary>
        /// Performs post-collect filtering on the current UIAElement.
        /// </summary>
        /// <param name="captureConfigHandle">A handle to the current capture configuration settings.</param>
        /// <returns>The updated execution result value.</returns>
        /// <remarks>Developers can replace this method or overload it to provide unique results in customizations.
        /// </remarks>
        protected virtual int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            UIAScrollBar vertUIAScrollBar = null;
            UIAScrollBar horzUIAScrollBar = null;

            foreach (CaptureElement currCaptureElement in childControls)
            {
                UIAScrollBar currScroll = currCaptureElement as UIAScrollBar;
                // Only visible scroll bar children with a non-zero width and height are
                // considered, and only the first one of each orientation.
                if (currScroll != null && currScroll.IsVisible && 
                    currScroll.ScreenRelativeRectangle.Width > 0 && 
                    currScroll.ScreenRelativeRectangle.Height > 0)
                {
                    if (currScroll.IsVertical)
                    {
                        // we only need the first- there seems to be 
                        // an issue with re-captures to update from
                        // certain UIA datasources
                        if (vertUIAScrollBar == null)
                        {
                            vertUIAScrollBar = currScroll;
                        }
                    }
                    else
                    {
                        if (horzUIAScrollBar == null)
                        {
                            horzUIAScrollBar = currScroll;
                        }
                    }
                }
            }

            Rectangle newClientRectangle = this.ScreenRelativeRectangle;

            bool addUpdateScrollBars = false;
            // A scroll bar is adopted only if it touches this element's border. Its thickness is
            // then taken off the client rectangle. For example, a 300-wide control with a 17-wide
            // vertical bar gets a 283-wide client area.
            if (vertUIAScrollBar != null && vertUIAScrollBar.TouchesBorder(this.ScreenRelativeRectangle))
            {
                newClientRectangle.Width = newClientRectangle.Width - vertUIAScrollBar.ScreenRelativeRectangle.Width;
                base.VerticalScrollBar = vertUIAScrollBar.VerticalScrollBar;
                // Marked as not standalone because it now belongs to this element rather than
                // being a separate control.
                base.VerticalScrollBar.IsStandaloneControl = false;

                // The scroll bar's own children are moved up under this element.
                AdoptChildren(vertUIAScrollBar);
                addUpdateScrollBars = true;
            }

            if (horzUIAScrollBar != null && horzUIAScrollBar.TouchesBorder(this.ScreenRelativeRectangle))
            {
                newClientRectangle.Height = newClientRectangle.Height - horzUIAScrollBar.ScreenRelativeRectangle.Height;
                base.HorizontalScrollBar = horzUIAScrollBar.HorizontalScrollBar;
                base.HorizontalScrollBar.IsStandaloneControl = false;

                AdoptChildren(horzUIAScrollBar);
                addUpdateScrollBars = true;
            }

            if (addUpdateScrollBars)
            {
                AddUpdateScrollBarProperties();
				
                RemoveProperty("Screen Relative Client Rectangle");
                AddProperty("Screen Relative Client Rectangle", false, newClientRectangle);
            }

            {
                // pull up windows that are children of the captured view
                // address tooltips showing issue - also would address
                // and problems with open popups not being recognized
                var brokenWindowChildren =
                    new List<UIAElement>(ApplyToAllDescendantsByCriteria(null, new Predicate<UIAElement>(delegate (UIAElement currUIAElement) { return currUIAElement is UIAWindow; }), 1));

                foreach (UIAElement removeChildUIAElement in brokenWindowChildren)
                {
                    // Removing and then re-appending moves these windows to the end of the
                    // children while keeping their relative order.
                    this.childControls.Remove(removeChildUIAElement);
                }

                this.childControls.AddRange(brokenWindowChildren);

                return 0;
            }
        }

        #endregion CaptureElement overrides

        /// <summary>
        /// Sweeps child tree and captures children grandchildren that have any of the given automation Ids
        /// </summary>
        protected IEnumerable<UIAElement> AdoptGrandChildrenOfAllChildrenByAutomationId(params string[] automationIds)
        {
            return AdoptGrandChildrenOfAllChildrenByAutomationId((IEnumerable<string>)automationIds);
        }

        /// <summary>
        /// Sweeps child tree and captures children grandchildren that have specific automation Ids
        /// </summary>
        /// <param name="automationIds">Sets of automationIds to look for</param>
        /// <returns>Newly adopted elements</returns>
        protected IEnumerable<UIAElement> AdoptGrandChildrenOfAllChildrenByAutomationId(IEnumerable<string> automationIds)
        {
            // A child matches when its AutomationId equals any id in the list, compared
            // case-sensitively; an empty list matches nothing.
            Predicate<UIAElement> shouldApplyFn =
                new Predicate<UIAElement>(delegate (UIAElement childUIAElement)
                {
                    bool retval = false;
                    foreach (var automationId in automationIds)
                    {
                        if (automationId == childUIAElement.AutomationId)
                        {
                            retval = true;
                            break;
                        }
                    }
                    return retval;
                });
            IEnumerable<UIAElement> uiaElements = ApplyToAllDescendantsByCriteria(AdoptChildOfUIAElement, shouldApplyFn, 1);

            return uiaElements;
        }

        /// <summary>
        /// Sweeps child tree and captures children grandchildren that have any of the given types
        /// </summary>
        protected IEnumerable<UIAElement> AdoptGrandChildrenOfAllChildrenByType(params Type[] childTypes)
        {
            return AdoptGrandChildrenOfAllChildrenByType((IEnumerable<Type>)childTypes);
        }

        /// <summary>
        /// Sweeps child tree and captures children grandchildren that have specific types
        /// </summary>
        /// <param name="childTypes">Sets of types to look for</param>
        /// <returns>Newly adopted elements</returns>
        protected IEnumerable<UIAElement> AdoptGrandChildrenOfAllChildrenByType(IEnumerable<Type> childTypes)
        {
            Predicate<UIAElement> shouldApplyFn =
                new Predicate<UIAElement>(delegate (UIAElement childUIAElement)
                {
                    bool retval = false;
                    foreach (var childType in childTypes)
                    {
                        if (childType.IsInstanceOfType(childUIAElement))
                        {
                            retval = true;
                            break;
                        }
                    }
                    return retval;
                });
            IEnumerable<UIAElement> uiaElements = ApplyToAllDescendantsByCriteria(AdoptChildOfUIAElement, shouldApplyFn, 1);

            return uiaElements;
        }

        /// <summary>
        /// Sweeps child tree and captures children grandchildren that have any of the given archetypes
        /// </summary>
        protected IEnumerable<UIAElement> AdoptGrandChildrenOfAllChildrenByArchetype(params string[] archetypes)
        {
            return AdoptGrandChildrenOfAllChildrenByArchetype((IEnumerable<String>)archetypes);
        }

        /// <summary>
        /// Sweeps child tree and captures children grandchildren that have certain archetypes
        /// </summary>
        /// <param name="archetypes">Sets of archetypes to look for</param>
        /// <returns>Newly adopted elements</returns>
        protected IEnumerable<UIAElement> AdoptGrandChildrenOfAllChildrenByArchetype(IEnumerable<String> archetypes)
        {
            Predicate<UIAElement> shouldApplyFn =
                new Predicate<UIAElement>(delegate (UIAElement childUIAElement)
                {
                    bool retval = false;
                    foreach (var archetype in archetypes)
                    {
                        // String.Compare with default arguments is case-sensitive and
                        // culture-aware.
                        if (String.Compare(archetype, childUIAElement.GetArchetype()) == 0)
                        {
                            retval = true;
                            break;
                        }
                    }
                    return retval;
                });
            IEnumerable<UIAElement> uiaElements = ApplyToAllDescendantsByCriteria(AdoptChildOfUIAElement, shouldApplyFn, 1);

            return uiaElements;
        }

        /// <summary>
        /// Adopts child of UIA element to become immediate child of 
        /// another UIA element
        /// </summary>
        /// <param name="uiaElement"></param>
        /// <param name="parentUIAElement"></param>
        protected static void AdoptChildOfUIAElement(UIAElement uiaElement, UIAElement parentUIAElement)
        {
            // Called with a matched child and its parent; the parent takes over the matched
            // child's children.
            parentUIAElement.AdoptChildren(uiaElement);
        }


        /// <summary>
        /// Go through all descendants and apply actions to the UIAElementFn parameter
        /// For all the UIA Elements that qualify based on the UIAElementShouldApplyFn
        /// </summary>
        /// <param name="actionFn">Funciton to be called to modify the heirarchy.  Null indicates no funciton.  If null, must return all descendants that match</param>
        /// <param name="shouldApplyFn">Function to be called to determine if the 
        /// UIAElementFn shouldbe called.  Null indicates all</param>
        /// <param name="maxDepth">Levels of child heirarchy to descend.  0 indicates only 
        /// look at this.UIA element, -1 indicates to descend all.</param>
        /// <returns>List of all of the actioned elements</returns>
        protected internal IEnumerable<UIAElement> ApplyToAllDescendantsByCriteria(UIAElementActionFn actionFn, 
            Predicate<UIAElement> shouldApplyFn, int maxDepth)
        {
            // This overload always continues the descent, so only maxDepth limits how deep it
            // goes.
            ShouldApplyFn thisShouldApplyFn = delegate(UIAElement uiaElement, ref bool continueChildDescent)
                {
                    continueChildDescent = true;
                    return shouldApplyFn(uiaElement);
                };
            IEnumerable<UIAElement> uiaElements = ApplyToAllDescendantsByCriteria(actionFn, thisShouldApplyFn, maxDepth);

            return uiaElements;
        }

        /// <summary>
        /// Go through all descendants and apply actions to the UIAElementFn parameter
        /// For all the UIA Elements that qualify based on the UIAElementShouldApplyFn
        /// </summary>
        /// <param name="actionFn">Funciton to be called to modify the heirarchy.  Null indicates no funciton.  If null, must return all descendants that match</param>
        /// <param name="shouldApplyFn">Function to be called to determine if the 
        /// UIAElementFn shouldbe called.  Null indicates all</param>
        /// <param name="maxDepth">Levels of child heirarchy to descend.  0 indicates only 
        /// look at this.UIA element, -1 indicates to descend all.</param>
        /// <returns>List of all of the actioned elements</returns>
        protected IEnumerable<UIAElement> ApplyToAllDescendantsByCriteria(UIAElementActionFn actionFn, 
                                                                            ShouldApplyFn shouldApplyFn, int maxDepth)
        {
            // record matched elements - will return list of all
            // actioned elements
            List<UIAElement> appliedElementsList = new List<UIAElement>();
            List<UIAElement> actionableElementsList = new List<UIAElement>();

            // maxDepth 0 examines nothing, a positive value counts down by one per level, and a
            // negative value never counts down, so it walks the whole subtree. For example,
            // maxDepth 1 looks at the children and calls one level down with 0, which returns
            // nothing.
            if (maxDepth != 0)
            {
                int nextLevelMaxDepth = maxDepth;
                if (maxDepth > 0)
                {
                    nextLevelMaxDepth = maxDepth - 1;
                }

                foreach (CaptureElement childCaptureElement in childControls)
                {
                    UIAElement childUIAElement = childCaptureElement as UIAElement;
                    if (childUIAElement != null)
                    {
                        bool performActionOnCurrentDescendent = false;
                        bool continueChildDescent = false;
                        // A null predicate selects nothing and stops the descent, since
                        // continueChildDescent stays false.
                        if (shouldApplyFn != null)
                        {
                            performActionOnCurrentDescendent = shouldApplyFn(childUIAElement, ref continueChildDescent);
                        }

                        if (performActionOnCurrentDescendent)
                        {
                            actionableElementsList.Add(childUIAElement);
                            appliedElementsList.Add(childUIAElement);
                        }

                        if (continueChildDescent)
                        {
                            // The recursive call applies actionFn with the child as parent, so
                            // each match is acted on by its own direct parent.
                            IEnumerable<UIAElement> modifiedChildrenUIAElements = childUIAElement.ApplyToAllDescendantsByCriteria(actionFn, shouldApplyFn, nextLevelMaxDepth);
                            appliedElementsList.AddRange(modifiedChildrenUIAElements);
                        }
                    }
                }
            }

            // Actions run only after the enumeration of childControls has finished, because an
            // action such as adoption changes the list being enumerated.
            foreach (UIAElement actionableElement in actionableElementsList)
            {
                if (actionFn != null)
                {
                    actionFn(actionableElement, this);
                }
            }

            // Returns this level's matches followed by each child's deeper matches, in child
            // order.
            return appliedElementsList;
        }

        /// <summary>
        /// Find a direct child of the calling Control
        /// </summary>
        /// <param name="childMatchesFn">Predicate to test children against</param>
        /// <returns>matched childControl</returns>
        public UIAElement FindFirstChild(Predicate<UIAElement> childMatchesFn)
        {
            UIAElement matchedChild = null;

            foreach (CaptureElement currChild in childControls)
            {
                UIAElement childUIAElement = currChild as UIAElement;
                if (childUIAElement != null)
                {
                    if (childMatchesFn(childUIAElement))
                    {
                        matchedChild = childUIAElement;
                        break;
                    }
                }
            }

            return matchedChild;
        }

        /// <summary>
        /// Find a direct child of the calling Control
        /// </summary>
        /// <param name="childMatchesFn">Predicate to test children against</param>
        /// <returns>matched childControl</returns>
        public IEnumerable<UIAElement> FindAllChildren(Predicate<UIAElement> childMatchesFn)
        {
            List<UIAElement>  foundChildElements = new List<UIAElement>();

            foreach (CaptureElement currChild in childControls)
            {
                UIAElement childUIAElement = currChild as UIAElement;
                if (childUIAElement != null)
                {
                    if (childMatchesFn(childUIAElement))
                    {
                        foundChildElements.Add(childUIAElement);
                    }
                }
            }

            return foundChildElements;
        }


        /// <summary>
        /// Obtains the Expand Collapse pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Expand Collapse Pattern object</returns>
        protected IUIAutomationExpandCollapsePattern GetExpandCollapsePattern(bool useCache)
        {
            var retval = GetExpandCollapsePattern(
                this.ElementInfo.AutomationElement, useCache);
            return retval;
        }

        /// <summary>
        /// Obtains the Expand Collapse pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Expand Collapse Pattern object</returns>
        public static IUIAutomationExpandCollapsePattern GetExpandCollapsePattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationExpandCollapsePattern>(
                automationElement,
                 PatternIds.ExpandCollapsePatternId,
                 PropertyIds.IsExpandCollapsePatternAvailablePropertyId,
                 useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Grid pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Grid Pattern object</returns>
        protected IUIAutomationGridPattern GetGridPattern(bool useCache)
        {
            var retval = GetGridPattern(
                    this.ElementInfo.AutomationElement, useCache);
            return retval;
        }

        /// <summary>
        /// Obtains the Grid pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Grid Pattern object</returns>
        public static IUIAutomationGridPattern GetGridPattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationGridPattern>(
                automationElement,
                 PatternIds.GridPatternId,
                 PropertyIds.IsGridPatternAvailablePropertyId,
                 useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Grid Item pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an GridItem Pattern object</returns>
        protected IUIAutomationGridItemPattern GetGridItemPattern(bool useCache)
        {
            var retval = GetGridItemPattern(
                this.ElementInfo.AutomationElement, useCache);
            return retval;
        }

        /// <summary>
        /// Obtains the Grid Item pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an GridItem Pattern object</returns>
        public static IUIAutomationGridItemPattern GetGridItemPattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationGridItemPattern>(
                    automationElement,
                     PatternIds.GridItemPatternId,
                     PropertyIds.IsGridItemPatternAvailablePropertyId,
                     useCache);
            return retval;
        }


        /// <summary>
        /// Obtains the Invoke pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Invoke Pattern object</returns>
        protected IUIAutomationInvokePattern GetInvokePattern(bool useCache)
        {
            var retval = GetInvokePattern(
                this.ElementInfo.AutomationElement, useCache);
            return retval;
        }

        /// <summary>
        /// Obtains the Invoke pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Invoke Pattern object</returns>
        public static IUIAutomationInvokePattern GetInvokePattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationInvokePattern>(
                automationElement,
                 PatternIds.InvokePatternId,
                 PropertyIds.IsInvokePatternAvailablePropertyId,
                 useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the MultipleView pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an MultipleView Pattern object</returns>
        protected IUIAutomationMultipleViewPattern GetMultipleViewPattern(bool useCache)
        {
            var retval = GetMultipleViewPattern(
                this.ElementInfo.AutomationElement, useCache);
            return retval;
        }

                            
        /// <summary>
        /// Obtains the MultipleView pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an MultipleView Pattern object</returns>
        public static IUIAutomationMultipleViewPattern GetMultipleViewPattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationMultipleViewPattern>(
                automationElement,
                PatternIds.MultipleViewPatternId,
                PropertyIds.IsMultipleViewPatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the RangeValue pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an RangeValue Pattern object</returns>
        protected IUIAutomationRangeValuePattern GetRangeValuePattern(bool useCache)
        {
            var retval = GetRangeValuePattern(
                this.ElementInfo.AutomationElement, useCache);
            return retval;
        }

        /// <summary>
        /// Obtains the RangeValue pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an RangeValue Pattern object</returns>
        public static IUIAutomationRangeValuePattern GetRangeValuePattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationRangeValuePattern>(
                automationElement,
                PatternIds.RangeValuePatternId,
                PropertyIds.IsRangeValuePatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Scroll pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Scroll Pattern object</returns>
        protected IUIAutomationScrollPattern GetScrollPattern(bool useCache)
        {
            var retval = GetScrollPattern(
                this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

                            
        /// <summary>
        /// Obtains the Scroll pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Scroll Pattern object</returns>
        public static IUIAutomationScrollPattern GetScrollPattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationScrollPattern>(
                automationElement,
                PatternIds.ScrollPatternId,
                PropertyIds.IsScrollPatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the ScrollItem pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an ScrollItem Pattern object</returns>
        protected IUIAutomationScrollItemPattern GetScrollItemPattern(bool useCache)
        {
            var retval = GetScrollItemPattern(
                    this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the ScrollItem pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an ScrollItem Pattern object</returns>
        public static IUIAutomationScrollItemPattern GetScrollItemPattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationScrollItemPattern>(
                automationElement,
                PatternIds.ScrollItemPatternId,
                PropertyIds.IsScrollItemPatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Selection pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Selection Pattern object</returns>
        protected IUIAutomationSelectionPattern GetSelectionPattern(bool useCache)
        {
            var retval = GetSelectionPattern(
                this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the Selection pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Selection Pattern object</returns>
        public static IUIAutomationSelectionPattern GetSelectionPattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationSelectionPattern>(
                automationElement,
                PatternIds.SelectionPatternId,
                PropertyIds.IsSelectionPatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the SelectionItem pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an SelectionItem Pattern object</returns>
        protected IUIAutomationSelectionItemPattern GetSelectionItemPattern(bool useCache)
        {
            var retval = GetSelectionItemPattern(
                    this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the SelectionItem pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an SelectionItem Pattern object</returns>
        public static IUIAutomationSelectionItemPattern GetSelectionItemPattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationSelectionItemPattern>(
                automationElement,
                 PatternIds.SelectionItemPatternId,
                 PropertyIds.IsSelectionItemPatternAvailablePropertyId,
                 useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Table pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Table Pattern object</returns>
        protected IUIAutomationTablePattern GetTablePattern(bool useCache)
        {
            var retval = GetTablePattern(
                    this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the Table pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Table Pattern object</returns>
        public static IUIAutomationTablePattern GetTablePattern(IUIAutomationElement automationElement, bool useCache)
        {
            var retval = GetPattern<IUIAutomationTablePattern>(
                automationElement,
                PatternIds.TablePatternId,
                PropertyIds.IsTablePatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Toggle pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Toggle Pattern object</returns>
        protected IUIAutomationTogglePattern GetTogglePattern(bool useCache)
        {
            var retval = GetTogglePattern(
                this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the Toggle pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Toggle Pattern object</returns>
        public static IUIAutomationTogglePattern GetTogglePattern(IUIAutomationElement automationElement, bool useCache)
        {

            var retval = GetPattern<IUIAutomationTogglePattern>(
                automationElement,
                PatternIds.TogglePatternId,
                PropertyIds.IsTogglePatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Transform pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Transform Pattern object</returns>
        protected IUIAutomationTransformPattern GetTransformPattern(bool useCache)
        {
            var retval = GetTransformPattern(
                this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the Transform pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Transform Pattern object</returns>
        public static IUIAutomationTransformPattern GetTransformPattern(IUIAutomationElement automationElement, bool useCache)
        {

            var retval = GetPattern<IUIAutomationTransformPattern>(
                automationElement,
                 PatternIds.TransformPatternId,
                 PropertyIds.IsTransformPatternAvailablePropertyId,
                 useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Value pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Value Pattern object</returns>
        protected IUIAutomationValuePattern GetValuePattern(bool useCache)
        {
            var retval = GetValuePattern(
                this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the Value pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Value Pattern object</returns>
        public static IUIAutomationValuePattern GetValuePattern(IUIAutomationElement automationElement, bool useCache)
        {

            var retval = GetPattern<IUIAutomationValuePattern>(
                automationElement,
                 PatternIds.ValuePatternId,
                 PropertyIds.IsValuePatternAvailablePropertyId,
                 useCache);

            return retval;
        }


        /// <summary>
        /// Obtains the Window pattern from Ui Automation
        /// </summary>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Window Pattern object</returns>
        protected IUIAutomationWindowPattern GetWindowPattern(bool useCache)
        {
            var retval = GetWindowPattern(
                    this.ElementInfo.AutomationElement, useCache);

            return retval;
        }

        /// <summary>
        /// Obtains the Window pattern from Ui Automation
        /// </summary>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="useCache">Whether to use the cached safearray</param>
        /// <returns>A reference to an Window Pattern object</returns>
        public static IUIAutomationWindowPattern GetWindowPattern(IUIAutomationElement automationElement, bool useCache)
        {

            var retval = GetPattern<IUIAutomationWindowPattern>(
                automationElement,
                PatternIds.WindowPatternId,
                PropertyIds.IsWindowPatternAvailablePropertyId,
                useCache);

            return retval;
        }


        /// <summary>
        /// Generices routine to retrieve a Ui Automation pattern. 
        /// </summary>
        /// <typeparam name="T">Type to retrieve</typeparam>
        /// <param name="automationElement">the element to read from</param>
        /// <param name="patternId">Id of the pattern to obtain</param>
        /// <param name="isAvailablePropertyId">Associated Property indicating whether the pattern is available.</param>
        /// <param name="cached">Whether to use the cached safearray</param>
        /// <returns>Object of Type T that was requested.  Null if not available.</returns>
        private static T GetPattern<T>(IUIAutomationElement automationElement, PatternIds patternId,
           PropertyIds isAvailablePropertyId, bool cached) where T : class
        {
            // All pattern getters come through here. The availability property is read first, and
            // the pattern is fetched only when it is true.
            T retval;

            retval = null;
            if (automationElement != null)
            {
                try
                {
                    // Cached reads work only if the element was fetched with a cache request that
                    // includes both the property and the pattern; otherwise the call throws and
                    // null is returned.
                    if (cached)
                    {
                        // The cast assumes the property comes back as a boolean.
                        if ((bool)automationElement.GetCachedPropertyValue((int)isAvailablePropertyId))
                        {
                            retval = automationElement.GetCachedPattern((int)patternId) as T;
                        }
                    }
                    else
                    {
                        if ((bool)automationElement.GetCurrentPropertyValue((int)isAvailablePropertyId))
                        {
                            retval = automationElement.GetCurrentPattern((int)patternId) as T;
                        }
                    }
                }
                catch (System.InvalidOperationException)
                {
                    retval = null;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    retval = null;
                }
            }

            return retval;
        }

        /// <summary>
        /// Capture scroll info and present for UIA hierarchiess
        /// </summary>
        /// <param name="cachedScrollPattern">The Cached Ui Automation ScrollPattern</param>
        /// <param name="controlRectangle">The rectangle of the parent control</param>
        /// <param name="controlIsEnabled">Whether this parent control is enabled</param>
        protected static ScrollBarPair CaptureScrollBarsByScrollPattern(IUIAutomationScrollPattern cachedScrollPattern, 
            System.Drawing.Rectangle controlRectangle, bool controlIsEnabled, string frameworkId)
        {
            // need to get claer values for each new control- zero out our tracking variables
            ScrollBarMixin vertLocalScrollBarInfo = null;
            ScrollBarMixin horzLocalScrollBarInfo = null;

            if (cachedScrollPattern != null)
            {
                // if at least one scroll bar... try to make a vert and horz bar
                if (cachedScrollPattern.CachedVerticallyScrollable != 0)
                {
                    double verticalScrollPercent = cachedScrollPattern.CachedVerticalScrollPercent;
                    double verticalViewSize = cachedScrollPattern.CachedVerticalViewSize;
                    
                    
                    // make the vertical scroll bar
                    int verticalScrollBarAdjustment = NativeUtils.GetSystemVerticalScrollBarWidth();
                    int verticalscrollBarArrowHeight = NativeUtils.GetMetroControlVerticalScrollBarArrowHeight();

                    // At 0% or below the page-up region is zero-height and marked not visible.
                    bool verticalScrollBarOnTop = (int) verticalScrollPercent <= 0;
                    
                    vertLocalScrollBarInfo = new ScrollBarMixin(ScrollBarMixin.Orientation.Vertical, false);
                    vertLocalScrollBarInfo.ScrollBarRectangle = Rectangle.FromLTRB(
                        controlRectangle.Right - verticalScrollBarAdjustment, 
                        controlRectangle.Top,
                        controlRectangle.Right, controlRectangle.Bottom);
                    vertLocalScrollBarInfo.ScrollBarVisible = vertLocalScrollBarInfo.ScrollBarRectangle.Width > 0 && 
                                                              vertLocalScrollBarInfo.ScrollBarRectangle.Height > 0;
                    vertLocalScrollBarInfo.ScrollBarEnabled = controlIsEnabled;
                    vertLocalScrollBarInfo.ScrollPos = (int) verticalScrollPercent;
                    vertLocalScrollBarInfo.ScrollTrackPos = vertLocalScrollBarInfo.ScrollPos;
                    vertLocalScrollBarInfo.MinScrollPos = 0;
                    vertLocalScrollBarInfo.MaxScrollPos = 100;
                    vertLocalScrollBarInfo.PageSize = (int) verticalViewSize;

                    vertLocalScrollBarInfo.TopLeftArrowRectangle = Rectangle.FromLTRB(vertLocalScrollBarInfo.ScrollBarRectangle.Left,
                                                                                  vertLocalScrollBarInfo.ScrollBarRectangle.Top,
                                                                                  vertLocalScrollBarInfo.ScrollBarRectangle.Right,
                                                                                  vertLocalScrollBarInfo.ScrollBarRectangle.Top + verticalscrollBarArrowHeight);
                    vertLocalScrollBarInfo.TopLeftArrowVisible = vertLocalScrollBarInfo.ScrollBarVisible;
                    vertLocalScrollBarInfo.TopLeftArrowEnabled = vertLocalScrollBarInfo.ScrollBarEnabled;
                
                    vertLocalScrollBarInfo.BottomRightArrowRectangle = Rectangle.FromLTRB(vertLocalScrollBarInfo.ScrollBarRectangle.Left,
                                                                                           vertLocalScrollBarInfo.ScrollBarRectangle.Bottom - verticalscrollBarArrowHeight ,
                                                                                           vertLocalScrollBarInfo.ScrollBarRectangle.Right,
                                                                                           vertLocalScrollBarInfo.ScrollBarRectangle.Bottom);
                    vertLocalScrollBarInfo.BottomRightArrowVisible = vertLocalScrollBarInfo.ScrollBarVisible;
                    vertLocalScrollBarInfo.BottomRightArrowEnabled = vertLocalScrollBarInfo.ScrollBarEnabled;

                    // Worked example for a control at (0,0,100,200) with a bar width of 17 and an
                    // arrow height of 17. The bar spans x 83–100, and the arrows span y 0–17 and
                    // 183–200, which leaves 166 pixels of track.
                    int totalPagableVerticalArea = (vertLocalScrollBarInfo.BottomRightArrowRectangle.Top - vertLocalScrollBarInfo.TopLeftArrowRectangle.Bottom);
                    if (totalPagableVerticalArea < 0)
                    {
                        totalPagableVerticalArea = 0;
                    }

                    // With a view size of 50, the thumb is 0.5 × 166 = 83 pixels.
                    int scrollThumbHeight = (int)((verticalViewSize / 100f) * totalPagableVerticalArea);
                    if (scrollThumbHeight  < 0)
                    {
                        scrollThumbHeight = 0;
                    }

                    int pageUpRightHeight = 0;

                    if (!verticalScrollBarOnTop)
                    {
                        // With a scroll percent of 40, the page-up region is 0.4 × (166 − 83) =
                        // 33. The thumb then runs from 50 to 133, and page-down from 133 to 183.
                        pageUpRightHeight = (int)((verticalScrollPercent / 100f) * (totalPagableVerticalArea - scrollThumbHeight));
                    }

                    vertLocalScrollBarInfo.PageUpLeftRegionRectangle = Rectangle.FromLTRB(vertLocalScrollBarInfo.ScrollBarRectangle.Left,
                                                                                          vertLocalScrollBarInfo.TopLeftArrowRectangle.Bottom,
                                                                                          vertLocalScrollBarInfo.ScrollBarRectangle.Right,
                                                                                          vertLocalScrollBarInfo.TopLeftArrowRectangle.Bottom + pageUpRightHeight);

                    vertLocalScrollBarInfo.PageUpLeftRegionVisible = vertLocalScrollBarInfo.ScrollBarVisible && pageUpRightHeight > 0;
                    vertLocalScrollBarInfo.PageUpLeftRegionEnabled = vertLocalScrollBarInfo.ScrollBarEnabled;

                    vertLocalScrollBarInfo.ThumbRectangle = Rectangle.FromLTRB(vertLocalScrollBarInfo.ScrollBarRectangle.Left,
                                                                               vertLocalScrollBarInfo.PageUpLeftRegionRectangle.Bottom,
                                                                                vertLocalScrollBarInfo.ScrollBarRectangle.Right,
                                                                               vertLocalScrollBarInfo.PageUpLeftRegionRectangle.Bottom + scrollThumbHeight );
                    vertLocalScrollBarInfo.ThumbVisible = vertLocalScrollBarInfo.ScrollBarVisible && scrollThumbHeight > 0;
                    vertLocalScrollBarInfo.ThumbEnabled = vertLocalScrollBarInfo.ScrollBarEnabled;

                    vertLocalScrollBarInfo.PageDownRightRegionRectangle = Rectangle.FromLTRB(vertLocalScrollBarInfo.ScrollBarRectangle.Left,
                                                                                             vertLocalScrollBarInfo.ThumbRectangle.Bottom,
                                                                                             vertLocalScrollBarInfo.ScrollBarRectangle.Right,
                                                                                             vertLocalScrollBarInfo.BottomRightArrowRectangle.Top);

                    vertLocalScrollBarInfo.PageDownRightRegionVisible = vertLocalScrollBarInfo.ScrollBarVisible && vertLocalScrollBarInfo.PageDownRightRegionRectangle.Height > 0;
                    vertLocalScrollBarInfo.PageDownRightRegionEnabled = vertLocalScrollBarInfo.ScrollBarEnabled;
                }

                if (cachedScrollPattern.CachedHorizontallyScrollable != 0)
                {
                    // Create the horizontal scroll bar

                    double horizontalScrollPercent = cachedScrollPattern.CachedHorizontalScrollPercent;
                    double horizontalViewSize = cachedScrollPattern.CachedHorizontalViewSize;

                    int horizontalScrollBarAdjustment = NativeUtils.GetSystemHorizontalScrollBarHeight();
                    int horizontalScrollBarArrowWidth = NativeUtils.GetMetroControlHorizontalScrollBarArrowWidth();

                    bool horizontalScrollBarOnLeft = (int)horizontalScrollPercent <= 0;

                    horzLocalScrollBarInfo = new ScrollBarMixin(ScrollBarMixin.Orientation.Horizontal, false);
                    horzLocalScrollBarInfo.ScrollBarRectangle = Rectangle.FromLTRB(controlRectangle.Left,
                        controlRectangle.Bottom - horizontalScrollBarAdjustment,
                        controlRectangle.Right, controlRectangle.Bottom);
                    horzLocalScrollBarInfo.ScrollBarVisible = horzLocalScrollBarInfo.ScrollBarRectangle.Width > 0 && horzLocalScrollBarInfo.ScrollBarRectangle.Height > 0;
                    horzLocalScrollBarInfo.ScrollBarEnabled = controlIsEnabled; 
                    horzLocalScrollBarInfo.ScrollPos = (int)horizontalScrollPercent;
                    horzLocalScrollBarInfo.ScrollTrackPos = horzLocalScrollBarInfo.ScrollPos;
                    horzLocalScrollBarInfo.MinScrollPos = 0;
                    horzLocalScrollBarInfo.MaxScrollPos = 100;
                    horzLocalScrollBarInfo.PageSize = (int)horizontalViewSize;

                    horzLocalScrollBarInfo.TopLeftArrowRectangle = Rectangle.FromLTRB(horzLocalScrollBarInfo.ScrollBarRectangle.Left,
                                                                                       horzLocalScrollBarInfo.ScrollBarRectangle.Top,
                                                                                       horzLocalScrollBarInfo.ScrollBarRectangle.Left + horizontalScrollBarArrowWidth,
                                                                                       horzLocalScrollBarInfo.ScrollBarRectangle.Bottom);

                    horzLocalScrollBarInfo.TopLeftArrowVisible = horzLocalScrollBarInfo.ScrollBarVisible;
                    horzLocalScrollBarInfo.TopLeftArrowEnabled = horzLocalScrollBarInfo.ScrollBarEnabled;

                    horzLocalScrollBarInfo.BottomRightArrowRectangle = Rectangle.FromLTRB(horzLocalScrollBarInfo.ScrollBarRectangle.Right - horizontalScrollBarArrowWidth,
                                                                                           horzLocalScrollBarInfo.ScrollBarRectangle.Top,
                                                                                           horzLocalScrollBarInfo.ScrollBarRectangle.Right,
                                                                                           horzLocalScrollBarInfo.ScrollBarRectangle.Bottom);
                    horzLocalScrollBarInfo.BottomRightArrowVisible = horzLocalScrollBarInfo.ScrollBarVisible;
                    horzLocalScrollBarInfo.BottomRightArrowEnabled = horzLocalScrollBarInfo.ScrollBarEnabled;
                
                    // Horizontal track: the bar runs along the bottom edge, and the track length
                    // is the space between the two arrows, clamped at 0.
                    int totalHorzionztalScrollArea = (horzLocalScrollBarInfo.BottomRightArrowRectangle.Left - horzLocalScrollBarInfo.TopLeftArrowRectangle.Right);
                    if (totalHorzionztalScrollArea < 0)
                    {
                        totalHorzionztalScrollArea = 0;
                    }

                    int pageUpLeft = 0;

                    if (!horizontalScrollBarOnLeft)
                    {
                        // The page-left width is the percentage of the track left after the thumb.
                        // For example, 40% of a 166 track with an 83 thumb is 33.
                        pageUpLeft = (int)(horizontalScrollPercent / 100f * (totalHorzionztalScrollArea - (int)((horizontalViewSize / 100f) * totalHorzionztalScrollArea)));
                    }

                    horzLocalScrollBarInfo.PageUpLeftRegionRectangle = Rectangle.FromLTRB(horzLocalScrollBarInfo.TopLeftArrowRectangle.Right,
                                                                                           horzLocalScrollBarInfo.ScrollBarRectangle.Top,
                                                                                           horzLocalScrollBarInfo.TopLeftArrowRectangle.Right + pageUpLeft,
                                                                                           horzLocalScrollBarInfo.ScrollBarRectangle.Bottom);

                    horzLocalScrollBarInfo.PageUpLeftRegionVisible = horzLocalScrollBarInfo.ScrollBarVisible && pageUpLeft > 0;
                    horzLocalScrollBarInfo.PageUpLeftRegionEnabled = horzLocalScrollBarInfo.ScrollBarEnabled;


                    int thumbAreaLength = (int)((horizontalViewSize / 100f) * totalHorzionztalScrollArea);

                    if (thumbAreaLength < 0)
                    {
                        thumbAreaLength = 0;
                    }

                    
                    horzLocalScrollBarInfo.ThumbRectangle = Rectangle.FromLTRB(horzLocalScrollBarInfo.PageUpLeftRegionRectangle.Right,
                                                                               horzLocalScrollBarInfo.ScrollBarRectangle.Top,
                                                                                horzLocalScrollBarInfo.PageUpLeftRegionRectangle.Right + thumbAreaLength,
                                                                               horzLocalScrollBarInfo.ScrollBarRectangle.Bottom);
                    horzLocalScrollBarInfo.ThumbVisible = horzLocalScrollBarInfo.ScrollBarVisible && thumbAreaLength > 0;
                    horzLocalScrollBarInfo.ThumbEnabled = horzLocalScrollBarInfo.ScrollBarEnabled;

                    horzLocalScrollBarInfo.PageDownRightRegionRectangle = Rectangle.FromLTRB(horzLocalScrollBarInfo.ThumbRectangle.Right,
                                                                                             horzLocalScrollBarInfo.ScrollBarRectangle.Top,
                                                                                             horzLocalScrollBarInfo.BottomRightArrowRectangle.Left,
                                                                                             horzLocalScrollBarInfo.ScrollBarRectangle.Bottom);
                    horzLocalScrollBarInfo.PageDownRightRegionVisible = horzLocalScrollBarInfo.ScrollBarVisible && horzLocalScrollBarInfo.PageDownRightRegionRectangle.Width > 0;
                    horzLocalScrollBarInfo.PageDownRightRegionEnabled = horzLocalScrollBarInfo.ScrollBarEnabled;
                }
            }

            // Either side is null when that direction is not scrollable or there is no pattern.
            return new ScrollBarPair(vertLocalScrollBarInfo, horzLocalScrollBarInfo);
        }

        /// <summary>
        /// Populates scroll cached scroll bar informaiton and adds
        /// properties.  May only grab scroll info if UIA is a control
        /// of a certain type and/or UIA framework
        /// </summary>
        protected void CaptureScrollBarsByScrollPatternAndUpdate()
        {
            // Add scroll bars 
            IUIAutomationScrollPattern scrollPattern = GetScrollPattern(true);
            // The cached scroll pattern is used; null yields no scroll bars and no property
            // changes.
            ScrollBarPair localVHScrollInfo = CaptureScrollBarsByScrollPattern(scrollPattern, this.ScreenRelativeRectangle, this.IsEnabled, this.UIAFrameworkId);
            bool addUpdateScrollBars = false;

            Rectangle newClientRectangle = this.ScreenRelativeRectangle;
            if (localVHScrollInfo.VScrollBarInfo != null)
            {
                this.VerticalScrollBar = localVHScrollInfo.VScrollBarInfo;
                // The client rectangle is reduced by each synthesised bar's thickness, the same
                // way as in DoPostCollectFiltering.
                newClientRectangle.Width = newClientRectangle.Width - localVHScrollInfo.VScrollBarInfo.ScrollBarRectangle.Width;
                addUpdateScrollBars = true;
            }

            if (localVHScrollInfo.HScrollBarInfo != null)
            {
                this.HorizontalScrollBar = localVHScrollInfo.HScrollBarInfo;
                newClientRectangle.Height = newClientRectangle.Height - localVHScrollInfo.HScrollBarInfo.ScrollBarRectangle.Height;
                addUpdateScrollBars = true;
            }

            if (addUpdateScrollBars)
            {
                AddUpdateScrollBarProperties();
                RemoveProperty("Screen Relative Client Rectangle");
                AddProperty("Screen Relative Client Rectangle", false, newClientRectangle);
            }
        }

        /// <summary>
        /// Returns true only if a live ScrollItem pattern existed and ScrollIntoView did not throw.
        /// Any exception yields false.
        /// </summary>
        public bool ScrollSelfIntoView()
        {
            bool retval = false;
            try
            {
                IUIAutomationScrollItemPattern scrollItemPattern = GetScrollItemPattern(false);
                if (scrollItemPattern != null)
                {
                    scrollItemPattern.ScrollIntoView();
                    retval = true;
                }
            }
            catch (System.Exception)
            {
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Attempt to expaand the control.  Used by menu control scenarios
        /// where the children controls of the Menu Item are ejected from
        /// the heirarchy until expanded
        /// </summary>
        public void ExpandIfPossible()
        {
            try
            {
                IUIAutomationExpandCollapsePattern expandCollapsePattern = GetExpandCollapsePattern(false);
                // Reads the live state and expands only when the element is not already expanded.
                // All exceptions are ignored.
                if (expandCollapsePattern != null &&
                    expandCollapsePattern.CurrentExpandCollapseState != ExpandCollapseState.ExpandCollapseState_Expanded)
                {
                    expandCollapsePattern.Expand();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Inserts a collection of UIAElements after the desired child (to preserve menu 
        /// structure as is)
        /// </summary>
        /// <param name="childUIAElement"></param>
        /// <param name="elementsToInsert"></param>
        public void InsertRangeAfterChild(UIAElement childUIAElement, ICollection elementsToInsert)
        {
            int insertLocation = this.childControls.IndexOf(childUIAElement);
            // Does nothing when the anchor is not a direct child. Otherwise the elements are
            // inserted right after it, in collection order.
            if (insertLocation != -1)
            {
                int realInsertLocation = insertLocation + 1;
                this.childControls.InsertRange(realInsertLocation, elementsToInsert);
            }
        }

        /// <summary>
        /// whether this control or one of its children has been marked as the
        /// focused element
        /// </summary>
        /// <param name="ignoreSelf"></param>
        /// <returns></returns>
        protected bool IsAnyDescendantFocused(bool ignoreSelf)
        {
            bool retval = false;

            if (!ignoreSelf)
            {
                // Relies on a "Focused" property already added during capture. An element without
                // it counts as not focused.
                CapturedProperty focusedProperty = this.GetProperty("Focused");
                if (focusedProperty != null && (bool)(focusedProperty.PropertyValue) == true)
                {
                    retval = true;
                }
            }

            if (!retval)
            {
                foreach (CaptureElement currChild in this.childControls)
                {
                    UIAElement childUIAElement = currChild as UIAElement;
                    if (childUIAElement != null)
                    {
                        // Depth-first search that stops at the first focused descendant.
                        retval = childUIAElement.IsAnyDescendantFocused(false);
                        if (retval)
                        {
                            break;
                        }
                    }
                }
            }

            return retval;
        }


        /// <summary>
        /// Determines controlId to be used by a UIAElement.  Returns window handle
        /// and runtime id if available
        /// </summary>
        private static string ControlIdFromElementInfo(UIAElementInfo elementInfo, string archeType)
        {
            // Builds the id passed to the base constructor. It runs before any field of the new
            // element is set, so it may only use elementInfo and the parent.
            string controlID = string.Empty;

            // The control id is the window handle of the window that is hosting the Ui Automation element
            // combined with the UIA RuntimeID (when available).
            StringBuilder localControlID = new StringBuilder();
            // The id always starts with the hosting window handle, so elements from different
            // windows never share an id even when their runtime ids collide.
            localControlID.Append(elementInfo.WindowHandleInfo.WindowHandle.ToString());

            int[] runtimeId = elementInfo.RuntimeId;
            int numRunTimeIds = runtimeId.Length;

            if (numRunTimeIds > 0)
            {
                // Runtime id parts are joined with single spaces after a colon. For example,
                // handle 1234 with runtime id {42, 7, 3} gives "1234:42 7 3".
                localControlID.Append(":");
                for (int runIdx = 0; runIdx < numRunTimeIds; runIdx++)
                {
                    localControlID.Append(runtimeId[runIdx].ToString());
                    if (runIdx != runtimeId.Length - 1)
                    {
                        localControlID.Append(" ");
                    }
                }
                controlID = localControlID.ToString();
            }
            else
            {
                // Fallback when UI Automation reports no runtime id: the parent hands out an id
                // built from its own control id, the archetype and a per-archetype counter. For
                // example, three list items under a parent with id "1234:42 7" become "1234:42
                // 7:ListItem:0", "…:1" and "…:2". This relies on ParentUIAElement being set, and
                // it advances the parent's counter on every call.
                controlID = elementInfo.ParentUIAElement.GenerateControlIdOfChildWNoRunTimeId(archeType);
            }

            return controlID;
        }
        /// <summary>
        /// Simple utility routine to determine if the UIAutomationElements have the same
        /// runtime id
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool EqualRuntimeIds(IUIAutomationElement lhs, IUIAutomationElement rhs)
        {
            bool retVal = false;

            if (lhs != null && rhs != null)
            {
                // Both ids are read live, so an element that has gone may yield an id that does
                // not match.
                retVal = EqualRuntimeIds(UIAElementInfo.TryGetRuntimeId(lhs), UIAElementInfo.TryGetRuntimeId(rhs));
            }

            return retVal;
        }


        /// <summary>
        /// Simple utility routine to determine if two SafeArray int runt time ids are equal
        /// </summary>
        /// <param name="runtimeIdLHS"></param>
        /// <param name="runtimeIdRHS"></param>
        /// <returns></returns>
        public static bool EqualRuntimeIds(int[] runtimeIdLHS, int[] runtimeIdRHS)
        {
            bool retVal = false;

            // Null on either side gives false, and two empty arrays compare equal.
            if (runtimeIdLHS != null && runtimeIdRHS != null)
            {
                if (runtimeIdLHS.Length == runtimeIdRHS.Length)
                {
                    retVal = true;
                    for (int runtimeIdx = 0; runtimeIdx < runtimeIdLHS.Length; runtimeIdx++)
                    {
                        if (runtimeIdLHS[runtimeIdx] != runtimeIdRHS[runtimeIdx])
                        {
                            retVal = false;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Generate controlId to child that contains no RunTimeIds.  We need
        /// these RunitmeIds as they are atcually important for finding UIAs
        /// while the real application is running.
        /// </summary>
        /// <param name="ChildArcheType"></param>
        /// <returns>newly minted controlId</returns>
        private string GenerateControlIdOfChildWNoRunTimeId(string childArcheType)
        {
            string retVal = controlID;

            if (this.childCountByArcheTypeWNoRunTimeIds.ContainsKey(childArcheType))
            {
                this.childCountByArcheTypeWNoRunTimeIds[childArcheType] =
                    this.childCountByArcheTypeWNoRunTimeIds[childArcheType] + 1;
            }
            else
            {
                // The first child of an archetype gets index 0 and each later one gets the
                // previous value plus 1. The counter is never reset, so constructing the same
                // child twice under one parent gives it a different id.
                this.childCountByArcheTypeWNoRunTimeIds.Add(childArcheType, 0);
            }

            // Format is "<parent control id>:<archetype>:<index>". The archetype text is part of
            // the id, so renaming an archetype changes the ids of these children.
            retVal = String.Format("{0}:{1}:{2}", this.controlID, 
                childArcheType, this.childCountByArcheTypeWNoRunTimeIds[childArcheType]);

            return retVal;
        }
    }
}
