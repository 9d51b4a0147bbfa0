/*
 * Holds a window's title bar state as plain settable properties: whether the bar shows, and for
 * each of the four caption buttons whether it exists and is enabled, plus its rectangle. Nothing
 * is read from a window here, so until set the flags are false and the rectangles are
 * Rectangle.Empty.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
    /// <summary>
    /// State of a window's title bar and of its caption buttons.
    /// </summary>
    [ComVisible(false)]
    public class TitleBarMixin
    {
        public TitleBarMixin()
        {
        }

        public bool TitleBarVisible { get; set; }
        public Rectangle TitleBarRectangle { get; set; }

        public bool HasMinimizeButton { get; set; }
        public bool MinimizeButtonEnabled { get; set; }
        public Rectangle MinimizeButtonRectangle { get; set; }

        /// <summary>
        /// One set of flags covers the single slot that shows either maximize or restore.
        /// </summary>
        public bool HasMaximizeRestoreButton { get; set; }
        public bool MaximizeRestoreButtonEnabled { get; set; }
        public Rectangle MaximizeRestoreButtonRectangle { get; set; }

        public bool HasHelpButton { get; set; }
        public bool HelpButtonEnabled { get; set; }
        public Rectangle HelpButtonRectangle { get; set; }

        public bool HasCloseButton { get; set; }
        public bool CloseButtonEnabled { get; set; }
        public Rectangle CloseButtonRectangle { get; set; }
    }
}
