using System;
using System.Windows;
using System.Windows.Controls;

namespace Capture.WPF3
{
    /// <summary>
    /// A WPF HeaderedContentControl (GroupBox, Expander, TabItem): records the text of its header
    /// as its "Text".
    /// </summary>
    public class WPFHeaderedContentControl : WPFContentControl
    {
        public WPFHeaderedContentControl(WPFElementInfo elementInfo)
            : this(elementInfo, "GenericControl")
        {
        }

        public WPFHeaderedContentControl(WPFElementInfo elementInfo, string archetype)
            : base(elementInfo, archetype)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnCode = base.CollectInformation(captureConfigHandle);
            if (returnCode == 0)
            {
                AddProperty("Text", false, GetTextOfHeader());
            }

            return returnCode;
        }

        /// <summary>
        /// Value types and strings give their own text, an element header the text of that
        /// element, and any other header the first TextBlock under the control. Without a header
        /// the text is empty.
        /// </summary>
        protected virtual string GetTextOfHeader()
        {
            string text = string.Empty;

            HeaderedContentControl headeredContentControl = elementInfo.FrameworkElement as HeaderedContentControl;
            if (headeredContentControl != null && headeredContentControl.HasHeader)
            {
                object header = headeredContentControl.Header;
                if (header.GetType().IsValueType || header is string)
                {
                    text = header.ToString();
                }
                else if (header is FrameworkElement)
                {
                    text = CalculateTextOfFrameworkElement(header as FrameworkElement);
                }
                else
                {
                    TextBlock textBlock = FindFirstInVisualTree<TextBlock>(headeredContentControl);
                    if (textBlock != null)
                    {
                        text = textBlock.Text;
                    }
                }
            }

            return text;
        }
    }
}
