using System;
using System.Collections.Generic;
using System.Drawing;

using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;


namespace Capture.UIA
{
    /// <summary>
    /// This type represents the three state toggling button elements <see cref="System.Windows.Forms.CheckBox"/>.
    ///   This is one of a select number of pattern based types that can process, capture, and analyze details based on the gathered UIA 
    ///   properties and handle actions appropriately.
    /// </summary>
    internal class UIAToggleButton : UIAButtonBase
    {
        /// <summary>
        /// The public constructor always sets true, so only a subclass can build a toggle button
        /// without the Checked/Indeterminate properties.
        /// </summary>
        private readonly bool treatAsCheckBox = false;

        /// <summary>
        /// This class represents a toggle button element. 
        /// </summary>
        /// <param name="elementInfo">This is information about the element the UIASnapshotGenerator
        ///   class gathered about this object through the class/namespace-model of the Microsoft .net
        ///   runtime.</param>
        public UIAToggleButton(UIAElementInfo elementInfo)
            : base(elementInfo, "CheckButton")
        {
            this.treatAsCheckBox = true;
        }

        /// <summary>
        /// This ctor builds this class with a specialized treatAsCheckBox value so we can use it to build
        ///   subclasses and determine that the current type is really a checkbox.
        /// </summary>
        /// <param name="elementInfo">This is information about the element the UIASnapshotGenerator
        ///   class gathered about this object through the class/namespace-model of the Microsoft .net
        ///   runtime.</param>
        /// <param name="archetype">This is the concrete archetype that represents this element in the user
        ///   view.</param>
        /// <param name="treatAsCheckBox">Setting this argument to 'true' will force this class to treat
        ///   the data like a checkbox; as opposed to 'false' which will cause it to be populated as
        ///   a normal type <see cref="UIAToggleButton"/>.</param>
        protected UIAToggleButton(UIAElementInfo elementInfo, string archetype, bool treatAsCheckBox)
            : base(elementInfo, archetype)
        {
            this.treatAsCheckBox = treatAsCheckBox;
        }


        /// <summary>
        /// This interface member is responsible for gathering the initial information about the
        ///   button element that a toggle button can have - checked vs unchecked.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);
            if (returnValue == 0)
            {
                if (treatAsCheckBox)
                {
                    bool isChecked = false;
                    bool isIndeterminate = false;
                    IUIAutomationTogglePattern togglePattern = this.GetTogglePattern(true);
                    if (togglePattern != null)
                    {
                        // This is the cached state from capture time, not a live read.
                        ToggleState currentState = togglePattern.CachedToggleState;
                        isChecked = currentState == ToggleState.ToggleState_On;
                        isIndeterminate = currentState == ToggleState.ToggleState_Indeterminate;
                    }
                    AddProperty("Checked", false, isChecked);
                    AddProperty("Indeterminate", false, isIndeterminate);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// This interface member is responsible for coelescing the important data from <see cref="UIAButtonBase.DoPostCollectFiltering"/> 
        ///   based on the context of the surrounding element traits.
        /// <para>XAML toggle buttons return their UIA
        ///     rectangle offset by the rectangle of the sub-rectangle the thumb is constrained in. So we want to 
        ///     check and overwrite the rectangle so we can use it for visual matching down in the Web template.</para>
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
                // Case-insensitive match on the framework id; elements from other frameworks keep
                // their own UIA rectangle.
                if (String.Compare(UIAFrameworkId, "XAML", true) == 0)
                {
                    List<String> listOfUseThisRectangleAutomationIds = new List<string>(new string[] { "SwitchThumb" });
                    IEnumerable<UIAElement> removedElements = AdoptGrandChildrenOfAllChildrenByAutomationId(listOfUseThisRectangleAutomationIds);
                    List<UIAElement> removedGrandChildElementsList = new List<UIAElement>(removedElements);
                    // Only the first adopted SwitchThumb is used; the next line assumes it has a
                    // "Screen Relative Rectangle" property.
                    if (removedGrandChildElementsList.Count > 0)
                    {
                        // Since the UIA rectangles of the objects varied and we were not able
                        //   to compare them to find an element, we take the thumb rectangle
                        //   and place that value into the Screen Relative Client Rectangle entry here.
                        // NOTE: We know the adopted element is good because it must have matched
                        //   its automationId, so we simply assume it is fine and proceed.
                        AddProperty(new CapturedProperty("Screen Relative Client Rectangle", false, removedGrandChildElementsList[0].GetProperty("Screen Relative Rectangle").PropertyValue));
                    }
                }
            }
            return returnValue;

        }
    }
}
