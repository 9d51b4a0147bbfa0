/*
 * Writes one captured property to a native stream as a PROP element with NAME, HIDDEN, TYPE and
 * VALUE children, using XMLUtilWrapper for every tag. A first pass picks a type name and a way to
 * render the value. An IComplexProperty either writes the whole property itself or only its value,
 * while plain types become text, a rectangle, a text list, a point or an array. A second pass
 * emits the element, and the helpers nest RECT, POINT, TEXTLIST and ARRAY markup inside VALUE.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	[ComVisible(false)]
	public class CapturedInfoController
	{
		public CapturedInfoController()
		{
		}

		public void WriteCapturedPropertyToStream(IntPtr streamHandle, CapturedProperty capturedProperty)
		{
			String hiddenSetting = "FALSE";
			if(capturedProperty.Hidden) hiddenSetting="TRUE";

			// A type that matches no branch below falls through with type STRING and an empty
			// value.
			String typeString = "STRING";
			String valueString = "";
			Rectangle rect = Rectangle.Empty;
			IList valueList = null;
			bool isRect = false;
			bool isTextList = false;
			bool fullPropertyRequired = false;
			bool writeComplexValue = false;

			// A complex value takes precedence over PropertyValueType; when NeedFullControl is
			// true, the value object writes the whole output and the PROP element below is
			// skipped.
			if(capturedProperty.PropertyValue != null && capturedProperty.PropertyValue is IComplexProperty)
			{
				IComplexProperty complexProp = (IComplexProperty)capturedProperty.PropertyValue;

				if(complexProp.NeedFullControl())
				{
					fullPropertyRequired = true;
					complexProp.WriteFullProperty(streamHandle, capturedProperty);
				}
				else
				{
					writeComplexValue = true;
				}
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.String)
			{
				typeString = "STRING";
				valueString = (String)capturedProperty.PropertyValue;
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.Url)
			{
				typeString = "URL";
				valueString = (String)capturedProperty.PropertyValue;
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.Bool)
			{
				typeString = "BOOL";
				bool isTrue = (bool)capturedProperty.PropertyValue;

				if(isTrue)
				{
					valueString = "TRUE";
				}
				else
				{
					valueString = "FALSE";
				}
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.Int)
			{
				typeString = "INT";
				valueString = (String)capturedProperty.PropertyValue;
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.Rect)
			{
				typeString = "RECT";
				rect = (Rectangle)capturedProperty.PropertyValue;
				isRect = true;
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.TextList)
			{
				typeString = "TEXTLIST";
				valueList = (IList)capturedProperty.PropertyValue;
				isTextList = true;
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.Point)
			{
				// Only the type name is chosen here; the Point itself is cast and written in the
				// second pass by checking typeString.
				typeString = "POINT";
			}
			else if(capturedProperty.PropertyValueType == CapturedProperty.ValueType.Array)
			{
				// The list is kept but isTextList stays false, so the output goes through
				// WriteArrayToStream rather than the text-list writer.
				typeString = "ARRAY";
				valueList = (IList)capturedProperty.PropertyValue;
			}

			// see if we need to make a recursive call to write out  the property
			if(!fullPropertyRequired)
			{
				XMLUtilWrapper.WriteTag(streamHandle, "<PROP>");
				XMLUtilWrapper.WriteValueNode(streamHandle, "<NAME>", "</NAME>", capturedProperty.Name);
				XMLUtilWrapper.WriteValueNode(streamHandle, "<HIDDEN>", "</HIDDEN>", hiddenSetting);
				XMLUtilWrapper.WriteValueNode(streamHandle, "<TYPE>", "</TYPE>", typeString);

				if(writeComplexValue)
				{
					XMLUtilWrapper.WriteTag(streamHandle, "<VALUE>");
					IComplexProperty complexProp = (IComplexProperty)capturedProperty.PropertyValue;
					complexProp.WriteProperty(streamHandle);
					XMLUtilWrapper.WriteTag(streamHandle, "</VALUE>");
				}
				else if(isRect)
				{
					XMLUtilWrapper.WriteTag(streamHandle, "<VALUE>");
					WriteRectToStream(streamHandle, rect);		
					XMLUtilWrapper.WriteTag(streamHandle, "</VALUE>");
				}
				else if(isTextList)
				{
					XMLUtilWrapper.WriteTag(streamHandle, "<VALUE>");
					WriteTextListToStream(streamHandle, valueList);
					XMLUtilWrapper.WriteTag(streamHandle, "</VALUE>");
				}
				else if(typeString == "POINT")
				{
					XMLUtilWrapper.WriteTag(streamHandle, "<VALUE>");
					WritePointToStream(streamHandle, (Point)capturedProperty.PropertyValue);	
					XMLUtilWrapper.WriteTag(streamHandle, "</VALUE>");
				}
				else if(typeString == "ARRAY")
				{
					XMLUtilWrapper.WriteTag(streamHandle, "<VALUE>");
					WriteArrayToStream(streamHandle, valueList);	
					XMLUtilWrapper.WriteTag(streamHandle, "</VALUE>");
				}
				else
				{
					XMLUtilWrapper.WriteValueNode(streamHandle, "<VALUE>", "</VALUE>", valueString);
				}

				XMLUtilWrapper.WriteTag(streamHandle, "</PROP>");
			}
		}

		private void WriteArrayToStream(IntPtr streamHandle, IList valueList)
		{
			bool isPointArray = false;

			// Only a non-empty list whose first item is a Point produces markup; otherwise VALUE
			// stays empty. For example, two points give LENGTH 2 followed by two VALUE/POINT
			// pairs.
			if(valueList.Count > 0 && valueList[0] is Point)
			{
				isPointArray = true;
			}

			if(isPointArray)
			{
				XMLUtilWrapper.WriteTag(streamHandle, "<ARRAY>");
				XMLUtilWrapper.WriteValueNode(streamHandle, "<TYPE>", "</TYPE>", "POINT");
				XMLUtilWrapper.WriteValueNode(streamHandle, "<LENGTH>", "</LENGTH>", valueList.Count.ToString());

				foreach(Point point in valueList)
				{
					XMLUtilWrapper.WriteTag(streamHandle, "<VALUE>");
					WritePointToStream(streamHandle, point);		
					XMLUtilWrapper.WriteTag(streamHandle, "</VALUE>");
				}

				XMLUtilWrapper.WriteTag(streamHandle, "</ARRAY>");
			}
		}

		private void WritePointToStream(IntPtr streamHandle, Point point)
		{
			XMLUtilWrapper.WriteTag(streamHandle, "<POINT>");
			XMLUtilWrapper.WriteValueNode(streamHandle, "<X>", "</X>", point.X.ToString());
			XMLUtilWrapper.WriteValueNode(streamHandle, "<Y>", "</Y>", point.Y.ToString());
			XMLUtilWrapper.WriteTag(streamHandle, "</POINT>");
		}

		/// <summary>
		/// Right and Bottom come from System.Drawing's Left+Width and Top+Height, so Rectangle(10,
		/// 20, 30, 40) writes LEFT 10, TOP 20, RIGHT 40 and BOTTOM 60.
		/// </summary>
		public void WriteRectToStream(IntPtr streamHandle, Rectangle rect)
		{
			XMLUtilWrapper.WriteTag(streamHandle, "<RECT>");
			XMLUtilWrapper.WriteValueNode(streamHandle, "<LEFT>", "</LEFT>", rect.Left.ToString());
			XMLUtilWrapper.WriteValueNode(streamHandle, "<TOP>", "</TOP>", rect.Top.ToString());
			XMLUtilWrapper.WriteValueNode(streamHandle, "<RIGHT>", "</RIGHT>", rect.Right.ToString());
			XMLUtilWrapper.WriteValueNode(streamHandle, "<BOTTOM>", "</BOTTOM>", rect.Bottom.ToString());
			XMLUtilWrapper.WriteTag(streamHandle, "</RECT>");
		}

		private void WriteTextListToStream(IntPtr streamHandle, IList textList)
		{
			XMLUtilWrapper.WriteTag(streamHandle, "<TEXTLIST>");

			for(int i=0, n=textList.Count; i<n; ++i)
			{
				// Each item is written with ToString, so non-string entries are stored as their
				// text form.
				XMLUtilWrapper.WriteValueNode(streamHandle, "<ITEM>", "</ITEM>", textList[i].ToString());
			}

			XMLUtilWrapper.WriteTag(streamHandle, "</TEXTLIST>");
		}

	}
}
