/*
 * Captures a WPF window-like element under the Window archetype, including browser-hosted content
 * and popups. PerformControlCommands and CollectInformation each do their work at most once per
 * instance: a flag set in a finally block makes every later call return NO_ERROR at once, even
 * when the first call failed or threw. CollectInformation reports caption text, window state,
 * borders and title-bar geometry, and adds embedded-process details for browser hosting. When the
 * native window has a system menu, it builds a CaptureWinAPIMenu, runs its commands and
 * collection, and attaches it as a child; TrySetSubmenu forwards to that menu.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using Capture.DNET11;

namespace Capture.WPF3 
{
    /// <summary>
    /// WPF Capture Window.
    /// </summary>
    public class WPFWindow : WPFContentControl
    {
        /// <summary>
        /// Guard that lets PerformControlCommands run its base call only on the first invocation.
        /// </summary>
        private bool alreadyPerformedControlCommands = false;
        /// <summary>
        /// Guard that lets CollectInformation do its work only on the first invocation.
        /// </summary>
        private bool alreadyCollectedInformation = false;
        /// <summary>
        /// Created during CollectInformation only when the native window has a system menu, and
        /// kept even if its own commands or collection fail; TrySetSubmenu relies on it.
        /// </summary>
        private CaptureWinAPIMenu systemMenu = null;

        public WPFWindow(WPFElementInfo elementInfo) : base(elementInfo, "Window")
        {
        }

        public override bool TrySetSubmenu(string submenuControlId)
        {
            // Returns true only when a system menu was captured and currently contains focus;
            // otherwise nothing is forwarded and false is returned.
            bool setSubmenuSuccessful = false;
            if(systemMenu != null)
            {
                if(systemMenu.ContainsFocus)
                {
                    systemMenu.SetSubmenu(submenuControlId);
                    setSubmenuSuccessful = true;
                }
            }
            return setSubmenuSuccessful;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int captureErrorCode = CaptureErrorCodes.NO_ERROR;
            if(!alreadyPerformedControlCommands)
            {
                try
                {
                    captureErrorCode = base.PerformControlCommands(captureConfigHandle);
                }
                finally
                {
                    // Set in finally, so a throwing base call is not retried either; the exception
                    // still propagates to the caller.
                    alreadyPerformedControlCommands = true;
                }
            }
            return captureErrorCode;
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int captureErrorCode = CaptureErrorCodes.NO_ERROR;
            if(!alreadyCollectedInformation)
            {
                try
                {
                    captureErrorCode = base.CollectInformation(captureConfigHandle);
                    if(captureErrorCode == CaptureEvents.NO_ERROR)
                    {
                        string captionText = WPFElement.CalculateTextOfFrameworkElement(elementInfo.FrameworkElement);
                        AddProperty(Property.TEXT, false, captionText);

                        // Browser hosted?
                        bool isBrowserHosted = System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted;
                        // IsBrowserHosted is an application-wide static flag, so it is true for
                        // every element in a browser-hosted application, while isPopup depends on
                        // this element alone.
                        bool isPopup = elementInfo.FrameworkElement is System.Windows.Controls.Primitives.Popup;

                        // Window State
                        bool maximized = false;
                        bool minimized = false;
                        bool restored = false;
                        bool canResize = false;

                        // This is an embedded browser, do what we can
                        if(isBrowserHosted || isPopup)
                        {
                            // For browser-hosted or popup elements, state comes from the native
                            // window placement of the element's handle and resizability from the
                            // handle info, even if the element is also a Window.
                            WindowHandleInfo browserWindowHandle = elementInfo.WindowHandleInfo;
                            NativeUtils.GetWindowPlacementState(browserWindowHandle.WindowHandle, ref maximized, ref minimized, ref restored);
                            canResize = browserWindowHandle.CanResize;
                            if(isBrowserHosted)
                            {
                                // Embedded-process properties are added only for browser hosting,
                                // and only when both an immediate parent and a top-level window
                                // exist; a popup never gets them.
                                WindowHandleInfo immediateParentInfo = browserWindowHandle.GetParentWindowHandleInfo();
                                if(null != immediateParentInfo)
                                {
                                    WindowHandleInfo apexParentInfo = browserWindowHandle.GetTopLevelWindowHandleInfo();
                                    if(null != apexParentInfo)
                                    {
                                        uint processId = browserWindowHandle.GetProcessId();
                                        uint parntProcessId = immediateParentInfo.GetProcessId();
                                        // Window handles are turned into strings by concatenation
                                        // with an empty string, so each is stored as text, while
                                        // the two process ids are stored as numbers.
                                        string parentHandle = string.Empty + immediateParentInfo.WindowHandle;
                                        string apexParentHandle = string.Empty + apexParentInfo.WindowHandle;
                                        
                                        WindowHandleInfo prev = browserWindowHandle.GetPrevSibling();
                                        // The previous-sibling id is added only when a sibling
                                        // exists; the remaining embedded-process properties are
                                        // added either way.
                                        if(prev != null)
                                        {
                                            string prevSibling = string.Empty + prev.WindowHandle;
                                            AddProperty(Property.EMBEDDED_PROCESS_PREV_SIBLING_ID, true, prevSibling);
                                        }
                                        AddProperty(Property.EMBEDDED_PROCESS_CONTROL, true, true);
                                        AddProperty(Property.EMBEDDED_PROCESS_PROCESS_ID, true, processId);
                                        AddProperty(Property.EMBEDDED_PROCESS_PARENT_ID, true, parentHandle);
                                        AddProperty(Property.EMBEDDED_PROCESS_PARENT_PROCESS_ID, true, parntProcessId);
                                        AddProperty(Property.EMBEDDED_PROCESS_TOP_LEVEL_PARENT_ID, true, apexParentHandle);
                                        AddProperty(Property.EMBEDDED_PROCESS_APPLET, true, true);
                                    }
                                }
                            }
                        }
                        else if(elementInfo.FrameworkElement is System.Windows.Window)
                        { 
                            System.Windows.Window window = elementInfo.FrameworkElement as System.Windows.Window;
                            // WindowState maps one to one, so exactly one of the three flags is
                            // true for a Window.
                            maximized = window.WindowState == System.Windows.WindowState.Maximized;
                            minimized = window.WindowState == System.Windows.WindowState.Minimized;
                            restored = window.WindowState == System.Windows.WindowState.Normal;
                            // Only CanResize and CanResizeWithGrip count as resizable; NoResize
                            // and CanMinimize report false.
                            canResize = window.ResizeMode == System.Windows.ResizeMode.CanResize || 
                                        window.ResizeMode == System.Windows.ResizeMode.CanResizeWithGrip;
                        }
                        
                        // ISBROWSER reflects browser hosting alone, so a popup in a standalone
                        // application reports false here.
                        AddProperty(Property.ISBROWSER, true, isBrowserHosted);
                        AddProperty(Property.ISMAXIMIZED, false, maximized);
                        AddProperty(Property.ISMINIMIZED, false, minimized);
                        AddProperty(Property.ISRESTORED, false, restored);
                        AddProperty(Property.CANRESIZE, false, canResize);

                        // Collect the border width and height
                        AddProperty(Property.BORDER_HEIGHT, false, elementInfo.WindowHandleInfo.BorderHeight);
                        AddProperty(Property.BORDER_WIDTH, false, elementInfo.WindowHandleInfo.BorderWidth);

                        // Hard code mdi
                        AddProperty(Property.MDI, true, false);

                        TitleBarMixin windowTitleBarProperties = NativeUtils.WindowGetTitleBarProperties(elementInfo.WindowHandleInfo.WindowHandle,
                                    elementInfo.WindowHandleInfo.ScreenRelativeCoordinates, elementInfo.WindowHandleInfo.Style, 
                                    elementInfo.WindowHandleInfo.ExtendedStyle);
                        // Title-bar details are computed from the native handle, rectangle and
                        // styles. The title-bar rectangle and button properties are added only
                        // when the title bar is visible, and each button's enabled state and
                        // rectangle only when that button exists.
                        AddProperty(Property.TITLEBAR_VISIBLE, false, windowTitleBarProperties.TitleBarVisible);
                        if(windowTitleBarProperties.TitleBarVisible)
                        { 
                            AddProperty(Property.TITLEBAR_RECTANGLE, false, windowTitleBarProperties.TitleBarRectangle);

                            AddProperty(Property.TITLEBAR_HAS_MINIMIZE_BUTTON, false, windowTitleBarProperties.HasMinimizeButton);
                            if(windowTitleBarProperties.HasMinimizeButton)
                            { 
                                AddProperty(Property.TITLEBAR_MINIMIZE_BUTTON_ENABLED, false, windowTitleBarProperties.MinimizeButtonEnabled);
                                AddProperty(Property.TITLEBAR_MINIMIZE_BUTTON_RECTANGLE, false, windowTitleBarProperties.MinimizeButtonRectangle);
                            }

                            AddProperty(Property.TITLEBAR_HAS_MAXIMIZE_BUTTON, false, windowTitleBarProperties.HasMaximizeRestoreButton);
                            if(windowTitleBarProperties.HasMaximizeRestoreButton)
                            { 
                                AddProperty(Property.TITLEBAR_MAXIMIZE_BUTTON_ENABLED, false, windowTitleBarProperties.MaximizeRestoreButtonEnabled);
                                AddProperty(Property.TITLEBAR_MAXIMIZE_BUTTON_RECTANGLE, false, windowTitleBarProperties.MaximizeRestoreButtonRectangle);
                            }
                
                            AddProperty(Property.TITLEBAR_HAS_HELP_BUTTON, false, windowTitleBarProperties.HasHelpButton);
                            if(windowTitleBarProperties.HasHelpButton)
                            { 
                                AddProperty(Property.TITLEBAR_HELP_BUTTON_ENABLED, false, windowTitleBarProperties.HelpButtonEnabled);
                                AddProperty(Property.TITLEBAR_HELP_BUTTON_RECTANGLE, false, windowTitleBarProperties.HelpButtonRectangle);
                            }

                            AddProperty(Property.TITLEBAR_HAS_CLOSE_BUTTON, false, windowTitleBarProperties.HasCloseButton);
                            if(windowTitleBarProperties.HasCloseButton)
                            { 
                                AddProperty(Property.TITLEBAR_CLOSE_BUTTON_ENABLED, false, windowTitleBarProperties.CloseButtonEnabled);
                                AddProperty(Property.TITLEBAR_CLOSE_BUTTON_RECTANGLE, false, windowTitleBarProperties.CloseButtonRectangle);
                            }
                        }

                        // collect system menu child
                        WindowHandleInfo whi = elementInfo.WindowHandleInfo;
                        // The system menu's commands are performed before its information is
                        // collected, and it becomes a child only when both return NO_ERROR; an
                        // error from either becomes this method's result.
                        if(captureErrorCode == CaptureErrorCodes.NO_ERROR && NativeUtils.HasNativeSystemMenu(whi.WindowHandle))
                        { 
                            systemMenu = new CaptureWinAPIMenu(whi, CaptureWinAPIMenu.MenuType.SYSTEM);
                            captureErrorCode = systemMenu.PerformControlCommands(captureConfigHandle);
                            if(captureErrorCode == CaptureEvents.NO_ERROR)
                            {
                                captureErrorCode = systemMenu.CollectInformation(captureConfigHandle);
                                if(captureErrorCode == CaptureEvents.NO_ERROR)
                                {
                                    AddChildControl(systemMenu);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Set in finally, so a failing or throwing first collection is never repeated
                    // and later calls return NO_ERROR.
                    alreadyCollectedInformation = true;
                }
            }
            return captureErrorCode;
        }

        public override void CollectScreenRelativeRectanglesAndPolygon(IntPtr captureConfigHandle)
        {
            // Both rectangles come from the native window handle info; the base implementation is
            // not called, so nothing beyond these two rectangles is assigned here.
            ScreenRelativeRectangle = elementInfo.WindowHandleInfo.ScreenRelativeCoordinates;
            ScreenRelativeClientRectangle = elementInfo.WindowHandleInfo.ScreenRelativeClientCoordinates;
        }
    }
}
