using System;
using System.Windows;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// Common base of the WPF buttons: records the button's content as its "Text" and takes up
    /// the labels its template shows that content in.
    /// </summary>
    public abstract class WPFButtonBase : WPFContentControl
    {
        public WPFButtonBase(WPFElementInfo elementInfo, string archetype)
            : base(elementInfo, archetype)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnCode = base.CollectInformation(captureConfigHandle);
            if (returnCode == 0)
            {
                AddProperty("Text", false, CalculateTextOfFrameworkElement(elementInfo.FrameworkElement));
            }

            return returnCode;
        }

        protected override int DoPostCollectFiltering()
        {
            int returnCode = base.DoPostCollectFiltering();
            if (returnCode == 0)
            {
                AdoptGrandChildrenOfAllChildrenByArchetype("Label");
            }

            return returnCode;
        }
    }
}
