using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Captures a link label within a LinkLabel
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class CaptureLinkLabel : CaptureLabel
    {
        #region Constructor

        public CaptureLinkLabel(Control label)
            : base(label)
        {
        }

        #endregion

        #region CaptureControl Overrides

        public override int CollectInformation(System.IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                // Access the LinkLabel control
                LinkLabel linkLabel = (LinkLabel)control;

                // store full link label text for controlID check later
                string fullLabelText = linkLabel.Text;

                // all text associated with links in this LinkLabel is contained in child AccessibleObjects within the LinkLabel
                int iNumLink = linkLabel.Links.Count;
                // Each link's ID is the parent ID plus ":" and the link's position in Links, so
                // reordering the links changes the IDs.
                for (int i = 0; i < iNumLink; i++)
                {
                    LinkLabel.Link link = linkLabel.Links[i];
                    if (link != null)
                    {
                        // Build the ControlID of the link from the parent ControlID and the link index
                        string LinkControlID = base.ControlID;
                        LinkControlID += ":";
                        LinkControlID += i.ToString();

                        // Find the correct substring
                        int start = link.Start;
                        int length= link.Length;
                        // The range is clamped into the text. For example, with text length 10,
                        // start 8 and length 5 become start 8 and length 2, and a start of 12
                        // becomes 0. A negative length would still throw.
                        if ((start < 0) || (start >= fullLabelText.Length))
                        {
                            start = 0;
                        }
                        if ((length + start) > fullLabelText.Length)
                        {
                            length = fullLabelText.Length - start;
                        }

                        String linkLinkText = fullLabelText.Substring(start, length);

                        // First look throught the child accessible objects for this link label and find where they match up to find the coordinates.
                        Rectangle nonClientRect = Rectangle.Empty;
                        bool focused = false;

                        // Iterate through accessible objecst to look for a matching string
                        try
                        {
                            AccessibleObject acessObj = linkLabel.AccessibilityObject;
                            if (acessObj != null)
                            {
                                int nNumAccessObj = linkLabel.AccessibilityObject.GetChildCount();

                                for (int j = 0; j < nNumAccessObj; j++)
                                {
                                    AccessibleObject childAccessObj = linkLabel.AccessibilityObject.GetChild(j);
                                    // The accessible child is matched by its text, so links with
                                    // the same text all take the bounds of the last match.
                                    if ((childAccessObj != null) && (childAccessObj.Value == linkLinkText))
                                    {
                                        nonClientRect = childAccessObj.Bounds;

                                        // verify state, set Focused if it has it
                                        if ((childAccessObj.State & AccessibleStates.Focused) == AccessibleStates.Focused)
                                        {
                                            focused = true;

                                            // In some implementations, when focused, the "fake" control that we make doesn't match mid-selection state
                                            //   i.e. the linkLabel in the client app will select and lose focus immediately from a move(focused = true), but the fake control
                                            //   will remain focused while moving. If we find that this link is focused, we'll set the parent to not focused because we want
                                            //   to limit our 'fakery'
                                            CapturedProperty prop = base.GetProperty(Constants.PROPERTY_FOCUSED);
                                            if (prop != null)
                                            {
                                                prop.PropertyValue = false;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // finally make sure this Link is a childControl
                        CaptureLink childControl = new CaptureLink(LinkControlID, linkLinkText, link.Visited);
                        // Links are always recorded as visible.
                        childControl.AddBaseProperties(link.Enabled, true, focused, false, nonClientRect, nonClientRect);
                        AddChildControl(childControl);
                    }

                }

            }
            return nError;
        }

        /// <summary>
        /// Captured Link within the LinkLabel
        /// </summary>
        protected class CaptureLink : CaptureElement
        {
            public CaptureLink(string controlID, string text, bool visited)
                : base(controlID, Constants.LINK_CONTROL)
            {
                base.AddProperty(Constants.PROPERTY_TEXT, false, text);
                base.AddProperty(Constants.PROPERTY_VISITED, false, visited);
                base.AddProperty(Constants.PROPERTY_CONSTITUENT, true, true);
            }
        }
        #endregion

    }
}
