/*
 * Wraps a new UIACaptureModule in the base capture module wrapper. The wrapper gets a
 * target-assembly predicate that accepts every assembly, plus the executable name and the module's
 * type name.
 */
using System.Reflection;
using Capture.DNET11;

namespace Capture.UIA
{
    // Capture module wrapper.
    public class UIACaptureModuleWrapper : CaptureModuleWrapper
    {
        // Constructor.
        public UIACaptureModuleWrapper()
            : base(new HandlesTargetAssemblyDelegate(DummyReturnsTrue), @"UIACapture.exe", @"Capture.UIA.UIACaptureModule")
        {
            this.captureModule = new UIACaptureModule();
        }

        private static bool DummyReturnsTrue(Assembly assembly)
        {
            return true;
        }
    }
}
