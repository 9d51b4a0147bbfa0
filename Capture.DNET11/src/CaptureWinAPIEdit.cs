using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// A native edit window, such as the in-place label editor of a list view.
	/// </summary>
	[ComVisible(false)]
	public class CaptureWinAPIEdit : CaptureWinAPIControl
	{
		const uint ES_CENTER = 0x0001;
		const uint ES_RIGHT = 0x0002;
		const uint ES_ALIGNMASK = 0x0003;
		const uint ES_LEFT = 0x0000;
		const uint ES_MULTILINE = 0x0004;
		const uint ES_UPPERCASE = 0x0008;
		const uint ES_LOWERCASE = 0x0010;
		const uint ES_PASSWORD = 0x0020;
		const uint ES_AUTOVSCROLL = 0x0040;
		const uint ES_AUTOHSCROLL = 0x0080;
		const uint ES_NOHIDESEL = 0x0100;
		const uint ES_OEMCONVERT = 0x0400;
		const uint ES_READONLY = 0x0800;
		const uint ES_WANTRETURN = 0x1000;
		const uint ES_NUMBER = 0x2000;

		const uint EM_GETSEL = 0x00B0;

		public CaptureWinAPIEdit(WindowHandleInfo windowHandleInfo)
			: base(windowHandleInfo, Constants.EDITBOX_CONTROL)
		{
		}

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int ccResult = base.CollectInformation(captureConfigHandle);

			// The edit's own properties are added only when the base capture returns 0.
			if (ccResult == 0)
			{
				uint style = this.windowHandleInfo.Style;

				string text = NativeUtils.WindowHandleGetText(this.windowHandleInfo.WindowHandle);

				// EM_GETSEL gives the first selected character and the one after the selection;
				// with no selection both are the caret position.
				int selectionStart = 0;
				int selectionEnd = 0;
				NativeUtils.SendMessage(this.windowHandleInfo.WindowHandle, EM_GETSEL, ref selectionStart, ref selectionEnd);

				base.AddProperty(Constants.PROPERTY_TEXT, false, text);
				base.AddProperty(Constants.PROPERTY_MULTIPLELINES, false, (style & ES_MULTILINE) == ES_MULTILINE);
				base.AddProperty(Constants.PROPERTY_READONLY, false, (style & ES_READONLY) == ES_READONLY);
				base.AddProperty(Constants.PROPERTY_PASSWORD, false, (style & ES_PASSWORD) == ES_PASSWORD);
				base.AddProperty(Constants.PROPERTY_SELECTIONBEGINPOSITION, false, selectionStart);
				base.AddProperty(Constants.PROPERTY_SELECTIONENDPOSITION, false, selectionEnd);

				CollectLegacyWinAPIEditStyleProperties(this, style);
			}

			return ccResult;
		}

		/// <summary>
		/// Adds one hidden property per edit style. The alignment styles share the two low bits,
		/// so they are compared as one field; ES_LEFT is 0.
		/// </summary>
		public static void CollectLegacyWinAPIEditStyleProperties(CaptureElement element, uint style)
		{
			element.AddProperty("Style Left",         true, (style & ES_ALIGNMASK) == ES_LEFT);
			element.AddProperty("Style Center",       true, (style & ES_ALIGNMASK) == ES_CENTER);
			element.AddProperty("Style Right",        true, (style & ES_ALIGNMASK) == ES_RIGHT);
			element.AddProperty("Style Multi Line",   true, (style & ES_MULTILINE)   == ES_MULTILINE);
			element.AddProperty("Style Uppercase",    true, (style & ES_UPPERCASE)   == ES_UPPERCASE);
			element.AddProperty("Style Lowercase",    true, (style & ES_LOWERCASE)   == ES_LOWERCASE);
			element.AddProperty("Style Password",     true, (style & ES_PASSWORD)    == ES_PASSWORD);
			element.AddProperty("Style Auto V Scroll", true, (style & ES_AUTOVSCROLL) == ES_AUTOVSCROLL);
			element.AddProperty("Style Auto H Scroll", true, (style & ES_AUTOHSCROLL) == ES_AUTOHSCROLL);
			element.AddProperty("Style No Hide Sel",  true, (style & ES_NOHIDESEL)   == ES_NOHIDESEL);
			element.AddProperty("Style OEM Convert",  true, (style & ES_OEMCONVERT)  == ES_OEMCONVERT);
			element.AddProperty("Style Read Only",    true, (style & ES_READONLY)    == ES_READONLY);
			element.AddProperty("Style Want Return",  true, (style & ES_WANTRETURN)  == ES_WANTRETURN);
			element.AddProperty("Style Number",       true, (style & ES_NUMBER)      == ES_NUMBER);
		}
	}
}
