/*
 * Captures a Windows Forms ToolBar and each of its visible buttons as a tree of capture elements.
 * The toolbar's CollectInformation first runs the base capture. It then wraps every visible
 * ToolBarButton in a CaptureToolBarButton that shares the toolbar's IAccessible and is addressed
 * by a one-based MSAA child ID. Each button runs PerformControlCommands before CollectInformation,
 * and it is added as a child only when both return 0. Drop-down buttons whose toolbar shows arrows
 * also get a push-button child that covers all but the rightmost 13 pixels of the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Accessibility;
using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Summary description for CaptureToolBar.
    /// </summary>
    [ComVisible(false)]
    public class CaptureToolBar : CaptureControl
    {
        // ------------------
        // Constructors
        // ------------------
        public CaptureToolBar(Control toolBar) : base(toolBar, "ToolBar")
        {
        }

        #region CaptureControl Members
        // ------------------
        // CaptureControl Members
        // ------------------

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int retVal = base.CollectInformation(captureConfigHandle);
            if (retVal == 0)
            {
                // This is a direct cast, so a wrapped Control that is not a ToolBar throws
                // InvalidCastException here.
                ToolBar toolBar = (ToolBar)control;
                // get the text of the ToolBar Control
                string controlText = string.Empty;
                // A null Text becomes the empty string, so the "Text" property recorded below is
                // never null.
                if (toolBar.Text != null)
                {
                    controlText = toolBar.Text;
                }
                IAccessible toolBarIAcc = this.GetIAccessible();
                int toolBarButtonCount = toolBar.Buttons.Count;
                // The loop stops at the first button whose command or capture step returns
                // nonzero, and that code is returned. The toolbar properties below are still added
                // in that case.
                for (int buttonIndex = 0; (buttonIndex < toolBarButtonCount) && (retVal == 0); buttonIndex++)
                {
                    ToolBarButton tbButton = toolBar.Buttons[buttonIndex];
                    // Only add Accessible (Visible) items to the Collection
                    if (tbButton.Visible)
                    {
                        // The ID keeps the button's position in the full Buttons collection, so
                        // hidden buttons leave gaps. With toolbar ID "T", the third button is
                        // "T:2" even when the first button is hidden.
                        string toolBarButtonControlId = this.ControlID + ":" + 
                            buttonIndex.ToString();
                        // MSAA child IDs are one-based, with 0 meaning the object itself, so
                        // button index 2 becomes child 3 of the toolbar's IAccessible.
                        int tbButtonChildId = buttonIndex + 1;
                        CaptureToolBarButton capTBButton = new CaptureToolBarButton(tbButton, 
                            toolBarButtonControlId, toolBarIAcc, tbButtonChildId);
                        // Commands run before the capture so their effects show in the captured
                        // properties. A failing command skips both the capture and AddChildControl
                        // for that button.
                        retVal = capTBButton.PerformControlCommands(captureConfigHandle);
                        if (retVal == 0)
                        {
                            retVal = capTBButton.CollectInformation(captureConfigHandle);
                            if (retVal == 0)
                            {
                                this.AddChildControl(capTBButton);
                            }
                        }
                    }
                } // loop for each button in the Buttons collection

                // Add generic ToolBar properties.
                this.AddProperty("Text", false, controlText);
                // Overflow is always reported as absent, with an empty rectangle, whatever the
                // toolbar's actual state.
                this.AddProperty("Has Overflow", false, false);
                this.AddProperty("Overflow Button Rectangle", false, Rectangle.Empty);
                this.AddProperty("Overflow Visible", false, false);
            }
            return retVal;
        }

        #endregion

        /******************************************************
         * Protected ToolBarButton Child Class
         * ****************************************************/
        #region CaptureToolBarButton Class Member Data

        // ------------------
        // CaptureToolBarButton Class Member Data
        // ------------------

        protected class CaptureToolBarButton : CaptureMSAAElement
        {
            /// <summary>
            /// This is the wrapped button; its Parent toolbar supplies the screen mapping and the
            /// drop-down arrow setting.
            /// </summary>
            private ToolBarButton tbButton = null;
            /// <summary>
            /// This is the containing toolbar's IAccessible, not one for the button; accChildId
            /// selects the button within it.
            /// </summary>
            private Accessibility.IAccessible iAccToolBar = null;
            private int accChildId = 0;


            public CaptureToolBarButton(ToolBarButton tbButton, string controlId, IAccessible iAccToolBar, int accChildId)
                : base(controlId, "MenuItem") // Match the MSAA roles for Standard ToolBars.
            {
                this.tbButton = tbButton;
                this.iAccToolBar = iAccToolBar;
                this.accChildId = accChildId;
            }
            #endregion

            #region CaptureElement Class Members

            // ------------------
            // CaptureElement Class Members
            // ------------------

            public override int CollectInformation(IntPtr captureConfigHandle)
            {
                int retVal = base.CollectInformation(captureConfigHandle);
                if (retVal == 0)
                {
                    // Button.Rectangle is in the toolbar's client coordinates, and mapping through
                    // Parent gives screen coordinates. The result is used for both rectangles
                    // passed to AddBaseProperties.
                    Rectangle screenRect = tbButton.Parent.RectangleToScreen(tbButton.Rectangle);
                    string toolBarButtonText = tbButton.Text;
                    bool enabled = tbButton.Enabled;
                    bool visible = tbButton.Visible;
                    bool hasExpansionBox = false;
                    bool toolBarButtonChecked = false;
                    string menuItemType = "Command";

                    ToolBarButtonStyle tbButtonStyle = tbButton.Style;
                    if (tbButtonStyle == ToolBarButtonStyle.DropDownButton)
                    {
                        if (tbButton.Parent.DropDownArrows)
                        {
                            // Rectangle is a struct, so narrowing this copy leaves screenRect
                            // intact. A 40-pixel-wide button yields a 27-pixel push-button part
                            // with the same left edge.
                            Rectangle dropDownButtonRect = screenRect;
                            dropDownButtonRect.Width -= 13;
                            CaptureElement pushButtonPart = new CaptureElement(base.ControlID + ":button", "PushButton");
                            pushButtonPart.AddBaseProperties(enabled, visible, false, false, dropDownButtonRect, dropDownButtonRect, false, false);
                            pushButtonPart.AddProperty("Text", false, toolBarButtonText);
                            this.AddChildControl(pushButtonPart);
                        }
                        // An expansion box is reported only when a DropDownMenu is attached,
                        // whether or not arrows are drawn.
                        if (tbButton.DropDownMenu != null)
                        {
                            hasExpansionBox = true;
                        }
                        // Between a ToolBarButton.Style of ToolBarButtonStyle.DropDownButton or
                        // ToolBarButtonStyle.Normal, the Normal gets mapped as ROLE_MENUITEM .
                    }
                    else if (tbButtonStyle == ToolBarButtonStyle.ToggleButton)
                    {
                        // Checked reflects Pushed only for toggle buttons; every other style
                        // reports false.
                        toolBarButtonChecked = tbButton.Pushed;
                    }
                    else if (tbButtonStyle == ToolBarButtonStyle.Separator)
                    {
                        menuItemType = "Separator";
                    }
                    // Normal and drop-down buttons keep the "Command" type; only separators change
                    // it.
                    this.AddProperty("MenuItem Type", false, menuItemType);
                    this.AddProperty("Checked", false, toolBarButtonChecked);
                    this.AddProperty("Text", false, toolBarButtonText);
                    this.AddBaseProperties(enabled, visible, hasExpansionBox, false, screenRect, screenRect, false, false);
                }
                return retVal;
            }

            #endregion

            #region CaptureMSAAElement Class Members

            // ------------------
            // CaptureMSAAElement Class Members
            // ------------------
            public override Accessibility.IAccessible GetIAccessible()
            {
                // Together with GetAccChildId, this lets the base class address the button as
                // child accChildId of the toolbar's accessible object.
                return this.iAccToolBar;
            }

            public override int GetAccChildId()
            {
                return this.accChildId;
            }

            #endregion
        } // CaptureToolBarButton Class

    }
}
