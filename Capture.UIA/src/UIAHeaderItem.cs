using System;

using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;


namespace Capture.UIA
{
    // We create this ourselves and so we must inherit from
    //   UIAElement since we could possibly be a side-effect of a capture module that
    //   wants to get properties and actions we're creating
    /// <summary>
    /// This type represents the header items actually placed in a <see cref="UIADataGrid"/>
    ///   container type. This is one of a select number of pattern based types that can
    ///   process, capture, and analyze details based on the gathered UIA properties and
    ///   handle actions appropriately.
    /// </summary>
    internal class UIAHeaderItem : UIAElement, IRequestableGridItem
    {
        /// <summary>
        /// Starts at -1; CollectInformation sets it to -1 again, so the real value comes only from
        /// a later Index set.
        /// </summary>
        private int index = -1;

        /// <summary>
        /// This creates a type to represent grid header elements in a UIA view.
        /// </summary>
        /// <param name="elementInfo">The details of the UIA element the module wrapped while it
        ///   was gathering details.</param>
        public UIAHeaderItem(UIAElementInfo elementInfo)
            : base(elementInfo, "GridHeaderItem")
        {
        }

        /// <summary>
        /// This indicates whether or not the current element is a header for a column grid
        ///   type set of data or a row grid type set of data.
        /// </summary>
        public bool IsColumnHeader
        {
            // The archetype decides which of "Column Index" and "Row Index" the Index setter
            // writes.
            get { return (this.GetArchetype() == "GridHeaderItem"); }
            set
            {
                // true gives "GridHeaderItem" (column) and false gives "GridLeftHeaderItem" (row).
                if(value)
                    archetype = "GridHeaderItem";
                else
                    archetype = "GridLeftHeaderItem";

                // Subtype is taken from the archetype, so it must be removed and added again after
                // the archetype changes.
                RemoveProperty("Subtype");
                AddProperty("Subtype", false, GetSubType());
                // Set the different properties that need to be updated due to the archetype 'flavor' changing
                Index = index;
            }
        }

        /// <summary>
        /// This represents the relative location of this item in the virtual array that makes
        ///   up the grid view.
        /// </summary>
        public int Index
        {
            set
            {
                // Always stored, so a later IsColumnHeader change can write this same value under
                // the other key.
                index = value;

                // All three keys are removed first, so a switch between column and row leaves no
                // stale key behind.
                RemoveProperty("Index");
                RemoveProperty("Column Index");
                RemoveProperty("Row Index");

                // "Index" is always written; after that only one of "Column Index" or "Row Index"
                // exists at a time.
                AddProperty("Index", false, index);
                if (IsColumnHeader)
                {
                    AddProperty("Column Index", false, index);
                }
                else
                {
                    AddProperty("Row Index", false, index);
                }
            }
        }

        /// <summary>
        /// This interface member is responsible for coelescing the important data from the UIA string
        ///   text this element maintains internally and populates a proper name value for it so it can
        ///   be used in a named object template.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Call the base class to populate all the basic UIA properties.
            int returnValue = base.CollectInformation(captureConfigHandle);
            // The "Text" and "Index" properties are only added when the base collection succeeds.
            if (returnValue == 0)
            {
                // The raw UIA name is used unchanged as "Text"; Label grandchildren are merged
                // later in DoPostCollectFiltering.
                string rawGridHeaderText = this.UIAName;
                // Setting -1 through the setter puts placeholder index properties in place until
                // the container sets the real value.
                this.Index = -1;

                this.AddProperty("Text", false, rawGridHeaderText);
            }
            return returnValue;
        }

        /// <summary>
        /// Called after <see cref="CollectInformation"/> has been invoked from the Capture context and it 
        ///   has picked up the values for any user-defined control commands and is ready to move the 
        ///   Capture model over to the display layer. Inside this function is where to perform checks
        ///   for missing/subsumed/combined portions of possible data in the UIA tree so the capture
        ///   will match users' expectations for data.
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
            // The base filtering runs first, so base children are settled before Labels are merged
            // into this item.
            int returnValue = base.DoPostCollectFiltering(captureConfigHandle);
            if (returnValue == 0)
            {
                // If we have header Grid Label type childControls get rid of them and yank their text
                //   to glom onto us.
                this.AdoptGrandChildrenOfAllChildrenByArchetype("Label");
            }
            return returnValue;
        }
    }
}
