/*
 * Plain WPF control wrapper that adds nothing to WPFElement and only forwards the element info and
 * archetype.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace Capture.WPF3
{
    public class WPFControl : WPFElement
    {
        public WPFControl(WPFElementInfo elementInfo, string archetype) : base(elementInfo, archetype)
        {
        }
    }
}
