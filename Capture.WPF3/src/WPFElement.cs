/*
 * Wraps one WPF FrameworkElement, held in a WPFElementInfo, as a CaptureElement node of a captured
 * control tree. CollectInformation runs the base collection first and then records identity,
 * parent types, class path, screen geometry, scroll bar state and automation data through
 * AddProperty, taking geometry from CollectScreenRelativeRectanglesAndPolygon and a ScrollViewer
 * found among the element's visual grandchildren. PerformControlCommands runs Focus or
 * ScrollIntoViewSimple on the element and publishes the first command it executes. AddChildControl
 * keeps childControls ordered by zIndex, and DoPrePostProcessing stores the list of children that
 * DoPostProcessing later relabels, so the two must run in that order. The protected removal and
 * adoption helpers all build a predicate and pass it to ApplyToAllDescendantsByCriteria; matching
 * by captured property only works after CollectInformation has added those properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Capture.DNET11;

namespace Capture.WPF3
{
    public class WPFElement : CaptureElement
    {
        /// <summary>
        /// Put in front of the archetype by GetSubType, so an archetype "Button" yields the subtype
        /// "WPF Button".
        /// </summary>
        protected const string SUBTYPEPREFIX = "WPF ";
        /// <summary>
        /// Supplies the control id, framework element, window element, window handle info and
        /// snapshot generator. FrameworkElement may be null: CollectInformation then stops early,
        /// while IsVisible, IsFocused, PerformControlCommands and the geometry code read it
        /// directly and expect it to be set.
        /// </summary>
        protected WPFElementInfo elementInfo;
        /// <summary>
        /// Read once in the constructor and left at 0 when there is no FrameworkElement;
        /// AddChildControl sorts siblings by it and CollectInformation reports it as "ZIndex".
        /// </summary>
        public readonly int zIndex;
        /// <summary>
        /// Filled by DoPrePostProcessing only when its base step returns 0, and read by
        /// DoPostProcessing; it stays null if the pre-pass failed or never ran, and
        /// DoPostProcessing checks for that.
        /// </summary>
        private ArrayList postProcessingChildrenWithInvalidArchetypes;

        /// <summary>
        /// These start as Rectangle.Empty and zero-length arrays, so the length checks in
        /// CollectInformation skip the polygons until GetScreenRelativeRectangleAndPolygon has
        /// filled them.
        /// </summary>
        protected Rectangle ScreenRelativeRectangle = Rectangle.Empty;
        protected Rectangle ScreenRelativeClientRectangle = Rectangle.Empty;
        protected System.Drawing.Point[] ScreenRelativeClientPolygon = new System.Drawing.Point[0];
        protected System.Drawing.Point[] ScreenRelativePolygon = new System.Drawing.Point[0];

        /// <summary>
        /// The base is keyed by elementInfo.ControlId, which later lookups such as
        /// GetControlCommandInfo use through controlID.
        /// </summary>
        public WPFElement(WPFElementInfo elementInfo, string archetype)
            : base(elementInfo.ControlId, archetype)
        {
            this.elementInfo = elementInfo;
            if (elementInfo.FrameworkElement != null)
            {
                // Panel.GetZIndex reads the attached property, which is 0 when unset, so elements
                // outside a panel still get a comparable value.
                zIndex = Panel.GetZIndex(elementInfo.FrameworkElement);
            }

            // Starts false; once a caller sets it, the parent's DoPostProcessing passes this
            // element to AdoptChildren.
            IsFocusVisualControl = false;
        }

        public override string GetSubType()
        {
            return WPFElement.SUBTYPEPREFIX + this.GetArchetype();
        }
        
        /// <summary>
        /// Recurses to the root of the type chain before appending, so the path starts with
        /// System.Object and ends with the type itself, each name separated by ":". For a Button it
        /// begins "System.Object:" and ends ":System.Windows.Controls.Button"; object's BaseType is
        /// null, which ends the recursion.
        /// </summary>
        public string CaptureClassPath(Type t)
        {
            StringBuilder builder = new StringBuilder();
            if (t.BaseType != null)
            {
                builder.Append(CaptureClassPath(t.BaseType));
                builder.Append(":");
            }
            builder.Append(t.FullName);
            return builder.ToString();
        }

        /// <summary>
        /// Every path returns the base's result unchanged. Properties are added only when the base
        /// returns 0, and a missing FrameworkElement ends the method after the address, ZIndex and
        /// empty automation id properties.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);

            if (returnValue == 0)
            {
                // Both logical addresses come from elementInfo and are recorded even when there is
                // no FrameworkElement.
                base.AddProperty("Logical Address By Index", false, elementInfo.LogicalAddressByIndex);
                base.AddProperty("Logical Address By Automation Id", false, elementInfo.LogicalAddressByAutomationId);

                //Set the ZIndex
                base.AddProperty("ZIndex", true, zIndex);

                // Without a FrameworkElement there is nothing further to read from the element.
                if (elementInfo.FrameworkElement == null)
                {
                    // Recording an empty "Automation Id" keeps the property present in both paths,
                    // so HasCapturedPropertyValue lookups by that name find a value instead of a
                    // missing property.
                    base.AddProperty("Automation Id", false, string.Empty);
                    return returnValue;
                }

                //Get parent information, but only for debugging. This info is not interesting for customers typically.
                DependencyObject parent = elementInfo.FrameworkElement.Parent;
                DependencyObject templatedParent = elementInfo.FrameworkElement.TemplatedParent;
                DependencyObject visualParent = System.Windows.Media.VisualTreeHelper.GetParent(elementInfo.FrameworkElement);

                // Produces one string of the form "LP=<logical parent type>,TP=<templated parent
                // type>,VP=<visual parent type>", with "null" for each parent that is absent, for
                // example
                // "LP=null,TP=System.Windows.Controls.Button,VP=System.Windows.Controls.Grid".
                StringBuilder builder = new StringBuilder();
                builder.Append("LP=");
                if (parent != null)
                {
                    builder.Append(parent.GetType().FullName);
                }
                else
                {
                    builder.Append("null");
                }

                builder.Append(",TP=");
                if (templatedParent != null)
                {
                    builder.Append(templatedParent.GetType().FullName);
                }
                else
                {
                    builder.Append("null");
                }

                builder.Append(",VP=");
                if (visualParent != null)
                {
                    builder.Append(visualParent.GetType().FullName);
                }
                else
                {
                    builder.Append("null");
                }

                base.AddProperty("ParentInfo", true, builder.ToString());

                bool clipToBounds = elementInfo.FrameworkElement.ClipToBounds;
                base.AddProperty("ClipToBounds", true, clipToBounds);


                //The class path
                string classPath = this.CaptureClassPath(elementInfo.FrameworkElement.GetType());
                // The colon-separated chain from CaptureClassPath lets a consumer recognise an
                // element by any base class, whereas "Dot NET Class Name" below holds only the
                // concrete type.
                base.AddProperty("Class Path", false, classPath);

                //The name
                string name = elementInfo.FrameworkElement.Name;
                base.AddProperty("Name", false, name);

                //Dot NET Class Name
                string dotNETClassName = elementInfo.FrameworkElement.GetType().FullName;
                base.AddProperty("Dot NET Class Name", false, dotNETClassName);

                // Calculate the screen-relative rectangle and polygon.
                CollectScreenRelativeRectanglesAndPolygon(captureConfigHandle);

                // Check for a corresponding scrollviewer, and set our scroll bar properties correspondingly.
                WPFScrollViewer scrollViewer = this.GetCorrespondingScrollViewer(captureConfigHandle);
                if (scrollViewer != null)
                {
                    // The scroll bar objects are taken from the scroll viewer before
                    // AddUpdateScrollBarProperties and before AddBaseProperties reads their
                    // ScrollBarVisible flags.
                    base.VerticalScrollBar = scrollViewer.VerticalScrollBar;
                    base.HorizontalScrollBar = scrollViewer.HorizontalScrollBar;
                    base.AddUpdateScrollBarProperties();
                }

                // Add the base properties
                base.AddBaseProperties(
                    elementInfo.FrameworkElement.IsEnabled,
                    this.IsVisible(),
                    this.IsFocused(),
                    this.IsTransient(),
                    ScreenRelativeRectangle,
                    ScreenRelativeClientRectangle,
                    base.VerticalScrollBar.ScrollBarVisible,
                    base.HorizontalScrollBar.ScrollBarVisible);

                // The polygons are non-empty only when GetScreenRelativeRectangleAndPolygon found
                // the element loaded inside its window element, or, for the client polygon, when a
                // scroll viewer supplied one.
                if (ScreenRelativePolygon != null && ScreenRelativePolygon.Length > 0)
                {
                    base.AddProperty("Screen Relative Polygon", true, ScreenRelativePolygon);
                }
                if (ScreenRelativeClientPolygon != null && ScreenRelativeClientPolygon.Length > 0)
                {
                    base.AddProperty("Screen Relative Client Polygon", true, ScreenRelativeClientPolygon);
                }

                string automationId = string.Empty;
                if (elementInfo.FrameworkElement != null)
                {
                    // A null peer leaves automationId empty and records no hash code. Otherwise
                    // the EventsSource chain is followed to its last peer, so elements whose peers
                    // report events through the same source record the same "Automation Peer Hash
                    // Code".
                    AutomationPeer automationPeer = UIElementAutomationPeer.CreatePeerForElement(elementInfo.FrameworkElement);
                    if (automationPeer != null)
                    {
                        automationId = automationPeer.GetAutomationId();
                        while (automationPeer.EventsSource != null)
                        {
                            automationPeer = automationPeer.EventsSource;
                        }
                        int hashCode = automationPeer.GetHashCode();
                        base.AddProperty("Automation Peer Hash Code", true, hashCode);
                    }
                }

                // GetAutomationId can return null; normalising to empty keeps "Automation Id" a
                // string for HasCapturedPropertyValue.
                if (automationId == null)
                {
                    automationId = string.Empty;
                }
                base.AddProperty("Automation Id", false, automationId);
            }

            return returnValue;
        }

        /// <summary>
        /// Hands the base class the FrameworkElement itself, which is null when elementInfo holds
        /// none.
        /// </summary>
        protected override object GetDotNETInvocationTarget()
        {
            return elementInfo.FrameworkElement;
        }

        /// <summary>
        /// Runs the base first and does nothing more unless it returns 0. Requested commands for
        /// this.controlID are handled in order while returnValue stays 0, so at most one command is
        /// executed and published per call.
        /// </summary>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int returnValue = base.PerformControlCommands(captureConfigHandle);

            if (returnValue == 0)
            {
                // Specify the command(s) this control supports
                base.AddSupportedControlCommand("Focus");
                base.AddSupportedControlCommand("ScrollIntoViewSimple");

                // Never reset inside the loop; that holds only because any update, successful or
                // not, leaves returnValue nonzero and ends the loop.
                bool hadValidControlCommand = false;

                ArrayList controlCommands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                int controlCommandCount = controlCommands.Count;
                for (int controlCommandIndex = 0;
                        controlCommandIndex < controlCommandCount
                            && returnValue == 0;
                        controlCommandIndex++)
                {
                    // For each desired command
                    ControlCommandInfo currentCommand = controlCommands[controlCommandIndex] as ControlCommandInfo;

                    // Names other than the two registered ones fall through with no action and no
                    // update, and the loop moves to the next request.
                    if (currentCommand.Name == "Focus")
                    {
                        this.elementInfo.FrameworkElement.Focus();
                        hadValidControlCommand = true;
                    }
                    else if (currentCommand.Name == "ScrollIntoViewSimple")
                    {
                        this.elementInfo.FrameworkElement.BringIntoView();
                        hadValidControlCommand = true;
                    }

                    //Mark that the command was executed, and update the command
                    if (hadValidControlCommand)
                    {

                        // The executed command is written back through CaptureConfiguration with
                        // the literal arguments shown, and its return code replaces returnValue.
                        returnValue = CaptureConfiguration.UpdateControlCommand(
                            captureConfigHandle,
                            currentCommand,
                            "NoOp",
                            currentCommand.Name,
                            "STRING");


                        // A successful update is turned into CONTROL_COMMAND_PUBLISHED, which ends the loop after the
                        // first executed command and is what the caller receives.
                        if (returnValue == 0)
                        {
                            returnValue = CaptureErrorCodes.CONTROL_COMMAND_PUBLISHED;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Adds a child control, keeping the children ordered by their ZIndex.
        /// </summary>
        public override void AddChildControl(CaptureElement child)
        {
            // Walks existing children from the end and inserts the new child just after the last
            // WPF sibling whose zIndex is less than or equal to its own, so equal values keep
            // arrival order. Example: sibling zIndexes [0, 2, 5] and a new child with 2: index 2
            // (5) sets insertIndex to 2, index 1 (2 <= 2) keeps it at 2 and breaks, giving [0, 2,
            // new, 5]. An empty list appends at 0; non-WPF siblings are skipped without moving
            // insertIndex.
            WPFElement wpfChild = child as WPFElement;
            int insertIndex = childControls.Count;
            for (int index = childControls.Count - 1; index >= 0; index--)
            {
                WPFElement sibling = childControls[index] as WPFElement;
                if (sibling != null)
                {
                    if (sibling.zIndex <= wpfChild.zIndex)
                    {
                        insertIndex = index + 1;
                        break;
                    }
                    // Moves the candidate slot in front of this larger sibling; if no smaller or
                    // equal sibling is found, the child ends up before the earliest larger one.
                    insertIndex = index;
                }
            }
            childControls.Insert(insertIndex, child);
        }

        protected override int DoPrePostProcessing()
        {
            int returnValue = base.DoPrePostProcessing();
            if (returnValue == 0)
            {
                // The list is taken in the pre-pass, before DoPostProcessing and its base step
                // run, and is relabeled only after that base step succeeds.
                postProcessingChildrenWithInvalidArchetypes = base.GetChildrenItemsWithInvalidArchetypes();
            }
            return returnValue;
        }

        protected override int DoPostProcessing()
        {
            int returnValue = base.DoPostProcessing();
            if (returnValue == 0)
            {
                if (postProcessingChildrenWithInvalidArchetypes != null)
                {
                    foreach (CaptureElement invalidChild in postProcessingChildrenWithInvalidArchetypes)
                    {
                        // Every child in the stored list gets the archetype "GenericControl".
                        invalidChild.SetArchetype("GenericControl");
                    }
                }

                // Focus visual children are merged into this element.
                ArrayList focusVisualChildren = new ArrayList();
                foreach (CaptureElement child in childControls)
                {
                    WPFElement wpfChild = child as WPFElement;
                    if (wpfChild != null && wpfChild.IsFocusVisualControl)
                    {
                        focusVisualChildren.Add(wpfChild);
                    }
                }
                foreach (CaptureElement focusVisualChild in focusVisualChildren)
                {
                    base.AdoptChildren(focusVisualChild);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Method to do any post collection filtering.
        /// </summary>
        /// <returns> Integer return code. </returns>
        public int FilterPostCollect()
        {
            // Public entry point for the virtual DoPostCollectFiltering; the implementation here
            // filters nothing and returns 0, so subclasses override that method, not this one.
            return DoPostCollectFiltering();
        }

        protected virtual int DoPostCollectFiltering()
        {
            return 0;
        }

        /// <summary>
        /// Reads the live WPF IsVisible value on each call, which also accounts for the visibility
        /// of the element's ancestors.
        /// </summary>
        public virtual bool IsVisible()
        {
            return this.elementInfo.FrameworkElement.IsVisible;
        }

        public virtual bool IsFocused()
        {
            return this.elementInfo.FrameworkElement.IsFocused;
        }

        /// <summary>
        /// Specifies whether or not an element is a transient element that may or may not be present in a future snapshot, but should be collected
        /// if it happens to be present in the current snapshot. A good example of this would be something like tooltips, which only show if the 
        /// mouse is hovering over certain places.
        /// </summary>
        /// <returns> Whether or not the element that this CaptureElement represents is at this time a transient element. </returns>
        public virtual bool IsTransient()
        {
            return false;
        }

        /// <summary>
        /// "FocusVisual" controls are butted up next to their parent control and should
        /// be thought of as part of the parent control they are healing up adjacent to.
        /// </summary>
        public bool IsFocusVisualControl { get; set; }

        /// <summary>
        /// Whether or not the WPFElement has any captured child controls (rather than just UI child WPF elements).
        /// </summary>
        public bool HasChildControls
        {
            get
            {
                // Counts only captured CaptureElement children in childControls, not the element's
                // WPF visual or logical children; the leaf-only removal options rely on this.
                return this.childControls.Count > 0;
            }
        }

        /// <summary>
        /// Recursively sets the visible property of the element and its children
        /// </summary>
        public void RecursivelySetVisibleOfTheElement()
        {
            // Acts only on elements that are not visible and recurses only from them, so a visible
            // element stops the descent and its descendants are left unchanged; non-WPF children
            // are skipped.
            if (!this.IsVisible())
            {
                this.AddProperty("Visible", false, true);
                foreach (CaptureElement child in this.childControls)
                {
                    if (child is WPFElement)
                    {
                        (child as WPFElement).RecursivelySetVisibleOfTheElement();
                    }
                }
            }
        }

        /// <summary>
        /// The first argument is the matched element and the second is the element whose
        /// childControls directly holds it.
        /// </summary>
        protected delegate void WPFElementActionFn(WPFElement wpfElement, WPFElement parentWpfElement);


        /// <summary>
        /// Wraps the single type in an array and delegates to the overload that takes a list of
        /// types.
        /// </summary>
        protected IEnumerable<WPFElement> RemoveAllDescendantsByType(Type typeOfControlsToRemove, bool onlyRemoveIfLeafNode, int maxDepth)
        {
            Type[] typesOfControlsToRemove = { typeOfControlsToRemove };

            IEnumerable<WPFElement> reparentedChildren = RemoveAllDescendantsByType(typesOfControlsToRemove, onlyRemoveIfLeafNode, maxDepth);

            return reparentedChildren;
        }

        /// <summary>
        /// A descendant matches when it is an instance of any listed type, subclasses included;
        /// null entries are skipped and the first matching type decides. With onlyRemoveIfLeafNode
        /// set, only elements without captured child controls are removed, so the expression
        /// reduces to !onlyRemoveIfLeafNode || !HasChildControls.
        /// </summary>
        protected IEnumerable<WPFElement> RemoveAllDescendantsByType(IEnumerable<Type> typesOfControlsToRemove, bool onlyRemoveIfLeafNode, int maxDepth)
        {
            Predicate<WPFElement> shouldRemoveDescendantFn = (WPFElement descendantWpfElement) =>
            {
                bool shouldRemove = false;

                foreach (Type type in typesOfControlsToRemove)
                {
                    if (type != null && type.IsInstanceOfType(descendantWpfElement))
                    {
                        shouldRemove = !onlyRemoveIfLeafNode || (onlyRemoveIfLeafNode && !descendantWpfElement.HasChildControls);

                        break;
                    }
                }

                return shouldRemove;
            };

            IEnumerable<WPFElement> reparentedChildren = RemoveAllDescendantsByCriteria(shouldRemoveDescendantFn, maxDepth);

            return reparentedChildren;
        }

        /// <summary>
        /// Matches the "Name" property added by CollectInformation; elements whose
        /// CollectInformation returned early never record a Name and so are never matched here.
        /// </summary>
        protected IEnumerable<WPFElement> RemoveAllDescendantsByName(
            IEnumerable<string> namesOfControlsToRemove,
            bool onlyRemoveIfLeafNode,
            int maxDepth)
        {
            IEnumerable<WPFElement> reparentedChildren = RemoveAllDescendantsByCapturedProperty(
                "Name",
                namesOfControlsToRemove,
                onlyRemoveIfLeafNode,
                maxDepth);

            return reparentedChildren;
        }


        /// <summary>
        /// Uses HasCapturedPropertyValue, so matching compares the property's ToString text,
        /// case-sensitively, against each candidate value.
        /// </summary>
        protected IEnumerable<WPFElement> RemoveAllDescendantsByCapturedProperty(
            string capturedPropertyName,
            IEnumerable<string> capturedPropertyValuesOfControlsToRemove,
            bool onlyRemoveIfLeafNode,
            int maxDepth)
        {
            Predicate<WPFElement> shouldRemoveDescendantFn = (WPFElement childWpfElement) =>
            {
                bool shouldRemove = false;

                if (childWpfElement.HasCapturedPropertyValue(capturedPropertyName, capturedPropertyValuesOfControlsToRemove))
                {
                    shouldRemove = !onlyRemoveIfLeafNode || (onlyRemoveIfLeafNode && !childWpfElement.HasChildControls);
                }

                return shouldRemove;
            };

            IEnumerable<WPFElement> reparentedChildren = RemoveAllDescendantsByCriteria(shouldRemoveDescendantFn, maxDepth);

            return reparentedChildren;
        }
        
        // NOTE: This one is safe and does not fail when iterating through children, but it does not let you customize what happens
        //       when you actually make the call to remove the child from the parent, so other removal functions depend on this function.
        protected IEnumerable<WPFElement> RemoveAllDescendantsByCriteria(Predicate<WPFElement> shouldRemoveDescendantFn, int maxDepth)
        {
            // Removes each match from the parent that ApplyToAllDescendantsByCriteria passes in,
            // taking the match's whole captured subtree with it; the returned list names every
            // removed element.
            WPFElementActionFn removalAction = (WPFElement descendantWpfElement, WPFElement parentWpfElement) =>
            {
                parentWpfElement.childControls.Remove(descendantWpfElement);
            };

            IEnumerable<WPFElement> reparentedChildren = ApplyToAllDescendantsByCriteria(removalAction, shouldRemoveDescendantFn, maxDepth);

            return reparentedChildren;
        }

        /// <summary>
        /// maxDepth 0 tests nothing, 1 tests only direct children, and a negative value has no
        /// limit. Each child is tested and then recursed into whether or not it matched, so matches
        /// nested under other matches are also collected. The action for this element's matches
        /// runs after the loop over childControls has finished, so removals never change the
        /// collection being enumerated, and deeper matches are acted on before shallower ones. A
        /// null predicate matches nothing; a null action collects matches but changes nothing.
        /// </summary>
        protected IEnumerable<WPFElement> ApplyToAllDescendantsByCriteria(WPFElementActionFn actionFn, Predicate<WPFElement> shouldApplyFn, int maxDepth)
        {
            List<WPFElement> reparentedChildren = new List<WPFElement>();
            List<WPFElement> wpfElementsToApplyTo = new List<WPFElement>();

            if (maxDepth != 0)
            {
                // If maxDepth is negative (less than 0), we want to just keep passing negative depths (no max depth).
                // If maxDepth is not negative, however, we want to descend one level at a time, so the children
                //  get maxDepth - 1; a depth of 1 therefore only looks at our direct children.
                int nextMaxDepth = maxDepth;
                if (maxDepth > 0)
                {
                    // Example: maxDepth 2 tests the children, calls them with 1 to test the
                    // grandchildren, and those calls pass 0, which returns an empty list for the
                    // great-grandchildren.
                    nextMaxDepth = maxDepth - 1;
                }

                foreach (CaptureElement ce in childControls)
                {
                    WPFElement wpfElement = ce as WPFElement;
                    if (wpfElement != null)
                    {
                        bool shouldApply = false;
                        if (shouldApplyFn != null)
                        {
                            shouldApply = shouldApplyFn(wpfElement);
                        }

                        if (shouldApply)
                        {
                            wpfElementsToApplyTo.Add(wpfElement);
                            reparentedChildren.Add(wpfElement);
                        }

                        // Apply to the descendants during the recursion so that the action takes place on them first, and collect them.
                        IEnumerable<WPFElement> reparentedDescendants = wpfElement.ApplyToAllDescendantsByCriteria(actionFn, shouldApplyFn, nextMaxDepth);

                        // The result is in pre-order: a matched child comes before any matched
                        // descendants found beneath it.
                        reparentedChildren.AddRange(reparentedDescendants);
                    }
                }
            }

            // actionFn gets this element as the parent because every entry in wpfElementsToApplyTo
            // came from this element's own childControls.
            foreach (WPFElement wpfElement in wpfElementsToApplyTo)
            {
                if (actionFn != null)
                {
                    actionFn(wpfElement, this);
                }
            }

            return reparentedChildren;
        }

        /// <summary>
        /// Wraps the single archetype in an array and delegates to the list overload.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByArchetype(string archetype)
        {
            IEnumerable<WPFElement> adoptedGrandChildren = AdoptGrandChildrenOfAllChildrenByArchetype(new string[] { archetype });

            return adoptedGrandChildren;
        }

        /// <summary>
        /// Uses maxDepth 1, so only direct children are tested and each match is passed to
        /// AdoptChildren on this element; the returned list holds the matching children, not their
        /// children. Archetypes are compared case-sensitively.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByArchetype(IEnumerable<string> archetypes)
        {
            Predicate<WPFElement> shouldApplyFn = (WPFElement childWpfElement) =>
            {
                bool shouldApply = false;

                foreach (string archetype in archetypes)
                {
                    if (string.Compare(archetype, childWpfElement.GetArchetype(), false) == 0)
                    {
                        shouldApply = true;

                        break;
                    }
                }

                return shouldApply;
            };

            IEnumerable<WPFElement> adoptedGrandChildren = ApplyToAllDescendantsByCriteria(AdoptChildOfWpfElement, shouldApplyFn, 1);

            return adoptedGrandChildren;
        }

        /// <summary>
        /// Wraps the single type in an array and delegates to the list overload.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByType(Type childType)
        {
            IEnumerable<WPFElement> adoptedGrandChildren = AdoptGrandChildrenOfAllChildrenByType(new Type[] { childType });

            return adoptedGrandChildren;
        }

        /// <summary>
        /// Like the archetype variant but matches by IsInstanceOfType, so subclasses of a listed
        /// type also match.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByType(IEnumerable<Type> childTypes)
        {
            Predicate<WPFElement> shouldApplyFn = (WPFElement childWpfElement) =>
            {
                bool shouldApply = false;

                foreach (Type childType in childTypes)
                {
                    if (childType.IsInstanceOfType(childWpfElement))
                    {
                        shouldApply = true;

                        break;
                    }
                }

                return shouldApply;
            };

            IEnumerable<WPFElement> adoptedGrandChildren = ApplyToAllDescendantsByCriteria(AdoptChildOfWpfElement, shouldApplyFn, 1);

            return adoptedGrandChildren;
        }

        /// <summary>
        /// Wraps the single name in an array and delegates to the list overload.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByName(string name)
        {
            IEnumerable<WPFElement> adoptedGrandChildren = AdoptGrandChildrenOfAllChildrenByName(new string[] { name });

            return adoptedGrandChildren;
        }


        /// <summary>
        /// Matches the captured "Name" property rather than the live FrameworkElement.Name, so it
        /// depends on CollectInformation having run on the children.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByName(IEnumerable<string> names)
        {
            IEnumerable<WPFElement> adoptedGrandChildren = AdoptGrandChildrenOfAllChildrenByCapturedProperty(
                "Name",
                names);

            return adoptedGrandChildren;
        }

        /// <summary>
        /// Wraps the single automation id in an array and delegates to the list overload.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByAutomationId(string automationId)
        {
            IEnumerable<WPFElement> adoptedGrandChildren = AdoptGrandChildrenOfAllChildrenByAutomationId(new string[] { automationId });

            return adoptedGrandChildren;
        }


        /// <summary>
        /// Matches the captured "Automation Id" property, which CollectInformation records as empty
        /// when there is no peer, no FrameworkElement, or a null id.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByAutomationId(IEnumerable<string> automationIds)
        {
            IEnumerable<WPFElement> adoptedGrandChildren = AdoptGrandChildrenOfAllChildrenByCapturedProperty(
                "Automation Id",
                automationIds);

            return adoptedGrandChildren;
        }

        /// <summary>
        /// Tests only direct children (maxDepth 1) and adopts the children of each match into this
        /// element through AdoptChildOfWpfElement.
        /// </summary>
        protected IEnumerable<WPFElement> AdoptGrandChildrenOfAllChildrenByCapturedProperty(
            string capturedPropertyName,
            IEnumerable<string> possibleCapturedPropertyValues)
        {
            IEnumerable<WPFElement> adoptedGrandChildren = ApplyToAllDescendantsByCriteria(
                AdoptChildOfWpfElement,
                delegate(WPFElement childWpfElement)
                {
                    return childWpfElement.HasCapturedPropertyValue(capturedPropertyName, possibleCapturedPropertyValues);
                },
                1);

            return adoptedGrandChildren;
        }

        /// <summary>
        /// Returns false when the property is absent. Otherwise the value's ToString text, or null
        /// for a null value, is compared case-sensitively with each candidate, and the first equal
        /// one returns true; string.Compare treats two nulls as equal, so a null candidate matches
        /// a null value.
        /// </summary>
        protected bool HasCapturedPropertyValue(string capturedPropertyName, IEnumerable<string> possibleCapturedPropertyValues)
        {
            bool hasCapturedPropertyValue = false;

            CapturedProperty capturedProperty = this.GetProperty(capturedPropertyName);
            if (capturedProperty != null)
            {
                string propertyValueText = null;
                object propertyValue = capturedProperty.PropertyValue;
                if (propertyValue != null)
                {
                    propertyValueText = propertyValue.ToString();
                }

                foreach (string possibleCapturedPropertyValue in possibleCapturedPropertyValues)
                {
                    if (string.Compare(possibleCapturedPropertyValue, propertyValueText, false) == 0)
                    {
                        hasCapturedPropertyValue = true;

                        break;
                    }
                }
            }

            return hasCapturedPropertyValue;
        }

        /// <summary>
        /// Static so it fits the WPFElementActionFn signature; it calls AdoptChildren on the parent
        /// with the matched element as argument.
        /// </summary>
        protected static void AdoptChildOfWpfElement(WPFElement wpfElement, WPFElement parentWpfElement)
        {
            parentWpfElement.AdoptChildren(wpfElement);
        }

        /// <summary>
        /// A scroll viewer that contains an items host panel is added itself and not searched
        /// further. Otherwise an element below the root that is an instance of a listed item type
        /// adds its parent, unless that parent is the root or already listed, and stops there. The
        /// search continues into children only from the root or from elements that are neither an
        /// item nor a WPFItemsControl, so nested items controls are not searched.
        /// </summary>
        protected void FindItemsHosts(
            WPFElement rootWpfElement,
            WPFElement parentWpfElement, 
            Type[] itemTypesToFind, 
            List<WPFElement> itemsHosts)
        {
            // An elements children are that elements items.
            WPFScrollViewer wpfScrollViewer = this as WPFScrollViewer;
            if (wpfScrollViewer != null && wpfScrollViewer.ContainsItemsHostPanel)
            {
                if (!itemsHosts.Contains(this))
                {
                    itemsHosts.Add(this);
                }
            }
            else
            {
                bool foundItemType = false;
                if (this != rootWpfElement)
                {
                    foreach (Type itemType in itemTypesToFind)
                    {
                        if (itemType.IsInstanceOfType(this))
                        {
                            foundItemType = true;

                            break;
                        }
                    }
                }

                if (foundItemType && !itemsHosts.Contains(parentWpfElement) && parentWpfElement != rootWpfElement)
                {
                    itemsHosts.Add(parentWpfElement);
                }
                else
                {
                    // By operator precedence this reads (!foundItemType && !(this is
                    // WPFItemsControl)) || this == rootWpfElement; an item element never recurses,
                    // because foundItemType can only be true when this is not the root.
                    if (!foundItemType && !(this is WPFItemsControl) || this == rootWpfElement)
                    {
                        foreach (WPFElement childWPFElement in childControls)
                        {
                            childWPFElement.FindItemsHosts(rootWpfElement, this, itemTypesToFind, itemsHosts);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at the visual grandchildren, not the direct children or anything deeper. Each
        /// ScrollViewer found gets a new WPFElementInfo with id controlID + ":ScrollViewer" (for
        /// example "C1:ScrollViewer") and is collected; a later match replaces an earlier one, and
        /// a failed collection resets the result to null even if an earlier one succeeded.
        /// </summary>
        protected virtual WPFScrollViewer GetCorrespondingScrollViewer(IntPtr captureConfigHandle)
        {
            WPFScrollViewer scrollViewer = null;

            // Look for a scrollviewer among the visual grandchildren by using .Net visual tree calls; the last one found is used.
            int childCount = VisualTreeHelper.GetChildrenCount(elementInfo.FrameworkElement);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject childVisual = VisualTreeHelper.GetChild(elementInfo.FrameworkElement, i);
                if (childVisual != null)
                {
                    int descendantCount = VisualTreeHelper.GetChildrenCount(childVisual);
                    for (int j = 0; j < descendantCount; j++)
                    {
                        DependencyObject descendant = VisualTreeHelper.GetChild(childVisual, j);
                        if (descendant is ScrollViewer)
                        {
                            WPFElementInfo scrollViewerElementInfo = new WPFElementInfo(
                              elementInfo.SnapshotGenerator, descendant as ScrollViewer, elementInfo.WindowFrameworkElement, elementInfo.WindowHandleInfo,
                              this.controlID + ":ScrollViewer",
                              false /*forceCreation*/);

                            scrollViewer = new WPFScrollViewer(scrollViewerElementInfo);
                            int result = scrollViewer.CollectInformation(captureConfigHandle);
                            if (result != 0)
                            {
                                scrollViewer = null;
                            }
                        }
                    }
                }
            }
            return scrollViewer;
        }

        /// <summary>
        /// The outer rectangle and polygon come from the element's transform into its window
        /// element. The client rectangle and client polygon come from a scroll viewer when one is
        /// found, and otherwise the client rectangle copies the outer rectangle and the client
        /// polygon keeps its previous value.
        /// </summary>
        public virtual void CollectScreenRelativeRectanglesAndPolygon(IntPtr captureConfigHandle)
        {
            // ScreenRelativePolygon is passed by ref and overwritten only when the element is
            // loaded and inside its window element; otherwise it keeps its previous value and the
            // returned rectangle is Empty.
            ScreenRelativeRectangle = GetScreenRelativeRectangleAndPolygon(elementInfo.FrameworkElement, elementInfo.WindowFrameworkElement, ref ScreenRelativePolygon);

            ScreenRelativeClientRectangle = Rectangle.Empty;

            // Check for a corresponding scrollviewer, and take its client area.
            WPFScrollViewer scrollViewer = GetCorrespondingScrollViewer(captureConfigHandle);

            if (scrollViewer != null)
            {
                ScreenRelativeClientRectangle = scrollViewer.ScrollViewerClientRectangle;
                ScreenRelativeClientPolygon = scrollViewer.ScrollViewerClientPolygon;
            }

            //If there is no client rectangle for the element, make it the actual element rectangle.
            if (ScreenRelativeClientRectangle.IsEmpty)
            {
                // When the element could not be measured, the outer rectangle is Empty too, so the
                // client rectangle stays empty.
                ScreenRelativeClientRectangle = new Rectangle(
                                                       ScreenRelativeRectangle.X,
                                                       ScreenRelativeRectangle.Y,
                                                       ScreenRelativeRectangle.Width,
                                                       ScreenRelativeRectangle.Height);
            }
        }

        /// <summary>
        /// Get the screen rectangle and polygon of the element passed in, as seen through its window element.
        /// </summary>
        /// <param name="frameworkElement">The child visual to find element rectangle.</param>
        /// <returns>The element rectangle representing the desired rectangle to be calculated.</returns>
        protected static Rectangle GetScreenRelativeRectangleAndPolygon(FrameworkElement frameworkElement, FrameworkElement windowElement, ref System.Drawing.Point[] polygon)
        {
            // The element's four corners are mapped into window coordinates and their axis-aligned
            // bounding box is taken, which stays correct under rotation or flipping. Example: a
            // 100x50 element rotated so its corners map to (200,10), (200,110), (150,110) and
            // (150,10) gives minX 150, maxX 200, minY 10, maxY 110 and a window rectangle (150,
            // 10, 50, 100). With the window element's origin at screen point (300, 400) and no
            // scaling, that becomes Rectangle(450, 410, 50, 100).
            Rectangle rectangle = Rectangle.Empty;
            // TransformToAncestor throws when windowElement is not an ancestor of the element, so
            // the IsAncestorOf check must come before it; failing any condition returns
            // Rectangle.Empty and leaves polygon unchanged.
            if (frameworkElement.IsLoaded && windowElement != null && windowElement.IsAncestorOf(frameworkElement))
            {
                Rect windowRect = Rect.Empty;
                GeneralTransform transform = frameworkElement.TransformToAncestor(windowElement);
                System.Windows.Point transformTopLeft = transform.Transform(new System.Windows.Point(0, 0));
                System.Windows.Point transformBottomRight = transform.Transform(new System.Windows.Point(frameworkElement.ActualWidth, frameworkElement.ActualHeight));

                System.Windows.Point transformTopRight = transform.Transform(new System.Windows.Point(frameworkElement.ActualWidth, 0));
                System.Windows.Point transformBottomLeft = transform.Transform(new System.Windows.Point(0, frameworkElement.ActualHeight));

                double minX = Math.Min(Math.Min(transformTopLeft.X, transformTopRight.X), Math.Min(transformBottomLeft.X, transformBottomRight.X));
                double minY = Math.Min(Math.Min(transformTopLeft.Y, transformTopRight.Y), Math.Min(transformBottomLeft.Y, transformBottomRight.Y));
                double maxX = Math.Max(Math.Max(transformTopLeft.X, transformTopRight.X), Math.Max(transformBottomLeft.X, transformBottomRight.X));
                double maxY = Math.Max(Math.Max(transformTopLeft.Y, transformTopRight.Y), Math.Max(transformBottomLeft.Y, transformBottomRight.Y));

                windowRect = new Rect(minX, minY, maxX - minX, maxY - minY);

                System.Windows.Point windowElementScreenTopLeftLocation = windowElement.PointToScreen(windowRect.TopLeft);
                System.Windows.Point windowElementScreenBottomRightLocation = windowElement.PointToScreen(windowRect.BottomRight);

                // Width and height are the difference of the two screen-converted corners, so any
                // scaling applied by PointToScreen shows up in the size as well as the position.
                rectangle = new Rectangle(
                    (int)windowElementScreenTopLeftLocation.X,
                    (int)windowElementScreenTopLeftLocation.Y,
                    (int)(windowElementScreenBottomRightLocation.X - windowElementScreenTopLeftLocation.X),
                    (int)(windowElementScreenBottomRightLocation.Y - windowElementScreenTopLeftLocation.Y));

                // Unlike the rectangle, the polygon keeps the element's own corner order
                // (top-left, top-right, bottom-right, bottom-left), so a rotated element yields a
                // rotated quadrilateral.
                polygon = new System.Drawing.Point[4];
                polygon[0] = (ConvertPoint(windowElement.PointToScreen(transformTopLeft)));
                polygon[1] = (ConvertPoint(windowElement.PointToScreen(transformTopRight)));
                polygon[2] = (ConvertPoint(windowElement.PointToScreen(transformBottomRight)));
                polygon[3] = (ConvertPoint(windowElement.PointToScreen(transformBottomLeft)));
            }

            return rectangle;
        }

        //What a silly method, why can this not be automatic if all possible types are safe?
        private static System.Drawing.Point ConvertPoint(System.Windows.Point systemWindowsPoint)
        {
            // Casting to int truncates toward zero, so 12.7 becomes 12 and -0.5 becomes 0.
            return new System.Drawing.Point((int)systemWindowsPoint.X, (int)systemWindowsPoint.Y);
        }

        /// <summary>
        /// Returns the title for a Window, which is tested before ContentControl because a Window
        /// is also a ContentControl. For other content controls it uses the text of
        /// FrameworkElement content, found recursively, or else Content.ToString(); for a panel,
        /// the texts of its children joined by single spaces with empty ones skipped; for a
        /// TextBlock, its Text. Any other element or null returns an empty string. Example: a
        /// StackPanel holding a TextBlock "OK" and a Button with content "Cancel" gives "OK
        /// Cancel".
        /// </summary>
        protected static string CalculateTextOfFrameworkElement(FrameworkElement element)
        {
            StringBuilder summedUpText = new StringBuilder();
            if (element != null)
            {
                if (element is System.Windows.Window)
                {
                    //Return the text of the window
                    summedUpText.Append((element as System.Windows.Window).Title);
                }
                else if (element is System.Windows.Controls.ContentControl)
                {
                    ContentControl contentControl = element as ContentControl;
                    if (contentControl.Content != null)
                    {
                        if (contentControl.Content is FrameworkElement)
                        {
                            summedUpText.Append(CalculateTextOfFrameworkElement(contentControl.Content as System.Windows.FrameworkElement));
                        }
                        else
                        {
                            summedUpText.Append(contentControl.Content.ToString());
                        }
                    }
                }
                else if (element is System.Windows.Controls.Panel)
                {
                    Panel panel = element as Panel;
                    for (int i = 0; i < panel.Children.Count; i++)
                    {
                        UIElement child = panel.Children[i];
                        string tempText = string.Empty;
                        if (child is System.Windows.FrameworkElement)
                        {
                            tempText = CalculateTextOfFrameworkElement(child as System.Windows.FrameworkElement);
                        }
                        else
                        {
                            tempText = child.ToString();
                        }

                        if (!string.IsNullOrEmpty(tempText))
                        {
                            if (summedUpText.Length > 0)
                            {
                                summedUpText.Append(" ");
                            }

                            summedUpText.Append(tempText);
                        }
                    }
                }
                else if (element is System.Windows.Controls.TextBlock)
                {
                    summedUpText.Append((element as System.Windows.Controls.TextBlock).Text);
                }
            }

            return summedUpText.ToString();
        }


        /// <summary>
        /// Gets the element information.
        /// </summary>
        public WPFElementInfo ElementInfo
        {
            get { return this.elementInfo; }
        }

        /// <summary>
        /// Breadth-first search that includes parent itself, so a parent that is already a T is
        /// returned; returns null when nothing in the visual tree matches.
        /// </summary>
        public static T FindFirstInVisualTree<T>(DependencyObject parent)
            where T : DependencyObject
        {
            Predicate<DependencyObject> matchFn = (DependencyObject candidateDependencyObject) =>
            {
                bool isMatch = false;
                if (candidateDependencyObject is T)
                {
                    isMatch = true;
                }

                return isMatch;
            };

            return FindFirstInVisualTreeByFunc(parent, matchFn) as T;
        }

        /// <summary>
        /// Uses the list as a queue: the front item is tested and, if it does not match, removed
        /// and replaced by its visual children at the back. On a match, continue leaves the item in
        /// place and the while condition then ends the loop, so the first match in breadth-first
        /// order is returned, or null if there is none.
        /// </summary>
        protected static DependencyObject FindFirstInVisualTreeByFunc(DependencyObject parent, Predicate<DependencyObject> matchFn)
        {
            DependencyObject firstFoundDependencyObject = null;
            List<DependencyObject> dependenciesToLookThrough = new List<DependencyObject>();
            dependenciesToLookThrough.Add(parent);
            while (dependenciesToLookThrough.Count > 0 && firstFoundDependencyObject == null)
            {
                DependencyObject dependencyObject = dependenciesToLookThrough[0];
                if (matchFn(dependencyObject))
                {
                    firstFoundDependencyObject = dependencyObject;
                    continue;
                }
                dependenciesToLookThrough.RemoveAt(0);
                int descendantCount = VisualTreeHelper.GetChildrenCount(dependencyObject);
                for (int i = 0; i < descendantCount; i++)
                {
                    DependencyObject descendant = VisualTreeHelper.GetChild(dependencyObject, i);
                    dependenciesToLookThrough.Add(descendant);
                }
            }

            return firstFoundDependencyObject;
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree that includes startingObj; names are
        /// compared with case-sensitive string.Compare, and the first match in child order is
        /// returned, or null if none is found.
        /// </summary>
        public static DependencyObject RecursivelyFindChildByName(DependencyObject startingObj, string childNodeName)
        {
            DependencyObject wantedChild = null;
            if (startingObj != null)
            {
                if ((startingObj is FrameworkElement) && (string.Compare((startingObj as FrameworkElement).Name, childNodeName) == 0))
                {
                    wantedChild = startingObj;
                }
                else
                {
                    // Depth first search.
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(startingObj); i++)
                    {
                        DependencyObject child = VisualTreeHelper.GetChild(startingObj, i);
                        if ((wantedChild = RecursivelyFindChildByName(child, childNodeName)) != null)
                        {
                            break;
                        }
                    }
                }
            }

            return wantedChild;
        }

        /// <summary>
        /// Pre-order search over captured children that includes this element, so a caller that is
        /// itself a T gets itself back; returns null when no WPFElement in the subtree is a T.
        /// </summary>
        public T FindFirstElementChild<T>()
            where T : WPFElement
        {
            T firstChildElement = default(T);

            if (this is T)
            {
                firstChildElement = this as T;
            }
            else
            {
                foreach (CaptureElement childCaptureElement in childControls)
                {
                    if (childCaptureElement is WPFElement)
                    {
                        firstChildElement = (childCaptureElement as WPFElement).FindFirstElementChild<T>();
                        if (firstChildElement != null)
                        {
                            break;
                        }
                    }
                }
            }

            return firstChildElement;
        }
        /// <summary>
        /// Starts at the visual parent, so the element itself is never returned, and walks up until
        /// a T is found or the visual root is passed, returning null in that case.
        /// </summary>
        public static T FindFirstVisualAncestorOfType<T>(FrameworkElement frameworkElement)
            where T : FrameworkElement
        {
            T parentOfWantedType = default(T);

            bool keepTraversingUp = true; // Just used to break at the end
            DependencyObject currentDependencyObject = frameworkElement;
            do
            {
                currentDependencyObject = VisualTreeHelper.GetParent(currentDependencyObject);
                if (currentDependencyObject != null)
                {
                    parentOfWantedType = currentDependencyObject as T;
                    keepTraversingUp = parentOfWantedType == null;
                }
                else
                {
                    keepTraversingUp = false;
                }
            }
            while (keepTraversingUp);

            return parentOfWantedType;
        }

        /// <summary>
        /// Matches the exact runtime type only, unlike the IsInstanceOfType checks elsewhere. depth
        /// grows by one for each level below the start and is restored after each unsuccessful
        /// child. Example: a start that does not match takes depth from 0 to 1; child A without a
        /// match raises it to 2, fails, and is reset to 1; child B matches, so the method returns
        /// true with depth 1. When nothing matches, depth ends one above its starting value.
        /// </summary>
        protected bool GetDepthOfFirstElementByTypeInTree(ref int depth, Type wpfElementType)
        {
            bool hasFoundWantedElementType = false;

            if (this.GetType() == wpfElementType)
            {
                hasFoundWantedElementType = true;
            }
            else
            {
                depth++;

                foreach (CaptureElement childCaptureElement in childControls)
                {
                    if (childCaptureElement is WPFElement)
                    {
                        int childDepth = depth;
                        hasFoundWantedElementType = (childCaptureElement as WPFElement).GetDepthOfFirstElementByTypeInTree(ref depth, wpfElementType);
                        if (hasFoundWantedElementType)
                        {
                            break;
                        }
                        else
                        {
                            depth = childDepth;
                        }
                    }
                }
            }

            return hasFoundWantedElementType;
        }

        /// <summary>
        /// Visits the visual descendants of rootFrameworkElement whose TemplatedParent is
        /// templatedParentFrameworkElement; the root itself is not passed to actionFn, and
        /// returning false from actionFn stops the whole traversal.
        /// </summary>
        protected static void TraverseTemplateFrameworkElements(FrameworkElement templatedParentFrameworkElement, FrameworkElement rootFrameworkElement, Predicate<FrameworkElement> actionFn)
        {
            TraverseTemplateFrameworkElementsInternal(templatedParentFrameworkElement, rootFrameworkElement, actionFn, true);
        }

        private static bool TraverseTemplateFrameworkElementsInternal(FrameworkElement templatedParentFrameworkElement, FrameworkElement frameworkElement, Predicate<FrameworkElement> actionFn, bool isRoot)
        {
            bool continueTraversal = true;

            List<FrameworkElement> childElements = new List<FrameworkElement>();
            if (frameworkElement != null)
            {
                // Get a list of all of the visual children belonging to the template through visual tree API’s.
                int childCount = VisualTreeHelper.GetChildrenCount(frameworkElement);
                for (int i = 0; i < childCount; i++)
                {
                    FrameworkElement childFrameworkElement = (VisualTreeHelper.GetChild(frameworkElement, i) as FrameworkElement);
                    // A child with a different TemplatedParent is neither visited nor descended
                    // into, so template parts below such elements are not reached.
                    if (childFrameworkElement != null && childFrameworkElement.TemplatedParent == templatedParentFrameworkElement)
                    {
                       childElements.Add(childFrameworkElement);

                       continueTraversal = actionFn(childFrameworkElement);
                    }

                    if (!continueTraversal)
                    {
                        break;
                    }
                }
            }

            // Then recursively traverse into each child.
            if (continueTraversal)
            {
                // Every template child at one level is visited before any of them is descended
                // into, and a false result from a deeper call is passed back up to stop the
                // remaining siblings.
                foreach (FrameworkElement childElement in childElements)
                {
                    continueTraversal = TraverseTemplateFrameworkElementsInternal(templatedParentFrameworkElement, childElement, actionFn, false);
                    if (!continueTraversal)
                    {
                        break;
                    }
                }
            }

            return continueTraversal;
        }
    }
}
