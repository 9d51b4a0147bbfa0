using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
    /// <summary>
    /// Names a capture module by its assembly file and type, and says which target applications it
    /// handles. The module is created when it is first needed, from the assembly file in the folder
    /// handed to SetDllPath, with its (string dllPath) constructor; a subclass may set it directly.
    /// </summary>
    [ComVisible(false)]
    public class CaptureModuleWrapper
    {
        private HandlesTargetAssemblyDelegate handlesTargetAssembly;
        private string assemblyFileName;
        private string captureModuleTypeName;

        protected ICaptureModule captureModule;

        public CaptureModuleWrapper(HandlesTargetAssemblyDelegate handlesTargetAssembly, string assemblyFileName, string captureModuleTypeName)
        {
            this.handlesTargetAssembly = handlesTargetAssembly;
            this.assemblyFileName = assemblyFileName;
            this.captureModuleTypeName = captureModuleTypeName;
        }

        public bool HandlesTargetAssembly(Assembly assembly)
        {
            return this.handlesTargetAssembly(assembly);
        }

        /// <summary>
        /// True when this process, the target application, has loaded an assembly the module
        /// handles.
        /// </summary>
        public bool HandlesTargetProcess()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (HandlesTargetAssembly(assembly))
                {
                    return true;
                }
            }
            return false;
        }

        public ICaptureModule GetCaptureModule(string dllPath)
        {
            if (this.captureModule == null)
            {
                Assembly moduleAssembly = Assembly.LoadFrom(Path.Combine(dllPath, this.assemblyFileName));
                this.captureModule = (ICaptureModule)moduleAssembly.CreateInstance(this.captureModuleTypeName, false,
                    BindingFlags.Public | BindingFlags.Instance, null, new object[] { dllPath }, null, null);
            }
            return this.captureModule;
        }
    }
}
