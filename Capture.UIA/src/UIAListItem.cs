using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;
using System;
using System.Collections.Generic;

namespace Capture.UIA
{
    /// <summary>
    /// This is an implementation class that represents a hosted or custom UI Automation element that is a ListItem.
    /// </summary>
    /// <remarks>
    /// This implementation class is accessible via U3E Hosted UI Automation, or a custom Hosted UI Automation Server
    /// a server can provide this implementation class instead of UIAElement. This class is less generic
    /// and implements specific transmutation code.
    /// </remarks>
    internal class UIAListItem : UIAElement
    {
        /// <summary>
        /// Automation ids of children whose own children are lifted up to this item so their text
        /// and bounds are captured with the row.
        /// </summary>
        private const string AUTOMATIONID_PLACEHOLDERTEXTBLOCK = "PlaceholderTextBlock";
        private const string AUTOMATIONID_MULTIARRANGEOVERLAYTEXT = "MultiArrangeOverlayText";
        /// <summary>
        /// Stays -1 until the owning data grid assigns the row position after collection.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Constructs a UIAListItem intialized by supplying an existing <see cref="UIAElementInfo"/> and Subtype.
        /// </summary>
        /// <param name="elementInfo">An initialized <see cref="UIAElementInfo"/> object to base this element
        /// information on. You can also provide a "processed" <see cref="UIAElementInfo"/> that has been
        /// pushed through a "CachRequest" method.</param>
        public UIAListItem(UIAElementInfo elementInfo)
            : base(elementInfo, "ListBoxItem")
        {
        }
        /// <summary>
        /// Gets or sets the index into list that this item is.
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                // The property is removed before it is added so that a second assignment replaces
                // the recorded value rather than adding a duplicate "Index" entry.
                this.index = value;
                base.RemoveProperty("Index");
                base.AddProperty("Index", false, this.index);
            }
        }
        /// <summary>
        /// Transmutation derived child class can inherit CollectInformation and override this method to 
        /// add additional controls that might not be accessible via GetFirstChild/GetNextSibling
        /// etc.
        /// </summary>
        /// <param name="captureConfigHandle"></param>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Extra properties are added only when the base collection succeeded, so a failed
            // element records no partial state.
            int retVal = base.CollectInformation(captureConfigHandle);

            if (retVal == Constants.SUCCESS)
            {
                bool isSelected = false;
                IUIAutomationSelectionItemPattern selectionItemPattern = this.GetSelectionItemPattern(true);
                if (selectionItemPattern != null)
                {
                    // UI Automation returns this as an integer, so any nonzero value counts as
                    // selected. With no selection pattern the item is recorded as unselected.
                    isSelected = selectionItemPattern.CachedIsSelected != 0;
                }

                // This will be set by the parent UIADataGrid post collection processing.
                this.Index = -1;
                // "Selected" holds the state as cached at collection time and is not refreshed
                // afterwards.
                this.AddProperty("Selected", false, isSelected);

                // explicit extra properties needed for a hosted UI Automation Tree to be cloned well
                // The Hosted app controls the visible state of all its controls, since Capture 
                // does not certain parts of a Hosted App cannot be reliably cloned in Edit mode
                // when there is some alpha transparency children controls will blend to the same
                // color as the background they are presented on
                this.AddProperty("Data Requires Visiblity", true, true);
            }

            return retVal;
        }

        /// <summary>
        /// After CollectInformation and ProcessParents are called and all elements are included, then 
        /// child controls get their CollectInformation post processing called on them if they have that
        /// method overridden.  UIAElement post-collect filtering simply removes child controls that are not 
        /// enabled.  If your derived element needs to do clean up in this phase after child nodes
        /// have executed CollectInformation use this method.
        /// </summary>
        /// <param name="captureConfigHandle"></param>
        /// <returns>0 on success, an error code otherwise.</returns>
        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            // Adoption runs after the base filtering, so only children that survived filtering are
            // candidates.
            int retVal = base.DoPostCollectFiltering(captureConfigHandle);
            if (retVal == Constants.SUCCESS)
            {
                // The UI Automation name is the fallback text when no adopted label has non-empty
                // text.
                string text = this.UIAName;

                List<string> automationIdsToAdopt = new List<string>() { AUTOMATIONID_MULTIARRANGEOVERLAYTEXT, AUTOMATIONID_PLACEHOLDERTEXTBLOCK };

                // Overlay and placeholder text blocks are adopted first so they are already
                // children when labels are looked for.
                AdoptGrandChildrenOfAllChildrenByAutomationId(automationIdsToAdopt);

                // The result is copied into a list because it is enumerated by the loop below.
                IList<UIAElement> labelElements = new List<UIAElement>(this.AdoptGrandChildrenOfAllChildrenByArchetype(new string[] { "Label" }));
                if (labelElements.Count > 0)
                {
                    foreach (UIAElement labelElement in labelElements)
                    {
                        CapturedProperty textProperty = labelElement.GetProperty("Text");
                        // Only the first label with non-empty text is used. For labels "", "Song",
                        // "Artist" the item text becomes "Song".
                        if (textProperty != null && !String.IsNullOrEmpty(textProperty.PropertyValue.ToString()))
                        {
                            text = textProperty.PropertyValue.ToString();
                            break;
                        }
                    }
                }
                // "Text" is always written, even when it is an empty or null name, so the record
                // never lacks the key.
                this.AddProperty("Text", false, text);
            }
            return retVal;
        }

    }
}
