/*
 * Holds the captured state of a single list box entry and serializes it into a stream as a
 * fabricated OBJECT element. The constructor derives the entry's ID from its owner and position.
 * WriteItem writes the element's wrapper tags and calls WriteProperties to fill the PROPERTIES
 * section, using XMLUtil for the tags and a CapturedInfoController for each property.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET2
{
	[ComVisible(false)]
	public class ListItem
	{
		//members
		private string controlId = "";
		private int index;
		private string text = "";
		private Rectangle itemRect = Rectangle.Empty;
		private bool selected;
		private bool enabled;
		/// <summary>
		/// Visible starts true because the constructor takes no visibility argument, while selected
		/// and enabled come from the caller.
		/// </summary>
		private bool visible = true;

		public ListItem(string ownerControlId, string text, int index, Rectangle itemRect, bool selected, bool enabled)
		{
			// For example, owner "lst1" with index 3 gives "lst1:3". Changing Index later does not
			// rebuild this ID.
			controlId = ownerControlId + ":" + index.ToString();
			this.text = text;
			this.index = index;
			this.itemRect = itemRect;
			this.selected = selected;
			this.enabled = enabled;
		}

		public string ControlId
		{
			get{ return controlId; }
			set{ controlId = value; }
		}

		public string Text
		{
			get{ return text; }
			set{ text = value; }
		}

		public Rectangle ItemRect
		{
			get{ return itemRect; }
			set{ itemRect = value; }
		}

		public int Index
		{
			get{ return index; }
			set{ index = value; }
		}

		public bool Selected
		{
			get{ return selected; }
			set{ selected = value; }
		}

		public bool Enabled
		{
			get{ return enabled; }
			set{ enabled = value; }
		}

		public bool Visible
		{
			get{ return visible; }
			set{ visible = value; }
		}

		/// <summary>
		/// The tags are written in the order they must nest, with the property entries between the
		/// PROPERTIES tags. FABRICATED is "True" and HIDDEN is "False" whatever Visible holds.
		/// </summary>
		public void WriteItem(IntPtr streamHandle)
		{
			XMLUtil.WriteTag(streamHandle,"<OBJECT>");
			XMLUtil.WriteValueNode(streamHandle,"<ID>","</ID>",this.controlId);
			XMLUtil.WriteValueNode(streamHandle,"<FABRICATED>","</FABRICATED>",true.ToString());
			XMLUtil.WriteValueNode(streamHandle,"<TYPE>","</TYPE>","ListBoxItem");
			XMLUtil.WriteValueNode(streamHandle,"<HIDDEN>","</HIDDEN>",false.ToString());
			XMLUtil.WriteTag(streamHandle,"<PROPERTIES>");

			//Write the properties that need to be stored
			WriteProperties(streamHandle);

			XMLUtil.WriteTag(streamHandle,"</PROPERTIES>");
			XMLUtil.WriteTag(streamHandle,"</OBJECT>");
		}

		/// <summary>
		/// Writes only property entries and no enclosing tags, so callers must surround the output
		/// with PROPERTIES tags, as WriteItem does.
		/// </summary>
		public void WriteProperties(IntPtr streamHandle)
		{
			CapturedProperty subType = new CapturedProperty("Subtype",false,"ListBoxItem");
			CapturedProperty itemText = new CapturedProperty("Text",false,this.text);
			CapturedProperty itemIndex = new CapturedProperty("Index",false,this.index);
			CapturedProperty itemRect = new CapturedProperty("Screen Relative Rectangle",false,this.itemRect);
			// Both the rectangle and the client rectangle are written from the same itemRect
			// value.
			CapturedProperty itemRectClient = new CapturedProperty("Screen Relative Client Rectangle",false,this.itemRect);
			CapturedProperty itemSelected = new CapturedProperty("Selected",false,this.selected);
			CapturedProperty itemEnabled = new CapturedProperty("Enabled",false,this.enabled);
			CapturedProperty itemVisible = new CapturedProperty("Visible",false,this.visible);
			// Focused and Transient are always written as false.
			CapturedProperty itemFocused = new CapturedProperty("Focused",false,false);
			CapturedProperty itemTransient = new CapturedProperty("Transient",false,false);
			
			// The scroll bar entries pass true as the second argument, unlike every other property
			// here, and always carry false.
			CapturedProperty itemVerticalScroll = new CapturedProperty("Vertical Scroll Bar Visible",true,false);
			CapturedProperty itemHorizontalScroll = new CapturedProperty("Horizontal Scroll Bar Visible",true,false);

			// One controller writes all twelve properties in the fixed order above.
			CapturedInfoController controller = new CapturedInfoController();
			controller.WriteCapturedPropertyToStream(streamHandle,subType);
			controller.WriteCapturedPropertyToStream(streamHandle,itemText);
			controller.WriteCapturedPropertyToStream(streamHandle,itemIndex);
			controller.WriteCapturedPropertyToStream(streamHandle,itemRect);
			controller.WriteCapturedPropertyToStream(streamHandle,itemRectClient);
			controller.WriteCapturedPropertyToStream(streamHandle,itemSelected);
			controller.WriteCapturedPropertyToStream(streamHandle,itemEnabled);
			controller.WriteCapturedPropertyToStream(streamHandle,itemVisible);
			controller.WriteCapturedPropertyToStream(streamHandle,itemFocused);
			controller.WriteCapturedPropertyToStream(streamHandle,itemTransient);
			controller.WriteCapturedPropertyToStream(streamHandle,itemVerticalScroll);
			controller.WriteCapturedPropertyToStream(streamHandle,itemHorizontalScroll);
		}
	}
}
