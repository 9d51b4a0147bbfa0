/*
 * Captures a header as a generic control. After its children are collected, it numbers only its
 * header-item children 0, 1, 2 and so on in child order, skipping every other child type.
 */
using System;
using Capture.DNET11;

namespace Capture.UIA
{
    // Header control capturer.
    internal class UIAHeader : UIAElement
    {
        public UIAHeader(UIAElementInfo elementInfo)
            : base(elementInfo, @"GenericControl")
        {
        }

        // Number the header-item children in order after collection.
        override protected int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.DoPostCollectFiltering(captureConfigHandle);
            // Numbering runs only when base filtering returns zero. For example, children item,
            // label, item get indices 0 and 1.
            if (nErrorCode == 0)
            {
                int headerIndex = 0;
                foreach (var child in childControls)
                {
                    UIAHeaderItem uiaHeaderItem = child as UIAHeaderItem;
                    if (uiaHeaderItem != null)
                    {
                        uiaHeaderItem.Index = headerIndex;
                        headerIndex++;
                    }
                }
            }

            return nErrorCode;
        }
    }
}
