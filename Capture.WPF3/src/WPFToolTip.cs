/*
 * Captures two simple elements. WPFToolTip reports a tooltip's computed text and marks it
 * click-through, and it tells the snapshot's root popup, when there is one, that it hosts a
 * tooltip. WPFTextBlock reports a TextBlock's Text under the Label archetype.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Capture.DNET11;

namespace Capture.WPF3
{
    public class WPFToolTip : WPFContentControl
    {
        public WPFToolTip(WPFElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int rv = base.CollectInformation(captureConfigHandle);
            if (rv == (int)CaptureReturnTypes.Success)
            {
                // The text is computed from the whole tooltip element, not only its content.
                string text = CalculateTextOfFrameworkElement(elementInfo.FrameworkElement);
                AddProperty("Text", false, text);
                AddProperty("Click Through", true, true);

                // The popup is told only when the snapshot's root element is a WPFPopup.
                WPFPopup popup = elementInfo.SnapshotGenerator.RootWPFElement as WPFPopup;
                if (popup != null)
                {
                    popup.SetAsToolTip();
                }
            }

            return rv;
        }
    }

    public class WPFTextBlock : WPFElement
    {
        public WPFTextBlock(WPFElementInfo elementInfo)
            : base(elementInfo, "Label")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int rv = base.CollectInformation(captureConfigHandle);
            if (rv == (int)CaptureReturnTypes.Success)
            {
                TextBlock textBlockElem = elementInfo.FrameworkElement as TextBlock;
                AddProperty("Text", false, textBlockElem.Text);
            }

            return rv;
        }
    }
}
