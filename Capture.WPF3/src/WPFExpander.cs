/*
 * Wraps a WPF element as a capture expander and adds nothing to the headered content control base.
 */
using System.Windows.Controls;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// WPF Capture Expander
    /// </summary>
    public class WPFExpander : WPFHeaderedContentControl
    {
        public WPFExpander(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }
    }
}
