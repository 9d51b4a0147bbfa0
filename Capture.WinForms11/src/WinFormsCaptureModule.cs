/*
 * Decides which native windows belong to Windows Forms and builds the matching capture element for
 * each. IsNETControl accepts a non-WPF handle when it is exactly a managed Control's handle, or in
 * two special cases. These are a WindowsForms10 window that is popup, topmost and top-level, and
 * an up-down arrow whose parent is a TabControl. CreateCaptureElement repeats that test, maps
 * up-down arrows to a no-op element, and otherwise picks a wrapper by the Control's type. It falls
 * back to a generic or handle-only element. WinFormsControlInfo pairs a handle with its Control.
 */
using System;
using System.Windows.Forms;
using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Summary description for WinFormsCaptureModule. 
    /// </summary>
    public class WinFormsCaptureModule11 : ICaptureModule
    {
        protected readonly string dllPath = string.Empty;

        public WinFormsCaptureModule11(string dllPath)
        {
            this.dllPath = dllPath;
        }

        #region Public methods for the ICaptureModule Interface
        // ------------------
        // Public methods for the ICaptureModule Interface
        // ------------------

        public virtual bool IsNETControl(IntPtr windowHandle)
        {
            bool isNetControl = false;
            WindowHandleInfo windowHandleInfo = new WindowHandleInfo(windowHandle);

            // WPF Window handles are a special case that are better handled under the 
            // WPF connector. This function will verify that the control is NOT a WPF
            // WindowHandle.
            if (windowHandleInfo.IsWPFWindowHandle == false)
            {
                // Test to see that the Control that was passed in is an appropriate
                // WinFormsControlInfo instance.
                Control control = Control.FromChildHandle(windowHandle);
                // FromChildHandle can return the Control of an ancestor window, so the handle
                // comparison is needed to accept only the exact control.
                if ((control != null) && (control.Handle == windowHandle))
                {
                    isNetControl = true;
                }
                else
                {
                    Control parentControl = null;
                    // The parent Control is resolved here for both branches but is read only by
                    // the up-down check.
                    WindowHandleInfo parentWindowHandleInfo = windowHandleInfo.GetParentWindowHandleInfo();
                    if (parentWindowHandleInfo != null)
                    {
                        parentControl = Control.FromHandle(parentWindowHandleInfo.WindowHandle);
                    }

                    // Handles of this class that are not managed controls count only when they are
                    // popup, topmost and top-level at once; otherwise the result is false.
                    if (windowHandleInfo.WindowClassName.StartsWith("WindowsForms10"))
                    {
                        isNetControl = windowHandleInfo.IsPopup && windowHandleInfo.IsTopmost && windowHandleInfo.IsTopLevel;
                    }
                    // Verify if this is an UpDown control header.
                    else if ((parentControl != null) &&
                        (parentControl is TabControl) &&
                        (String.Compare(windowHandleInfo.WindowClassName, "msctls_updown32", true) == 0))
                    {
                        // An up-down window is accepted only under a TabControl, and the class
                        // name compare ignores case.
                        isNetControl = true;
                    }
                }
            }

            return isNetControl;
        }

        public virtual int CreateCaptureElement(IntPtr windowHandle, IntPtr captureConfigHandle,
            ref CaptureElement capElement)
        {
            // capElement stays null when the handle is rejected, yet the method returns 0 either
            // way, so callers must test capElement.
            capElement = null;

            if (this.IsNETControl(windowHandle))
            {
                WindowHandleInfo whInfo = new WindowHandleInfo(windowHandle);
                // The up-down element is keyed by the handle's numeric string, and the type
                // dispatch below is skipped for it.
                if (String.Compare(whInfo.WindowClassName, "msctls_updown32", true) == 0)
                {
                    // We handle TabPage transitions at the TabControl leve, to we intercept
                    // the Up/Down arrow and take no action with it
                    capElement = new CaptureNothing(windowHandle.ToString());
                }

                if (capElement == null)
                {
                    // For handles accepted through the special cases, this may be an ancestor's
                    // Control or null. The element is then built for that ancestor, or from the
                    // bare handle below.
                    Control control = Control.FromChildHandle(windowHandle);
                    if (control != null)
                    {
                        string controlName = control.GetType().FullName;

                        // Tests run top to bottom and the first match wins, so subclasses are
                        // tested before their bases. LinkLabel is checked inside the Label branch
                        // and CheckedListBox inside the ListBox branch. One type, matched by its
                        // full name, is captured as nothing.
                        if (controlName.Equals("Elegant.Ui.PopupShadowForm"))
                        {
                            capElement = new CaptureNothing(windowHandle.ToString());
                        }
                        else if (control is DataGrid)
                        {
                            capElement = new CaptureDataGrid(control);
                        }
                        else if (control is Button)
                        {
                            capElement = new CaptureButton(control);
                        }
                        else if (control is RadioButton)
                        {
                            capElement = new CaptureRadioButton(control,
                                ((RadioButton)control).Appearance);
                        }
                        else if (control is CheckBox)
                        {
                            capElement = new CaptureCheckBox(control,
                                ((CheckBox)control).Appearance);
                        }
                        else if (control is TextBoxBase)
                        {
                            capElement = new CaptureTextBoxBase(control);
                        }
                        else if (control is ScrollBar)
                        {
                            capElement = new CaptureScrollBar(control);
                        }
                        else if (control is TrackBar)
                        {
                            capElement = new CaptureTrackBar(control);
                        }
                        else if (control is NumericUpDown)
                        {
                            capElement = new CaptureNumericUpDown(control);
                        }
                        else if (control is DomainUpDown)
                        {
                            capElement = new CaptureDomainUpDown(control);
                        }
                        else if (control is MonthCalendar)
                        {
                            capElement = new CaptureMonthCalendar(control);
                        }
                        else if (control is ProgressBar)
                        {
                            capElement = new CaptureProgressBar(control);
                        }
                        else if (control is DateTimePicker)
                        {
                            capElement = new CaptureDateTimePicker(control);
                        }
                        else if (control is Label)
                        {
                            if (control is LinkLabel)
                            {
                                capElement = new CaptureLinkLabel(control);
                            }
                            else
                            {
                                capElement = new CaptureLabel(control);
                            }
                        }
                        else if (control is ListBox)
                        {
                            if (control is CheckedListBox)
                            {
                                capElement = new CaptureCheckedListBox(control);
                            }
                            else
                            {
                                capElement = new CaptureListBox(control);
                            }
                        }
                        else if (control is PictureBox)
                        {
                            capElement = new CapturePictureBox(control);
                        }
                        else if (control is GroupBox)
                        {
                            capElement = new CaptureGroupBox(control);
                        }
                        else if (control is TabControl)
                        {
                            capElement = new CaptureTabControl(control);
                        }
                        else if (control is TabPage)
                        {
                            capElement = new CaptureTabPage(control);
                        }
                        else if (control is TreeView)
                        {
                            capElement = new CaptureTreeView(control);
                        }
                        else if (control is ComboBox)
                        {
                            capElement = new CaptureComboBox(control);
                        }
                        else if (control is ListView)
                        {
                            capElement = new CaptureListView((ListView)control);
                        }
                        else if (control is ToolBar)
                        {
                            capElement = new CaptureToolBar(control);
                        }
                        else if (control is Form)
                        {
                            capElement = new CaptureForm((Form)control);
                        }
                        else
                        {
                            // Any other Control, including custom controls that derive from none
                            // of the listed types, gets the generic wrapper.
                            capElement =
                                new CaptureControl(control, "GenericControl");
                        }
                    }
                    else
                    {
                        // No managed Control was found for the handle or its ancestors, so the
                        // element is built from the handle alone.
                        capElement = new CaptureNETWFElement(windowHandle);
                    }
                }
            }

            return 0;
        }


        #endregion

        #region ICaptureModule methods
        // ------------------
        // ICaptureModule methods
        // ------------------

        public int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId)
        {
            return 0;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a window handle with a Windows Forms Control for callers that need both.
    /// </summary>
    public class WinFormsControlInfo
    {
        protected IntPtr windowHandle = IntPtr.Zero;
        protected Control control = null;

        public WinFormsControlInfo(IntPtr windowHandle)
        {
            this.windowHandle = windowHandle;
            // FromChildHandle returns the handle's own Control, that of its nearest ancestor, or
            // null, so Control may belong to a parent window.
            this.control = Control.FromChildHandle(windowHandle);
        }

        /// <summary>
        /// The control is taken as given, with no check that it owns the handle.
        /// </summary>
        public WinFormsControlInfo(IntPtr windowHandle, Control control)
        {
            this.windowHandle = windowHandle;
            this.control = control;
        }

        public Control Control
        {
            get
            {
                return control;
            }
        }

        public IntPtr WindowHandle
        {
            get
            {
                return windowHandle;
            }
        }
    }
}
