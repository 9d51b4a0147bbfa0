/*
 * Captures a WPF combo box entry as a list box item. It runs the list box item collection first,
 * then adds a Text property from the entry's TextSearch text when that text is non-empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace Capture.WPF3
{
    public class WPFComboBoxItem : WPFListBoxItem
    {
        /// <summary>
        /// Passes the ListBoxItem archetype, so combo box entries are captured under the same
        /// archetype as list box entries.
        /// </summary>
        public WPFComboBoxItem(WPFElementInfo elementInfo)
            : base(elementInfo, "ListBoxItem")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnCode = base.CollectInformation(captureConfigHandle);

            // The TextSearch lookup happens only when the base collection returned zero, and that
            // code is passed back unchanged.
            if (returnCode == 0)
            {
                ComboBoxItem comboBoxItem = ElementInfo.FrameworkElement as ComboBoxItem;
                var textSearchValue = TextSearch.GetText(comboBoxItem);
                if (!string.IsNullOrEmpty(textSearchValue))
                {
                    AddProperty("Text", false, textSearchValue);
                }
            }

            return returnCode;
        }
    }
}
