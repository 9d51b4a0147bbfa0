/*
 * Holds the fixed strings the capture code writes and compares: element archetypes, a native
 * window class name, control command names and types, and property names. Values are matched as
 * exact text, so changing one changes what every user of the constant writes or recognises. Some
 * classes spell the same text as a literal, such as "Text", "Index" and "Row Index" in the list
 * item classes, and those would not follow a change here.
 */
using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Archetypes, window classes, control command names and property names shared by the capture
	/// modules.
	/// </summary>
	[ComVisible(false)]
	public class Constants
	{
		#region ARCHETYPES
		/// <summary>
		/// This is the same text that CaptureNothing passes as its archetype literal.
		/// </summary>
		public const string GENERIC_CONTROL = "GenericControl";
		public const string WINDOW_CONTROL = "Window";
		public const string LABEL_CONTROL = "Label";
		public const string LINK_CONTROL = "Link";
		/// <summary>
		/// This is the archetype CaptureWinAPIEdit gives to native edit windows.
		/// </summary>
		public const string EDITBOX_CONTROL = "EditBox";
		public const string SPINBOX_CONTROL = "SpinBox";
		#endregion

		#region WINDOW CLASSES
		/// <summary>
		/// This is the class name Windows registers for the common up-down control.
		/// </summary>
		public const string WC_WIN32_UPDOWN_CLASS = "msctls_updown32";
		#endregion

		#region CONTROL COMMANDS
		/// <summary>
		/// The SetValue and date/time commands have matching failure values in CaptureResult, for
		/// unknown errors and for bad arguments or out-of-range values.
		/// </summary>
		public const string COMMANDNAME_SETVALUE = "SetValue";
		/// <summary>
		/// The date and time command names are those whose arguments ControlCommandInfo parses.
		/// </summary>
		public const string DATETIMEPICKER_COMMAND_SETDATE_NAME = "SetDate";
		public const string DATETIMEPICKER_COMMAND_SETTIME_NAME = "SetTime";
		public const string DATETIMEPICKER_COMMAND_SETDATETIME_NAME = "SetDateTime";
		/// <summary>
		/// A processed command is rewritten under this name and type, so it is not run again.
		/// </summary>
		public const string INTERNAL_COMMAND_NOOP_NAME = "NoOp";
		/// <summary>
		/// This is the type written together with NoOp when a processed command is rewritten.
		/// </summary>
		public const string INTERNAL_COMMAND_STRING = "STRING";
		#endregion

		#region PROPERTIES
		public const string PROPERTY_TEXT = "Text";
		public const string PROPERTY_VALUE = "Value";
		public const string PROPERTY_CHECKED = "Checked";
		public const string PROPERTY_INDETERMINATE = "Indeterminate";
		public const string PROPERTY_TRISTATE = "Tristate";
		public const string PROPERTY_FOCUSED = "Focused";
		public const string PROPERTY_INDEX = "Index";
		public const string PROPERTY_ROWINDEX = "Row Index";
		public const string PROPERTY_ISSHOWING = "Is Showing";
		public const string PROPERTY_CONSTITUENT = "Constituent";
		public const string PROPERTY_HIDEFROMCHECKPOINT = "Hide From Checkpoint";
		/// <summary>
		/// CaptureWinAPIEdit reads this from the ES_MULTILINE style bit; Read Only and Password
		/// likewise come from ES_READONLY and ES_PASSWORD.
		/// </summary>
		public const string PROPERTY_MULTIPLELINES = "Multiple Lines";
		public const string PROPERTY_READONLY = "Read Only";
		public const string PROPERTY_PASSWORD = "Password";
		/// <summary>
		/// These are character offsets, and both are equal when nothing is selected: 4 and 4 with
		/// the caret after the fourth character.
		/// </summary>
		public const string PROPERTY_SELECTIONBEGINPOSITION = "Selection Begin Position";
		public const string PROPERTY_SELECTIONENDPOSITION = "Selection End Position";
		public const string PROPERTY_DATE = "Date";
		public const string PROPERTY_TIME = "Time";
		public const string PROPERTY_MINIMUM_DATE = "Minimum Date";
		public const string PROPERTY_MAXIMUM_DATE = "Maximum Date";
		public const string PROPERTY_DOMAINITEMS = "Domain Items";
		public const string PROPERTY_VISITED = "Visited";
		public const string PROPERTY_BORDERHEIGHT = "Border Height";
		public const string PROPERTY_BORDERWIDTH = "Border Width";
		public const string PROPERTY_MDI = "MDI";
		public const string PROPERTY_WINDOWISMAXIMIZED = "Window Is Maximized";
		public const string PROPERTY_WINDOWISRESTORED = "Window Is Restored";
		public const string PROPERTY_WINDOWISMINIMIZED = "Window Is Minimized";
		public const string PROPERTY_TITLEBARVISIBLE = "Title Bar Visible";
		/// <summary>
		/// The rectangle names pair with the has and enabled flags for each of the minimize,
		/// maximize, help and close buttons.
		/// </summary>
		public const string PROPERTY_TITLEBARRECTANGLE = "Title Bar Rectangle";
		public const string PROPERTY_TITLEBARHASMINIMIZEBUTTON = "Title Bar Has Minimize Button";
		public const string PROPERTY_TITLEBARMINIMIZEBUTTONENABLED = "Title Bar Minimize Button Enabled";
		public const string PROPERTY_TITLEBARMINIMIZEBUTTONRECTANGLE = "Title Bar Minimize Button Rectangle";
		public const string PROPERTY_TITLEBARHASMAXIMIZEBUTTON = "Title Bar Has Maximize Button";
		public const string PROPERTY_TITLEBARMAXIMIZEBUTTONENABLED = "Title Bar Maximize Button Enabled";
		public const string PROPERTY_TITLEBARMAXIMIZEBUTTONRECTANGLE = "Title Bar Maximize Button Rectangle";
		public const string PROPERTY_TITLEBARHASHELPBUTTON = "Title Bar Has Help Button";
		public const string PROPERTY_TITLEBARHELPBUTTONENABLED = "Title Bar Help Button Enabled";
		public const string PROPERTY_TITLEBARHELPBUTTONRECTANGLE = "Title Bar Help Button Rectangle";
		public const string PROPERTY_TITLEBARHASCLOSEBUTTON = "Title Bar Has Close Button";
		public const string PROPERTY_TITLEBARCLOSEBUTTONENABLED = "Title Bar Close Button Enabled";
		public const string PROPERTY_TITLEBARCLOSEBUTTONRECTANGLE = "Title Bar Close Button Rectangle";
		#endregion
	}
}
