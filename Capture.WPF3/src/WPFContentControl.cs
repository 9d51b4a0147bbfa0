/*
 * Captures WPF content controls. After post-processing, it marks both the control and its single
 * child with a Click Through property when that child is a WPFControl whose captured .NET class
 * name is MahApps.Metro.Controls.FlyoutsControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Reflection;
using Capture.DNET11;

namespace Capture.WPF3
{
    public class WPFContentControl : WPFControl
    {
        public WPFContentControl(WPFElementInfo elementInfo, string archetype) : base(elementInfo, archetype)
        {
        }

        protected override int DoPostProcessing()
        {
            int returnCode = base.DoPostProcessing();

            // Only a control with exactly one captured child is checked. With zero or several
            // children, nothing is added.
            if (childControls.Count == 1)
            {
                // FlyoutsControl
                CaptureElement child = (CaptureElement)childControls[0];
                // The null check guards the PropertyValue access when the child has no class name
                // property captured.
                if (child is WPFControl && child.GetProperty("Dot NET Class Name") != null && child.GetProperty("Dot NET Class Name").PropertyValue.Equals("MahApps.Metro.Controls.FlyoutsControl"))
                {
                    AddProperty("Click Through", true, true);
                    child.AddProperty("Click Through", true, true);
                }
            }

            return returnCode;
        }
    }
}
