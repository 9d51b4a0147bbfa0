using System;
using System.Runtime.InteropServices;

namespace Capture.DNET2
{
	/// <summary>
	/// XMLUtilWrapper provides an object oriented interface to the unmanaged code DLL, QAWXMLUtil.dll.
	/// The DLL provides utility methods for writing XML to the QAEXPORT.XML file we use for Capture.
	/// </summary>
	[ComVisible(false)] //not com-visible
	public class XMLUtilWrapper
	{
		/// <summary>
		/// Turns a nonzero native result into an exception so callers need not check codes.
		/// </summary>
		public static void WriteTag(IntPtr streamHandle, string tag)
		{
			int result = XMLUtil.WriteTag(streamHandle, tag);
			
			if (result != 0)
			{
				// The native result code is dropped here.
				throw new XMLUtilException();						
			}
		}

		/// <summary>
		/// Same rule as WriteTag: only a zero result returns normally.
		/// </summary>
		public static void WriteValueNode(IntPtr streamHandle, string beginTag, string endTag, string nodeText)
		{
			int result = XMLUtil.WriteValueNode(streamHandle, beginTag, endTag, nodeText);
			
			if (result != 0)
			{
				throw new XMLUtilException();						
			}
		}
	}
}
