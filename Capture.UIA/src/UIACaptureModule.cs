using System;
using System.Diagnostics;
using System.IO;
using Capture.DNET11;

namespace Capture.UIA
{
    public class UIACaptureModule : ICaptureModule
    {
        /// <summary>
        /// return true if the process this windowhandle is for is a control is a
        /// .NET control or the UIA module should handle
        /// </summary>
        /// <param name="windowHandle"></param>
        /// <returns></returns>
        public bool IsNETControl(IntPtr windowHandle)
        {
            bool returnValue = false;
            WindowHandleInfo whi = new WindowHandleInfo(windowHandle);

            // Silverlight hosts and ATL windows whose class ends in "2ED8" are handled by this
            // module straight away.
            if ((whi.WindowClassName == "MicrosoftSilverlight") ||
								(whi.WindowClassName.StartsWith("ATL:") && whi.WindowClassName.EndsWith("2ED8"))  // XLSheet	ATL:00007FFBE54F2ED8
								)
            {
                returnValue = true;
            }
            // Use the GeckoPlugin when the UIA provider is implemented in the plugin
            else if (whi.WindowClassName == "GeckoPluginWindow")
            {
                // A Gecko plugin window is handled only when the hosting process has both
                // agcore.dll and coreclr.dll loaded; names are compared ignoring case.
                using (Process p = Process.GetProcessById((int)whi.ProcessId))
                {
                    bool foundagcore = false;
                    bool foundcoreclr = false;

                    foreach (ProcessModule m in p.Modules)
                    {
                        string moduleName = Path.GetFileName(m.FileName);
                        foundagcore = foundagcore || (string.Compare(moduleName, "agcore.dll", true) == 0);
                        foundcoreclr = foundcoreclr || (string.Compare(moduleName, "coreclr.dll", true) == 0);
                        if (foundagcore && foundcoreclr)
                        {
                            returnValue = true;
                            break;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Factory function to return a CaptureElement tree
        /// </summary>
        /// <param name="windowHandle"></param>
        /// <returns></returns>
        public int CreateCaptureElement(IntPtr windowHandle, IntPtr captureConfigHandle, ref CaptureElement capElement)
        {
            int returnCode = 0;
            // capElement stays null unless the snapshot returns 0.
            capElement = null;
            WindowHandleInfo whi = new WindowHandleInfo(windowHandle);
            UIASnapshotGenerator generator = new UIASnapshotGenerator(whi, captureConfigHandle);
            returnCode = generator.GenerateSnapshot();

            if (returnCode == 0)
            {
                capElement = generator.RootUIAElement;
            }
            return returnCode;
        }

        public int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId)
        {
            return 0;
        }
    }
}
