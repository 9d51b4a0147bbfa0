/*
 * Captures a WinForms Form as a window: border sizes, caption text, MDI-child flag, window state
 * and title-bar button geometry. Native menu-bar and system-menu children follow. Each menu has
 * its control commands run before it is collected, and a failure in either stops further
 * collection and is returned. The two menu objects are kept in fields after collection, so
 * TrySetSubmenu can later route a submenu selection to whichever one currently has focus.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Encapsulates captured learn time information about a .Net Form.
    /// Scopes MDI related style properties too.
    /// </summary>
    [ComVisible(false)]
    public class CaptureForm : CaptureControl
    {
        /// <summary>
        /// Win32 extended window style flag for an MDI child window, tested against the handle's
        /// extended style.
        /// </summary>
        const uint WS_EX_MDICHILD = 0x40;

        // We need to store a handle to retain focus information about menu bars
        // or popup menus outside the determination of CollectInformation, so
        // that GetCurrentSubmenu can work.
        private CaptureWinAPIMenu menuBar = null;
        /// <summary>
        /// Both menu fields stay null until CollectInformation finds the matching native menu, and
        /// each is replaced on every collection that finds one.
        /// </summary>
        private CaptureWinAPIMenu systemMenu = null;

        public CaptureForm(Form form)
            : base(form, Constants.WINDOW_CONTROL)
        {
        }

        /// <summary>
        /// The menu bar is tried before the system menu; if neither exists or neither has focus,
        /// nothing is changed and false is returned.
        /// </summary>
        public override bool TrySetSubmenu(string submenuControlId)
        {
            bool success = false;
            if (menuBar != null && menuBar.ContainsFocus)
            {
                menuBar.SetSubmenu(submenuControlId);
                success = true;
            }
            else if (systemMenu != null && systemMenu.ContainsFocus)
            {
                systemMenu.SetSubmenu(submenuControlId);
                success = true;
            }

            return success;
        }

        public override int CollectInformation(System.IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                Form form = (Form)control;

                WindowHandleInfo handleInfo = new WindowHandleInfo(form.Handle);

                base.AddProperty(Constants.PROPERTY_BORDERHEIGHT, false, handleInfo.BorderHeight);
                base.AddProperty(Constants.PROPERTY_BORDERWIDTH, false, handleInfo.BorderWidth);

                // MDI provides some style properties that must be reflected directly off of our Form object.
                bool bMdiChild = (handleInfo.ExtendedStyle & WS_EX_MDICHILD) == WS_EX_MDICHILD;
                // WindowState holds exactly one of its three values, so exactly one of the
                // maximized, restored and minimized properties is recorded as true.
                bool bMaximized = (form.WindowState == FormWindowState.Maximized);
                bool bRestored = (form.WindowState == FormWindowState.Normal);
                bool bMinimized = (form.WindowState == FormWindowState.Minimized);
                string strFormText = form.Text;

                // title bar properties
                TitleBarMixin props = NativeUtils.WindowGetTitleBarProperties(handleInfo.WindowHandle, handleInfo.ScreenRelativeCoordinates, handleInfo.Style, handleInfo.ExtendedStyle);

                base.AddProperty(Constants.PROPERTY_TEXT, false, strFormText);
                base.AddProperty(Constants.PROPERTY_MDI, true, bMdiChild);
                base.AddProperty(Constants.PROPERTY_WINDOWISMAXIMIZED, false, bMaximized);
                base.AddProperty(Constants.PROPERTY_WINDOWISRESTORED, false, bRestored);
                base.AddProperty(Constants.PROPERTY_WINDOWISMINIMIZED, false, bMinimized);

                // For a window without a visible title bar only this flag is recorded. For each
                // button, its enabled state and rectangle are added only when the button exists,
                // so different window styles produce different property sets.
                base.AddProperty(Constants.PROPERTY_TITLEBARVISIBLE, false, props.TitleBarVisible);
                if (props.TitleBarVisible)
                {
                    base.AddProperty(Constants.PROPERTY_TITLEBARRECTANGLE, false, props.TitleBarRectangle);
                    base.AddProperty(Constants.PROPERTY_TITLEBARHASMINIMIZEBUTTON, false, props.HasMinimizeButton);
                    if (props.HasMinimizeButton)
                    {
                        base.AddProperty(Constants.PROPERTY_TITLEBARMINIMIZEBUTTONENABLED, false, props.MinimizeButtonEnabled);
                        base.AddProperty(Constants.PROPERTY_TITLEBARMINIMIZEBUTTONRECTANGLE, false, props.MinimizeButtonRectangle);
                    }
                    base.AddProperty(Constants.PROPERTY_TITLEBARHASMAXIMIZEBUTTON, false, props.HasMaximizeRestoreButton);
                    if (props.HasMaximizeRestoreButton)
                    {
                        base.AddProperty(Constants.PROPERTY_TITLEBARMAXIMIZEBUTTONENABLED, false, props.MaximizeRestoreButtonEnabled);
                        base.AddProperty(Constants.PROPERTY_TITLEBARMAXIMIZEBUTTONRECTANGLE, false, props.MaximizeRestoreButtonRectangle);
                    }
                    base.AddProperty(Constants.PROPERTY_TITLEBARHASHELPBUTTON, false, props.HasHelpButton);
                    if (props.HasHelpButton)
                    {
                        base.AddProperty(Constants.PROPERTY_TITLEBARHELPBUTTONENABLED, false, props.HelpButtonEnabled);
                        base.AddProperty(Constants.PROPERTY_TITLEBARHELPBUTTONRECTANGLE, false, props.HelpButtonRectangle);
                    }
                    base.AddProperty(Constants.PROPERTY_TITLEBARHASCLOSEBUTTON, false, props.HasCloseButton);
                    if (props.HasCloseButton)
                    {
                        base.AddProperty(Constants.PROPERTY_TITLEBARCLOSEBUTTONENABLED, false, props.CloseButtonEnabled);
                        base.AddProperty(Constants.PROPERTY_TITLEBARCLOSEBUTTONRECTANGLE, false, props.CloseButtonRectangle);
                    }
                }

                // The menu bar object is stored in its field before its commands and collection
                // run, so TrySetSubmenu can see it even if a later step fails; it is added as a
                // child only when both steps succeed.
                if (nError == (int)CaptureResult.CAPTURE_NO_ERROR && NativeUtils.HasNativeMenuBar(handleInfo.WindowHandle))
                {
                    this.menuBar = new CaptureWinAPIMenu(handleInfo, CaptureWinAPIMenu.MenuType.MENUBAR);

                    // Allow menu command processing before we collect, since menu instantiations depend on it.
                    nError = this.menuBar.PerformControlCommands(captureConfigHandle);

                    // collect top-level menu bar items
                    if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                    {
                        nError = this.menuBar.CollectInformation(captureConfigHandle);
                        if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                        {
                            AddChildControl(this.menuBar);
                        }
                    }
                }

                // The system menu is handled only when everything before it, the menu bar
                // included, succeeded; its steps mirror the menu bar's.
                if (nError == (int)CaptureResult.CAPTURE_NO_ERROR && NativeUtils.HasNativeSystemMenu(handleInfo.WindowHandle))
                {
                    this.systemMenu = new CaptureWinAPIMenu(handleInfo, CaptureWinAPIMenu.MenuType.SYSTEM);

                    // Allow menu command processing before we collect, since menu instantiations depend on it.
                    nError = this.systemMenu.PerformControlCommands(captureConfigHandle);

                    // collect top-level menu bar items
                    if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                    {
                        nError = this.systemMenu.CollectInformation(captureConfigHandle);
                        if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                        {
                            AddChildControl(this.systemMenu);
                        }
                    }
                }
            }

            // Returns the first error met, or the base error unchanged.
            return nError;
        }
    }
}
