using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
    /// <summary>
    /// Defines the interface for the Capture collection used by VS .NET add-in.
    /// This is the main interface for interop clients.
    /// </summary>
    [Guid("AA6033C8-53E5-4b94-A55E-9DBAEFA5E3ED")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class DNETCaptureModule : IDNETCaptureModule
    {
        /// <summary>
        /// Stays empty until SetDllPath runs; the collection and the filter file are both located
        /// relative to it.
        /// </summary>
        string dllPath = String.Empty;
        ArrayList overrideCaptureModuleWrappers = null;

        /// <summary>
        /// A DNETCaptureModule constructor.
        /// It is instantiated by DNETSupport when loading the module using a CLSID, 
        /// and Type.GetTypeFromCLSID defaults to the constructor which takes no parameters.
        /// TestRecordDotNETCaptureModule is expected to be instantiated like this.
        /// </summary>
        public DNETCaptureModule()
        {
        }

        ///<inheritdoc/>
        public int SetDllPath(string dllPath)
        {
            int returnVal = 0;

            this.dllPath = dllPath;

            // The filter is loaded before the module is published to the app domain, so code that
            // finds the module there sees the filter already in place.
            LoadFilter();

            // DNETCaptureModule COM interface, when used in the context of a browser, will
            // be a wrapper around the __System_DNET wrapper.  In that case,
            // we want all of the references to this COM object, through any
            // code call to System.AppDomain.CurrentDomain.GetData("QAW_DNETCM"),
            // to refer back to the __System_DNET wrapper, not the DNETCaptureModule.
            // That way we preserve the __System to __System_DNET relation for capture
            // of painting in the browser.
            System.AppDomain.CurrentDomain.SetData("QAW_DNETCM", this);

            return returnVal;
        }

        /// <inheritdoc/>
        public int IsNETControl(IntPtr windowHandle, out bool isNETControl)
        {
            int returnVal = 0;
            isNETControl = false;

            try
            {
                isNETControl = CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).IsNETControl(windowHandle);
            }
            catch (Exception)
            {
                // If one of the modules raises exception while determining whether the object is the control, assume it is not a control at all.
                isNETControl = false;
                // ERROR_DNETCAPTURE_ISNETCONTROL_EXCEPTION reports that the check itself failed, while the out value still says
                // the window is not a .NET control.
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_ISNETCONTROL_EXCEPTION;
            }

            return returnVal;
        }

        /// <inheritdoc/>
        public int CaptureNETControl(IntPtr windowHandle, IntPtr captureConfigHandle, out string controlToken, out bool writeSelf, out bool writeWinAPIChildren)
        {
            int returnVal = 0;

            controlToken = String.Empty;
            // Both write flags default to true so a caller that ignores the return code still
            // writes the window and its children.
            writeSelf = true;
            writeWinAPIChildren = true;

            try
            {
                CaptureElement cmCaptureElement = null;

                // either, AUT process is an IE process and there already exists and 
                // HTMLMonitorControl for this hwind (because having an HTMLMonitorControl 
                // causes the hwind info to be written when it does not always write
                // all sub-children), or the module that is pre-created for the
                // CLSID 14 will have created a CaptureElement for that hwnd.
                cmCaptureElement = CapturedInfo.Instance.GetCaptureElementFromHWND(windowHandle);

                if (cmCaptureElement == null)
                {
                    returnVal = CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).CreateCaptureElement(windowHandle, captureConfigHandle, ref cmCaptureElement);

                    if (cmCaptureElement != null && returnVal == 0)
                    {
                        // Control commands run before information is collected, so the collected
                        // data reflects the state after the commands.
                        returnVal = cmCaptureElement.PerformControlCommands(captureConfigHandle);

                        if (returnVal == 0)
                        {
                            // If users told us to collect information
                            // via API calls, then call those APIs from here.
                            // Note that performing control commands should precede 
                            // this action.
                            returnVal = cmCaptureElement.CollectInformation(captureConfigHandle);
                        }
                    }
                }

                if (returnVal == 0)
                {
                    if (cmCaptureElement != null)
                    {
                        writeWinAPIChildren = cmCaptureElement.WriteWinAPIChildren();
                        writeSelf = cmCaptureElement.WriteSelf();

                        controlToken = CapturedInfo.Instance.AddCaptureElement(cmCaptureElement, windowHandle);
                    }
                    else
                    {
                        // ERROR_DNETCAPTURE_CAPTURENETCONTROL_NULLCONTROL reports that creation returned success but gave no element.
                        returnVal = ErrorCodes.ERROR_DNETCAPTURE_CAPTURENETCONTROL_NULLCONTROL;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded against the configuration so the caller can read it
                // after receiving ERROR_DNETCAPTURE_CAPTURENETCONTROL_EXCEPTION.
                CaptureConfiguration.SetLastCaptureError(captureConfigHandle, ex);
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_CAPTURENETCONTROL_EXCEPTION;
            }

            return returnVal;
        }               

        /// <inheritdoc/>
        public int TrySetSubmenu(string controlToken, string submenuControlId, out bool isSet)
        {
            int returnVal = 0;

            isSet = false;

            try
            {
                CaptureElement captureElement = CapturedInfo.Instance.GetCaptureElement(controlToken);

                // An unknown token is not an error: isSet stays false and the return code stays
                // zero.
                if (captureElement != null)
                {
                    isSet = captureElement.TrySetSubmenu(submenuControlId);
                }
            }
            catch (Exception)
            {
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_TRYSETSUBMENU_EXCEPTION;
            }

            return returnVal;
        }

        /// <inheritdoc/>
        public int PostProcessNETControl(string controlToken)
        {
            int returnVal = 0;

            try
            {
                CaptureElement captureElement = CapturedInfo.Instance.GetCaptureElement(controlToken);

                if (captureElement != null)
                {
                    returnVal = captureElement.PostProcess();
                }
            }
            catch (Exception)
            {
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_POSTPROCESSNETCONTROL_EXCEPTION;
            }

            return returnVal;
        }

        /// <inheritdoc/>
        public int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId)
        {
            int returnVal = 0;

            try
            {
                returnVal = CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).WriteControlHTML(windowHandle, stream, controlId);            
            }
            catch (Exception)
            {
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_WRITECONTROLHTML_EXCEPTION;
            }

            return returnVal;
        }

        /// <inheritdoc/>
        public int WriteNETControl(string controlToken, IntPtr stream, int section)
        {
            int returnVal = 0;

            try
            {
                CaptureElement captureElement = CapturedInfo.Instance.GetCaptureElement(controlToken);

                if (captureElement != null)
                {
                    // Only sections one to four write anything; any other number returns zero
                    // without writing.
                    if (section == 1)
                    {
                        captureElement.WriteCoreInfo(stream);
                    }
                    else if (section == 2)
                    {
                        captureElement.WriteProperties(stream);
                    }
                    else if (section == 3)
                    {
                        captureElement.WriteChildren(stream);
                    }
                    else if (section == 4)
                    {
                        captureElement.WriteExtras(stream);
                    }
                }
            }
            catch (Exception)
            {
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_WRITENETCONTROL_EXCEPTION;
            }

            return returnVal;
        }
        
        /// <inheritdoc/>
        public int DeleteNETControl(string controlToken)
        {
            int returnVal = 0;

            try
            {
                CapturedInfo.Instance.RemoveCaptureElement(controlToken);
            }
            catch (Exception)
            {
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_DELETENETCONTROL_EXCEPTION;
            }

            return returnVal;
        }

        /// <inheritdoc/>
        public int CleanUpUnreferencedSymbols(IntPtr captureConfigHandle)
        {
            int returnVal = 0;

            try
            {
                ArrayList referencedSymbols = CaptureConfiguration.GetReferencedSymbols(captureConfigHandle);

                // Elements not named in the configuration's referenced symbols are dropped from
                // the shared captured info.
                CapturedInfo.Instance.RemoveUnreferencedSymbols(referencedSymbols);
            }
            catch (Exception)
            {
                returnVal = ErrorCodes.ERROR_DNETCAPTURE_CLEANUPUNREF_EXCEPTION;
            }

            return returnVal;
        }

        /// <inheritdoc/>
        public void SetOverrideCaptureModuleWrappers(ArrayList overrideCaptureModuleWrappers)
        {
            // The collection is fetched with these wrappers on each call, so they should be set
            // before capture starts.
            this.overrideCaptureModuleWrappers = overrideCaptureModuleWrappers;
        }

        private void LoadFilter()
        {
            try
            {
                // We are in the process that hosts DotNETCapture module.  Instantiate the GAC filter
                // with the spyconfig.xml in the qawbin directory.
                SystemFilterBuilder systemFilterBuilder = new SystemFilterBuilder();

                string spyconfigXmlFilename = Path.Combine(dllPath, "spyconfig.xml");
                systemFilterBuilder.LoadFilter(spyconfigXmlFilename, FilterSystem.Instance);
            }
            catch (Exception)
            {
                // Just no filter 
            }
        }

        /// <inheritdoc/>
        public int StartLoadTestRecord()
        {
            // The load-test calls have no exception handling, so failures reach the COM caller as
            // exceptions rather than as negative codes.
            return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).StartLoadTestRecord();
        }

        /// <inheritdoc/>
        public int SuspendLoadTestRecord()
        {
            return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).SuspendLoadTestRecord();
        }

        /// <inheritdoc/>
        public int ResumeLoadTestRecord()
        {
            return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).ResumeLoadTestRecord();
        }

        /// <inheritdoc/>
        public int StopLoadTestRecord()
        {
            return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).StopLoadTestRecord();
        }
    }
}
