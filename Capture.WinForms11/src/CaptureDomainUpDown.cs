/*
 * Extends the up-down capture for DomainUpDown: it records the item list as strings and the
 * current text as the value, and implements SetValue for the base class's set-value command. In
 * read-only mode a new value must match an item, ignoring case. In editable mode any string is
 * accepted and assigned through Text.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    [ComVisible(false)]
    public class CaptureDomainUpDown : CaptureUpDownBase
    {
        public CaptureDomainUpDown(Control domainUpDown)
            : base(domainUpDown)
        {
        }

        public override int CollectInformation(System.IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                DomainUpDown domainUpDown = (DomainUpDown)control;

                // Each item is stored through ToString, so an empty Items collection gives an
                // empty list.
                IList domainItems = new ArrayList();
                for (int i = 0; i < domainUpDown.Items.Count; i++)
                {
                    domainItems.Add(domainUpDown.Items[i].ToString());
                }

                base.AddProperty(Constants.PROPERTY_DOMAINITEMS, false, domainItems);
                base.AddProperty(Constants.PROPERTY_VALUE, false, domainUpDown.Text);
            }
            return nError;
        }

        protected override int SetValue(UpDownBase upDownBase, object valueToSet)
        {
            int nError = (int)CaptureResult.CAPTURE_NO_ERROR;

            DomainUpDown domainUpDown = (DomainUpDown)upDownBase;
            string strValueToSet = valueToSet.ToString();
            bool bValidValueToSet = false;

            // For readonly mode, valid values to set are based on the items in the list.
            // For editable mode, any value is permitted.
            if (domainUpDown.ReadOnly)
            {
                for (int i = 0; i < domainUpDown.Items.Count; i++)
                {
                    // The comparison ignores case using the current culture, and the loop keeps
                    // scanning after a match. With an empty Items collection a read-only control
                    // therefore always rejects the value.
                    if (string.Compare(domainUpDown.Items[i].ToString(), strValueToSet, true) == 0)
                    {
                        bValidValueToSet = true;
                    }
                }
                if (!bValidValueToSet)
                {
                    nError = (int)CaptureResult.CAPTURE_SETVALUE_INVALIDVALUE_ERR;
                }
            }

            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                try
                {
                    domainUpDown.Text = strValueToSet;  // Use .Text rather than .SelectedItem in case the Items array is empty
                }
                catch (System.Exception)
                {
                    nError = (int)CaptureResult.CAPTURE_SETVALUE_UNKNOWN_ERR;
                }
            }

            return nError;
        }
    }
}
