using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Wrapper class for QAWXMLUtil functions
	/// </summary>
	[ComVisible(false)]
	public class XMLUtilWrapper
	{
		/// <summary>
		/// Call the XML Utility method to write a tag into the XML stream based upon the input parameters.
		/// </summary>
		/// <param name="streamHandle">Handle to an existing XML stream</param>
		/// <param name="tag">XML tag to write</param>
		/// <remarks>Exception occurs if WriteTag fails.</remarks>
		public static void WriteTag( IntPtr streamHandle, string tag )
		{
			// Any non-zero status throws, so callers never see the native code.
			int xmlResult = XMLUtil.WriteTag(streamHandle, tag);
			if (xmlResult != 0)
			{
				throw new XMLUtilException();
			}
		}

		/// <summary>
		/// Call the XML Utility method to writes a value node into the XML stream based upon the input parameters
		/// </summary>
		/// <param name="streamHandle">Handle to an existing XML stream</param>
		/// <param name="beginTag">String value to new new xml node. Usually something like &lt;Tag&gt;</param>
		/// <param name="endTag">String value to end new xml node. Usually something like &lt;/Tag&gt;</param>
		/// <param name="nodeText">Text to go between new xml node tags</param>
		/// <remarks>Exception occurs if WriteValueNode fails.</remarks>
		public static void WriteValueNode( IntPtr streamHandle, string beginTag, string endTag, string nodeText)
		{
			// beginTag and endTag are passed through unchanged, so they must already contain the
			// full tag markup.
			int xmlResult = XMLUtil.WriteValueNode(streamHandle, beginTag, endTag, nodeText);
			if (xmlResult != 0)
			{
				throw new XMLUtilException();
			}
		}
	}
}
