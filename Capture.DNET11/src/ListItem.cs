/*
 * Describes one item of a list control as its own captured object and writes it as XML to a native
 * stream handle through XMLUtil and CapturedInfoController. The constructor derives the item's id
 * from its owner's id. WriteItem wraps the property list written by WriteProperties in an OBJECT
 * element, so calling WriteProperties alone gives only the inner properties.
 */
using System;
using System.Drawing;
using System.Xml.XPath;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	[ComVisible(false)]
	public class ListItem
	{
		private string    controlId = "";
		private string    text = "";
		private Rectangle itemRect = Rectangle.Empty;
		private int       index = 0;
		private bool      selected = false;
		/// <summary>
		/// Visible defaults to true and is never set by the constructor; enabled and selected come
		/// from constructor arguments.
		/// </summary>
		private bool      enabled = false;
		private bool      visible = true;
		
		public ListItem(string ownerControlId, string text, int index, 
			Rectangle itemRect, bool selected, bool enabled)
		{
			// The id is the owner id, a colon and the index, so owner "list1" with index 3 gives
			// "list1:3". Setting ControlId later replaces this and does not change Index.
			controlId = ownerControlId + ":" + index.ToString();
			this.text = text;
			this.index = index;
			this.itemRect = itemRect;
			this.selected = selected;
			this.enabled = enabled;
		}
		
		public string ControlId
		{
			set{ controlId = value; }
			get{ return controlId; }
		}

		public string Text
		{
			set{ text = value; }
			get{ return text; }
		}

		public Rectangle ItemRect
		{
			set{ itemRect = value; }
			get{ return itemRect; }
		}
		
		public int Index
		{
			set{ index = value; }
			get{ return index; }
		}
		
		public bool Selected
		{
			set{ selected = value; }
			get{ return selected; }
		}
		
		public bool Enabled
		{
			set{ enabled = value; }
			get{ return enabled; }
		}

		public bool Visible
		{
			set{ visible = value; }
			get{ return visible; }
		}

		/// <summary>
		/// Emits the fixed header ID, FABRICATED, TYPE and HIDDEN, then the PROPERTIES block, so
		/// every item is marked fabricated, of type ListBoxItem and not hidden regardless of its
		/// Visible value.
		/// </summary>
		public void WriteItem(IntPtr streamHandle)
		{
			XMLUtil.WriteTag(streamHandle, "<OBJECT>");
			
			XMLUtil.WriteValueNode(streamHandle, "<ID>", "</ID>", controlId);
			// bool.ToString gives "True" or "False", so these nodes hold capitalized words.
			XMLUtil.WriteValueNode(streamHandle, "<FABRICATED>", "</FABRICATED>", true.ToString());
			XMLUtil.WriteValueNode(streamHandle, "<TYPE>", "</TYPE>", "ListBoxItem");
			XMLUtil.WriteValueNode(streamHandle, "<HIDDEN>", "</HIDDEN>", false.ToString());

			XMLUtil.WriteTag(streamHandle, "<PROPERTIES>");
			WriteProperties(streamHandle);
			XMLUtil.WriteTag(streamHandle, "</PROPERTIES>");
			
			XMLUtil.WriteTag(streamHandle, "</OBJECT>");
		}
		
		/// <summary>
		/// Writes twelve properties in a fixed order. Both rectangle properties take the same
		/// itemRect, and Focused, Transient and both scroll bar properties are written as false
		/// whatever the item's state.
		/// </summary>
		public void WriteProperties(IntPtr streamHandle)
		{
			CapturedProperty subtype = new CapturedProperty("Subtype", false, "ListBoxItem");
			CapturedProperty text_ = new CapturedProperty("Text", false, text);
			CapturedProperty index_ = new CapturedProperty("Index", false, index);

			CapturedProperty screenRect = new CapturedProperty("Screen Relative Rectangle", false, itemRect);
			CapturedProperty clientRect = new CapturedProperty("Screen Relative Client Rectangle", false, itemRect);
			CapturedProperty selected_ = new CapturedProperty("Selected", false, selected);
			CapturedProperty enabled_ = new CapturedProperty("Enabled", false, enabled);
			CapturedProperty visible_ = new CapturedProperty("Visible", false, visible);
			CapturedProperty focused_ = new CapturedProperty("Focused", false, false);
			CapturedProperty transient_ = new CapturedProperty("Transient", false, false);
			CapturedProperty vscrollEnabled_ = new CapturedProperty("Vertical Scroll Bar Visible", true, false);
			CapturedProperty hscrollEnabled_ = new CapturedProperty("Horizontal Scroll Bar Visible", true, false);
			
			// A new controller is created on each call and is used only to write these properties
			// to streamHandle.
			CapturedInfoController ctrlr = new CapturedInfoController();
			ctrlr.WriteCapturedPropertyToStream(streamHandle, subtype);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, text_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, index_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, screenRect);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, clientRect);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, selected_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, enabled_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, visible_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, focused_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, transient_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, vscrollEnabled_);
			ctrlr.WriteCapturedPropertyToStream(streamHandle, hscrollEnabled_);
		}
	}
}
