/*
 * Captures a window from UI Automation and publishes its text, visual state, resize ability, an
 * optional URL and a title bar description. The constructor reads the cached transform and window
 * patterns once. When those patterns are missing it falls back to a restored window that can
 * neither move nor resize. PerformControlCommands forwards to the base class only on the first
 * call per instance. DoPostProcessing clears a root window's focus when a descendant has it, and
 * DoPostCollectFiltering infers a title bar from a close button child and a label child named like
 * the window.
 */
using System;
using System.Drawing;

using Capture.Interop;
using UIAutomationCore = Interop.UIAutomationClient;
using Capture.DNET11;

namespace Capture.UIA
{
    internal class UIAWindow : UIAElement
    {
        /// <summary>
        /// These defaults describe a restored window when the window pattern is absent; when it is
        /// present, at most one of the three flags becomes true, matching the Normal, Maximized or
        /// Minimized visual state.
        /// </summary>
        readonly bool isMaximized = false;
        readonly bool isMinimized = false;
        bool isRestored = true;
        /// <summary>
        /// Stays false when the transform pattern is missing, which also skips title bar detection
        /// in DoPostCollectFiltering.
        /// </summary>
        readonly bool canMove;
        readonly bool canResize;
        readonly string url;
        readonly bool isRootUIAWindowHandle;

        /// <summary>
        /// Set in a finally block, so a base call that throws still counts as the single allowed
        /// run.
        /// </summary>
        private bool alreadyPerformedControlCommands = false;

        public UIAWindow(UIAElementInfo elementInfo)
            : base(elementInfo, "Window")
        {
            // This info is not required but it is nice when it is available.  If not,
            // the code will just assume a normal window with full titlebar buttons available.

            UIAutomationCore.IUIAutomationTransformPattern transformPattern = GetTransformPattern(true);
            if (transformPattern != null)
            {
                canMove = transformPattern.CachedCanMove != 0;
                canResize = transformPattern.CachedCanResize != 0;
            }

            UIAutomationCore.IUIAutomationWindowPattern windowPattern = GetWindowPattern(true);
            if (windowPattern != null)
            {
                UIAutomationCore.WindowVisualState windowVisualState = windowPattern.CachedWindowVisualState;
                isRestored = windowVisualState == UIAutomationCore.WindowVisualState.WindowVisualState_Normal;
                isMaximized = windowVisualState == UIAutomationCore.WindowVisualState.WindowVisualState_Maximized;
                isMinimized = windowVisualState == UIAutomationCore.WindowVisualState.WindowVisualState_Minimized;
            }

            this.isRootUIAWindowHandle = this.ElementInfo.IsRootUIAWindowHandle;
            this.url = this.ElementInfo.RootWindowUrl;
        }

        #region Property Accessors

        public override string GetSubType()
        {
            return "UIA Window";
        }

        #endregion

        #region Capture Methods

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ret = base.CollectInformation(captureConfigHandle);
            if (ret == 0)
            {
                // If the window is displaying a webpage then get its URL in case we need to display it within another process
                if (url != null)
                {
                    CapturedProperty urlProperty = new CapturedProperty("URL", false, url, true);
                    AddProperty(urlProperty);
                }

                string name = UIAName;
                // MDI, the border sizes and AlwaysOnTop are fixed values here, not read from the
                // element.
                bool mdi = false;
                int borderHeight = 0;
                int borderWidth = 0;

                AddProperty("Text", false, name);
                AddProperty("Window Is Maximized", false, isMaximized);
                AddProperty("Window Is Minimized", false, isMinimized);
                AddProperty("Window Is Restored", false, isRestored);
                AddProperty("Can Resize", false, canResize);
                AddProperty("MDI", true, mdi);
                AddProperty("Border Height", false, borderHeight);
                AddProperty("Border Width", false, borderWidth);
                AddProperty("AlwaysOnTop", true, true);
                
                // Combo box drop-down windows are marked transient; other windows get no Transient
                // property from this method.
                if (this.ElementInfo.IsComboboxDropdownWindow)
                {
                    AddProperty("Transient", false, true);
                }
            }
            return ret;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int result = 0;
            // Later calls return 0 without doing anything, whatever the first call returned.
            if (!this.alreadyPerformedControlCommands)
            {
                try
                {
                    result = base.PerformControlCommands(captureConfigHandle);
                }
                finally
                {
                    this.alreadyPerformedControlCommands = true;
                }
            }

            return result;
        }

