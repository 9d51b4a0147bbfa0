/*
 * Adds MSAA (IAccessible) data and commands to a captured element. A subclass supplies the
 * accessible object through GetIAccessible and may override GetAccChildId and
 * UseMSAACaptureAssistance. CollectInformation fills a cached AccessibleControlInfo once, after
 * the base class succeeds. DoPostProcessing, GetArchetype, ShouldWriteSubType, WriteProperties and
 * WriteChildren then read that cache, so they add nothing MSAA-specific until CollectInformation
 * has run. PerformControlCommands runs the three MSAA commands against the live accessible object,
 * rewrites the first one that succeeds to NoOp and stops.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

using Accessibility;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Derived classes must implement GetIAccessible; the other MSAA hooks default to child id 0
    /// and to no capture assistance.
    /// </summary>
    [ComVisibleAttribute(false)]
    public abstract class CaptureMSAAElement : CaptureElement
    {
        /// <summary>
        /// These are COM HRESULTs above int.MaxValue, so unchecked casts store them as the negative
        /// values that COMException.ErrorCode reports. Either one is read as the accessible object
        /// not supporting the call.
        /// </summary>
        private const int E_NOTIMPL = unchecked ((int) 0x80004001);
        private const int DISP_E_MEMBERNOTFOUND = unchecked ((int) 0x80020003);

        /// <summary>
        /// May return null. CollectInformation then captures nothing from MSAA, and each MSAA
        /// command fails with its UNKNOWN code.
        /// </summary>
        public abstract IAccessible GetIAccessible();

        /// <summary>
        /// Stays null until the first CollectInformation whose base call succeeds. Once set it is
        /// never rebuilt, so later calls reuse the first capture, and every member that reads it
        /// checks for null first.
        /// </summary>
        AccessibleControlInfo accInfo = null;

        public CaptureMSAAElement(string controlID, string newArchetype) : base(controlID, newArchetype)
        {
        }

        /// <summary>
        /// 0 is CHILDID_SELF in MSAA, meaning the accessible object itself rather than one of its
        /// simple children; every IAccessible call here passes this value.
        /// </summary>
        public virtual int GetAccChildId()
        {
            return 0;
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Collect base class's properties
            int rc = base.CollectInformation(captureConfigHandle);
            
            // Collect MSAA properties
            if (rc == Errors.SUCCESS && accInfo == null)
            {
                // Created before the lookup below, so even when GetIAccessible returns null the
                // field is non-null and collection is not retried. DoPostProcessing,
                // WriteProperties and WriteChildren therefore also check
                // IsAccessibleElementAvailable.
                accInfo = new AccessibleControlInfo();

                IAccessible accessibleObject = GetIAccessible();
                if (accessibleObject != null)
                {
                    // The assistance flag is read now, so a subclass that computes it must do so
                    // before calling this method, as CaptureControl does.
                    accInfo.CaptureAccessibleElement(accessibleObject, GetAccChildId(), ControlID, captureConfigHandle, UseMSAACaptureAssistance());
                }
            }
            			
            return rc;
        }

        protected override int DoPostProcessing()
        {
            int rc = base.DoPostProcessing();
            // Post-processing runs only with capture assistance on and only when the accessible
            // element was actually captured.
            if (rc == Errors.SUCCESS && accInfo != null && accInfo.IsAccessibleElementAvailable() && UseMSAACaptureAssistance())
            {
                accInfo.PostProcessAccessibleElement();
            }
            return rc;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int rc = base.PerformControlCommands(captureConfigHandle);

            if (rc == Errors.SUCCESS)
            {
                // Add support for commands independent of method/property names from other layers.
                AddSupportedControlCommand("MSAADoDefaultAction");
                AddSupportedControlCommand("MSAASetName");
                AddSupportedControlCommand("MSAASetValue");

                // Configured commands for this control ID are handled in list order. Names other
                // than the three MSAA ones leave rc unchanged, so the loop moves on to the next.
                ArrayList controlCommands = CaptureConfiguration.GetControlCommandInfo(ControlID, captureConfigHandle);
                foreach (ControlCommandInfo controlCommand in controlCommands)
                {
                    bool commandProcessed = false;

                    if (controlCommand.Name == "MSAADoDefaultAction")
                    {
                        // DNET API: void DoDefaultAction();
                        try
                        {
                            IAccessible accessibleObject = GetIAccessible();
                            if (accessibleObject != null)
                            {
                                try
                                {
                                    accessibleObject.accDoDefaultAction(GetAccChildId());
                                    // A successful default action still ends with this non-success
                                    // code. commandProcessed stays false, the command is not
                                    // rewritten to NoOp, and the loop stops and returns the code.
                                    rc = ErrorCodes.ERROR_CCMD_MSAADEFACTION_NOSNAPSHOT;
                                }
                                catch (COMException comEx)
                                {
                                    // Either HRESULT means the object does not support the action;
                                    // any other COM failure is reported as unknown.
                                    if (comEx.ErrorCode == E_NOTIMPL || comEx.ErrorCode == DISP_E_MEMBERNOTFOUND)
                                    {
                                        rc = ErrorCodes.ERROR_CCMD_MSAADEFACTION_NOTIMPL;
                                    }
                                    else
                                    {
                                        rc = ErrorCodes.ERROR_CCMD_MSAADEFACTION_UNKNOWN;
                                    }
                                }
                            }
                            else
                            {
                                rc = ErrorCodes.ERROR_CCMD_MSAADEFACTION_UNKNOWN;
                            }
                        }
                        catch (Exception)
                        {
                            // Catches failures outside the COM call, such as an exception thrown
                            // by GetIAccessible or GetAccChildId.
                            rc = ErrorCodes.ERROR_CCMD_MSAADEFACTION_UNKNOWN;
                        }
                        finally
                        {
                            // Runs on every path, so only a branch that left rc at SUCCESS counts
                            // the command as processed.
                            commandProcessed = (rc == Errors.SUCCESS);
                        }
                    }
                    else if (controlCommand.Name == "MSAASetName")
                    {
                        // DNET API: void set_Name(Object childId, string value);
                        try
                        {
                            IAccessible accessibleObject = GetIAccessible();
                            if (accessibleObject != null)
                            {
                                try
                                {
                                    // The old name is read first so that a failed set can be told
                                    // apart from a change made elsewhere between the set and the
                                    // re-read.
                                    string accName = accessibleObject.get_accName(GetAccChildId());
                                    // A null Value throws here, and the outer catch turns that
                                    // into the SETNAME unknown code.
                                    string value = controlCommand.Value.ToString();
                                    accessibleObject.set_accName(GetAccChildId(), value);
                                    string newAccName = accessibleObject.get_accName(GetAccChildId());
                                    // Case-insensitive check. Example: old "Open", set "Save". A
                                    // read-back of "save" succeeds and "Open" gives NOCHANGE,
                                    // while "Close" differs from both and still leaves rc at
                                    // SUCCESS.
                                    if (String.Compare(value, newAccName, true) != 0)
                                    {
                                        // Make sure that the set failed to avoid a race condition with 
                                        //    retrieving a new accName value while another thread is changing
                                        //    the value.
                                        if (String.Compare(accName, newAccName, true) == 0)
                                        {
                                            rc = ErrorCodes.ERROR_CCMD_MSAASETNAME_NOCHANGE;
                                        }
                                    }
                                }
                                catch (COMException comEx)
                                {
                                    if (comEx.ErrorCode == E_NOTIMPL || comEx.ErrorCode == DISP_E_MEMBERNOTFOUND)
                                    {
                                        rc = ErrorCodes.ERROR_CCMD_MSAASETNAME_NOTIMPL;
                                    }
                                    else
                                    {
                                        rc = ErrorCodes.ERROR_CCMD_MSAASETNAME_UNKNOWN;
                                    }
                                }
                            }
                            else
                            {
                                rc = ErrorCodes.ERROR_CCMD_MSAASETNAME_UNKNOWN;
                            }
                        }
                        catch (Exception)
                        {
                            rc = ErrorCodes.ERROR_CCMD_MSAASETNAME_UNKNOWN;
                        }
                        finally
                        {
                            commandProcessed = (rc == Errors.SUCCESS);
                        }
                    }
                    else if (controlCommand.Name == "MSAASetValue")
                    {
                        // DNET API: void set_Value(Object childId, string value);
                        try
                        {
                            IAccessible accessibleObject = GetIAccessible();
                            if (accessibleObject != null)
                            {
                                try
                                {
                                    // Same read, set and re-read check as MSAASetName, applied to
                                    // the accessible value and reporting the SETVALUE codes.
                                    string accValue = accessibleObject.get_accValue(GetAccChildId());
                                    string value = controlCommand.Value.ToString();
                                    accessibleObject.set_accValue(GetAccChildId(), value);
                                    string newAccValue = accessibleObject.get_accValue(GetAccChildId());
                                    if (String.Compare(value, newAccValue, true) != 0)
                                    {
                                        // Make sure that the set failed to avoid a race condition with 
                                        //    retrieving a new accValue value while another thread is changing
                                        //    the value.
                                        if (String.Compare(accValue, newAccValue, true) == 0)
                                        {
                                            rc = ErrorCodes.ERROR_CCMD_MSAASETVALUE_NOCHANGE;
                                        }
                                    }
                                }
                                catch (COMException comEx)
                                {
                                    if (comEx.ErrorCode == E_NOTIMPL || comEx.ErrorCode == DISP_E_MEMBERNOTFOUND)
                                    {
                                        rc = ErrorCodes.ERROR_CCMD_MSAASETVALUE_NOTIMPL;
                                    }
                                    else
                                    {
                                        rc = ErrorCodes.ERROR_CCMD_MSAASETVALUE_UNKNOWN;
                                    }
                                }
                            }
                            else
                            {
                                rc = ErrorCodes.ERROR_CCMD_MSAASETVALUE_UNKNOWN;
                            }
                        }
                        catch (Exception)
                        {
                            rc = ErrorCodes.ERROR_CCMD_MSAASETVALUE_UNKNOWN;
                        }
                        finally
                        {
                            commandProcessed = (rc == Errors.SUCCESS);
                        }
                    }

                    // A processed command is rewritten to NoOp in the configuration so it is not
                    // run again. rc becomes the restart code, which is non-success, so the loop
                    // ends after the first processed command.
                    if (commandProcessed)
                    {
                        CaptureConfiguration.UpdateControlCommand(captureConfigHandle, controlCommand, "NoOp", controlCommand.Name, "STRING");
                        rc = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
                    }

                    // Any non-success code, whether an error or the restart code, stops processing
                    // the remaining commands and is returned.
                    if (rc != Errors.SUCCESS)
                    {
                        break;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Off by default. When on, the MSAA archetype can replace the base one, the Menu subtype
        /// rule applies, post-processing runs, and WriteProperties uses accInfo.WriteProperties.
        /// </summary>
        protected virtual bool UseMSAACaptureAssistance()
        {
            return false;
        }

        public override string GetArchetype()
        {
            String archetype = base.GetArchetype();

            // The MSAA archetype wins only with assistance on and when it is non-null and
            // non-empty; otherwise the base archetype stands.
            if (accInfo != null && UseMSAACaptureAssistance())
            {
                string msaaArchetype = accInfo.GetAccessibleElementArchetype();
                if (msaaArchetype != null && msaaArchetype.Length > 0)
                {
                    archetype = msaaArchetype;
                }
            }

            return archetype;
        }

        protected override bool ShouldWriteSubType()
        {
            bool shouldWriteSubType = base.ShouldWriteSubType();

            if (accInfo != null && UseMSAACaptureAssistance())
            {
                // A null archetype compares unequal to "Menu", so the base decision is kept.
                String accSubType = accInfo.GetAccessibleElementArchetype();
                // Apply to all MenuItem derivatives, including PopupMenuItem and ContextMenu.
                if (String.Compare(accSubType, "Menu") == 0)
                {
                    shouldWriteSubType = false;
                }
            }

            return shouldWriteSubType;
        }

        public override void WriteProperties(IntPtr stream)
        {
            // Write Properties of this object
            base.WriteProperties(stream);

            // Write MSAA Properties
            if (accInfo != null && accInfo.IsAccessibleElementAvailable())
            {
                // MSAA data is written after the base properties, and only when the element was
                // captured. The assistance flag picks which of the two accInfo writers runs.
                if (UseMSAACaptureAssistance())
                {
                    accInfo.WriteProperties(stream);
                }
                else
                {
                    accInfo.WriteMSAAProperties(stream);
                }
            }
        }

        /// <summary>
        /// Does not call the base WriteChildren. MSAA children are written first, then each element
        /// in childControls in list order.
        /// </summary>
        public override void WriteChildren(IntPtr stream)
        {
            if (accInfo != null && accInfo.IsAccessibleElementAvailable())
            {
                accInfo.WriteChildren(stream);
            }
            for (int i = 0; i < childControls.Count; i++)
            {
                ((CaptureElement) childControls[i]).WriteObject(stream);
            }
        }
    }
}
