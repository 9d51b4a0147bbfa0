/*
 * Finds the capture module that claims a window handle and passes element creation and HTML
 * writing to that one module. Load-test recording calls go to every loaded module that supports
 * them. A static instance is shared by callers, and GetInstance replaces it whenever the dll path
 * or override list differs, so an instance held across such a change keeps the old path and
 * modules. Each wrapper loads its module from dllPath the first time a lookup reaches it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
    /// <summary>
    /// The capture modules DNETCaptureModule dispatches to: the built-in Windows Forms and WPF
    /// modules, or the override list a host hands in. A module is asked only when the target
    /// application has loaded an assembly it handles; the modules are asked in list order.
    /// </summary>
    [ComVisible(false)]
    public class CaptureModuleCollection
    {
        /// <summary>
        /// Only one collection is kept, and a call with other arguments replaces it for every later
        /// caller.
        /// </summary>
        private static CaptureModuleCollection instance = null;

        private string dllPath;
        private ArrayList overrideCaptureModuleWrappers;
        private ArrayList captureModuleWrappers;

        private CaptureModuleCollection(string dllPath, ArrayList overrideCaptureModuleWrappers)
        {
            this.dllPath = dllPath;
            this.overrideCaptureModuleWrappers = overrideCaptureModuleWrappers;

            if (overrideCaptureModuleWrappers != null)
            {
                // This is a shallow copy, so adding to or removing from the host's list later does
                // not change this collection. The wrapper objects, and any modules they have
                // loaded, are still shared.
                this.captureModuleWrappers = new ArrayList(overrideCaptureModuleWrappers);
            }
            else
            {
                // The WinForms module comes first, so in a process that loaded both frameworks, a
                // window both modules claim goes to WinForms.
                this.captureModuleWrappers = new ArrayList();
                this.captureModuleWrappers.Add(new CaptureModuleWrapper(new HandlesTargetAssemblyDelegate(IsWinFormsAssembly),
                    "Capture.WinForms11.dll", "Capture.WinForms11.WinFormsCaptureModule11"));
                this.captureModuleWrappers.Add(new CaptureModuleWrapper(new HandlesTargetAssemblyDelegate(IsWPFAssembly),
                    "Capture.WPF3.dll", "Capture.WPF3.WPFCaptureModule3"));
            }
        }

        /// <summary>
        /// The collection is built once and built again only when the dll path or the override list
        /// changes.
        /// </summary>
        public static CaptureModuleCollection GetInstance(string dllPath, ArrayList overrideCaptureModuleWrappers)
        {
            CaptureModuleCollection current = instance;
            // The override list is compared by reference, so a new list holding the same wrappers
            // still causes a rebuild. With the built-in list, a rebuild makes new wrappers, and
            // their modules are loaded again.
            if (current == null || current.dllPath != dllPath || current.overrideCaptureModuleWrappers != overrideCaptureModuleWrappers)
            {
                current = new CaptureModuleCollection(dllPath, overrideCaptureModuleWrappers);
                instance = current;
            }
            return current;
        }

        public ArrayList CaptureModuleWrappers
        {
            get { return this.captureModuleWrappers; }
        }

        public bool IsNETControl(IntPtr windowHandle)
        {
            return GetModuleForWindow(windowHandle) != null;
        }

        public int CreateCaptureElement(IntPtr windowHandle, IntPtr captureConfigHandle, ref CaptureElement element)
        {
            // 0 is also returned when no module claims the window, and element is then left as it
            // was passed in.
            int result = 0;
            ICaptureModule module = GetModuleForWindow(windowHandle);
            if (module != null)
            {
                result = module.CreateCaptureElement(windowHandle, captureConfigHandle, ref element);
            }
            return result;
        }

        public int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId)
        {
            int result = 0;
            ICaptureModule module = GetModuleForWindow(windowHandle);
            if (module != null)
            {
                result = module.WriteControlHTML(windowHandle, stream, controlId);
            }
            return result;
        }

        public int StartLoadTestRecord()
        {
            return ForEachLoadTestModule(delegate(ILoadTestCaptureModule module) { return module.StartLoadTestRecord(); });
        }

        public int SuspendLoadTestRecord()
        {
            return ForEachLoadTestModule(delegate(ILoadTestCaptureModule module) { return module.SuspendLoadTestRecord(); });
        }

        public int ResumeLoadTestRecord()
        {
            return ForEachLoadTestModule(delegate(ILoadTestCaptureModule module) { return module.ResumeLoadTestRecord(); });
        }

        public int StopLoadTestRecord()
        {
            return ForEachLoadTestModule(delegate(ILoadTestCaptureModule module) { return module.StopLoadTestRecord(); });
        }

        /// <summary>
        /// The first module in list order that claims the window, or null.
        /// </summary>
        private ICaptureModule GetModuleForWindow(IntPtr windowHandle)
        {
            foreach (CaptureModuleWrapper wrapper in this.captureModuleWrappers)
            {
                if (wrapper.HandlesTargetProcess())
                {
                    ICaptureModule module = wrapper.GetCaptureModule(this.dllPath);
                    // A null module, or one that does not claim the window, is passed over and the
                    // next wrapper is tried.
                    if (module != null && module.IsNETControl(windowHandle))
                    {
                        return module;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Calls every module that supports load-test recording and returns the first non-zero
        /// result, or 0.
        /// </summary>
        private int ForEachLoadTestModule(Func<ILoadTestCaptureModule, int> call)
        {
            int result = 0;
            foreach (CaptureModuleWrapper wrapper in this.captureModuleWrappers)
            {
                if (wrapper.HandlesTargetProcess())
                {
                    // Every module whose wrapper handles the process is loaded here, even one
                    // without load-test support; the as-cast then skips it.
                    ILoadTestCaptureModule module = wrapper.GetCaptureModule(this.dllPath) as ILoadTestCaptureModule;
                    if (module != null)
                    {
                        int moduleResult = call(module);
                        // Later modules are still called after a failure. For example, results 0,
                        // 5 and 7 return 5.
                        if (result == 0)
                        {
                            result = moduleResult;
                        }
                    }
                }
            }
            return result;
        }

        private static bool IsWinFormsAssembly(Assembly assembly)
        {
            // Matches by simple name only, so any version of the framework assembly counts.
            return assembly.GetName().Name == "System.Windows.Forms";
        }

        private static bool IsWPFAssembly(Assembly assembly)
        {
            return assembly.GetName().Name == "PresentationFramework";
        }
    }
}
