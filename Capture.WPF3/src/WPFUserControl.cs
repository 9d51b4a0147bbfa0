/*
 * Captures WPF user controls as content controls under the GenericControl archetype, with no added
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace Capture.WPF3
{
    public class WPFUserControl : WPFContentControl
    {
        public WPFUserControl(WPFElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
        }
    }
}
