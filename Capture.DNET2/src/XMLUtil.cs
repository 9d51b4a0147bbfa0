using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Capture.DNET2
{
	/// <summary>
	/// Raw imports from the native XML helper; each int-returning call reports success as zero, and
	/// the wrapper turns other values into exceptions.
	/// </summary>
	[ComVisible(false)] //not com-visible
    public class XMLUtil
	{
		/// <summary>
		/// The tag goes to native code as a wide string.
		/// </summary>
		[DllImport("QAWXMLUtil.dll")]
		public static extern int WriteTag(IntPtr streamHandle, [MarshalAs(UnmanagedType.LPWStr)]string tag);

		/// <summary>
		/// Writes the begin tag, the text and the end tag as one node.
		/// </summary>
		[DllImport("QAWXMLUtil.dll")]
		public static extern int WriteValueNode(IntPtr streamHandle, [MarshalAs(UnmanagedType.LPWStr)]string beginTag, [MarshalAs(UnmanagedType.LPWStr)]string endTag, [MarshalAs(UnmanagedType.LPWStr)]string nodeText);

		/// <summary>
		/// The buffer size is given in bytes, not characters, so a wide string needs twice its
		/// length.
		/// </summary>
		[DllImport("QAWXMLUtil.dll")]
		public static extern void CopyTrustedBufferToStream(IntPtr streamHandle, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder buffer, int bufSizeInBytes);

		/// <summary>
		/// Create a stream for XML writing
		/// </summary>
		/// <param name="writeXMLHeader">If true, put the xml header and encoding at the top</param>
		[DllImport("QAWXMLUtil.dll")]
		public static extern IntPtr CreateStream([MarshalAs(UnmanagedType.Bool)]bool writeXMLHeader);

		/// <summary>
		/// Releases a handle from CreateStream; the handle must not be used afterwards.
		/// </summary>
		[DllImport("QAWXMLUtil.dll")]
		public static extern void DeleteStream(IntPtr streamHandle);

		/// <summary>
		/// Count the size needed to store all the characters in the stream
		/// </summary>
		[DllImport("QAWXMLUtil.dll")]
		public static extern int CalculateStreamSize(IntPtr streamHandle, out int streamSizeInBytes);

		/// <summary>
		/// Copies up to the given byte count into the buffer and reports how many bytes were
		/// written.
		/// </summary>
		[DllImport("QAWXMLUtil.dll")]
		public static extern int CopyStreamToBuffer(IntPtr streamHandle, IntPtr buffer, int bufferSizeInBytes, out int bytesCopied);
	}

	/// <summary>
	/// Carries no message or code, so the failing native result is not kept.
	/// </summary>
	[ComVisible(false)] //not com-visible
	[Serializable]
	public class XMLUtilException : Exception
	{
		// intentionally present
		public XMLUtilException() {}
	}
}