        protected override int DoPostProcessing()
        {
            int result = base.DoPostProcessing();
            if (result == 0)
            {
                // Only a root window is affected: when any descendant is focused, its own Focused
                // property is replaced with false.
                if (isRootUIAWindowHandle && this.IsAnyDescendantFocused(true))
                {
                    this.RemoveProperty("Focused");
                    this.AddProperty("Focused", false, false);
                }
            }
            return result;
        }

        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int result = base.DoPostCollectFiltering(captureConfigHandle);
            if (result == 0)
            {
                // Set up title bar mixin
                TitleBarMixin TitleBarMixin = new TitleBarMixin();

                // Title bar detection runs only for movable windows; other windows keep the
                // TitleBarVisible value the mixin starts with.
                if (this.canMove)
                {
                    UIAElement titleBarLabel = null;
                    UIAElement closeButton = null;
                    foreach (CaptureElement captureElement in this.childControls)
                    {
                        UIAElement childElement = captureElement as UIAElement;
                        if (childElement != null)
                        {
                            // A child counts as the close button by its AutomationId, and as the
                            // title label when it is a Label whose name equals the window's. The
                            // scan stops once both are found; with only one of them,
                            // TitleBarVisible is not set.
                            if (childElement.AutomationId == "CloseButton")
                            {
                                closeButton = childElement;
                            }
                            else if (childElement.UIAName == this.UIAName && childElement.GetArchetype() == "Label")
                            {
                                titleBarLabel = childElement;
                            }
                            if (closeButton != null && titleBarLabel != null)
                            {
                                TitleBarMixin.TitleBarVisible = true;
                                break;
                            }
                        }
                    }

                    if (TitleBarMixin.TitleBarVisible)
                    {
                        // Collect what we can about: 
                        // Rectangle
                        TitleBarMixin.TitleBarRectangle = Rectangle.Union(closeButton.ScreenRelativeRectangle, titleBarLabel.ScreenRelativeRectangle);

                        // Close button - we know for sure its there by the above test
                        TitleBarMixin.CloseButtonEnabled = closeButton.IsEnabled;
                        // Only the close button details are filled in here; the minimize, maximize
                        // and help values published below are whatever the mixin held when
                        // created.
                        TitleBarMixin.HasCloseButton = true;
                        TitleBarMixin.CloseButtonRectangle = closeButton.ScreenRelativeRectangle;
                    }
                }

                AddProperty("Title Bar Visible", false, TitleBarMixin.TitleBarVisible);
                if (TitleBarMixin.TitleBarVisible)
                {
                    AddProperty("Title Bar Rectangle", false, TitleBarMixin.TitleBarRectangle);

                    AddProperty("Title Bar Has Minimize Button", false, TitleBarMixin.HasMinimizeButton);
                    if (TitleBarMixin.HasMinimizeButton)
                    {
                        AddProperty("Title Bar Minimize Button Enabled", false, TitleBarMixin.MinimizeButtonEnabled);
                        AddProperty("Title Bar Minimize Button Rectangle", false, TitleBarMixin.MinimizeButtonRectangle);
                    }

                    AddProperty("Title Bar Has Maximize Button", false, TitleBarMixin.HasMaximizeRestoreButton);
                    if (TitleBarMixin.HasMaximizeRestoreButton)
                    {
                        AddProperty("Title Bar Maximize Button Enabled", false, TitleBarMixin.MaximizeRestoreButtonEnabled);
                        AddProperty("Title Bar Maximize Button Rectangle", false, TitleBarMixin.MaximizeRestoreButtonRectangle);
                    }

                    AddProperty("Title Bar Has Help Button", false, TitleBarMixin.HasHelpButton);
                    if (TitleBarMixin.HasHelpButton)
                    {
                        AddProperty("Title Bar Help Button Enabled", false, TitleBarMixin.HelpButtonEnabled);
                        AddProperty("Title Bar Help Button Rectangle", false, TitleBarMixin.HelpButtonRectangle);
                    }

                    AddProperty("Title Bar Has Close Button", false, TitleBarMixin.HasCloseButton);
                    if (TitleBarMixin.HasCloseButton)
                    {
                        AddProperty("Title Bar Close Button Enabled", false, TitleBarMixin.CloseButtonEnabled);
                        AddProperty("Title Bar Close Button Rectangle", false, TitleBarMixin.CloseButtonRectangle);
                    }
                }
            }
            return result;
        }
        #endregion Capture Methods
    }
}
