/*
 * Declares P/Invoke entry points into the native QAWXMLUtil.dll, which works on XML streams known
 * only by opaque IntPtr handles. A handle comes from CreateStream, is passed to the write and copy
 * calls, and is released with DeleteStream; string arguments are marshaled as UTF-16 pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace Capture.DNET11
{
	/// <summary>
	/// Native entry points of the XML utility library.
	/// </summary>
	[ComVisible(false)]
	public class XMLUtil
	{
		[DllImportAttribute("QAWXMLUtil.dll", EntryPoint="WriteTag")]
		public static extern int WriteTag(IntPtr  streamHandle, 
			[MarshalAs(UnmanagedType.LPWStr)] String tag);

		/// <summary>
		/// The int result is a status code; XMLUtilWrapper treats any non-zero value as failure and
		/// throws.
		/// </summary>
		[DllImportAttribute("QAWXMLUtil.dll", EntryPoint="WriteValueNode")]
		public static extern int WriteValueNode(IntPtr  streamHandle, 
			[MarshalAs(UnmanagedType.LPWStr)] String beginTag, 
			[MarshalAs(UnmanagedType.LPWStr)] String endTag, 
			[MarshalAs(UnmanagedType.LPWStr)] String nodeText  );

		[DllImportAttribute("QAWXMLUtil.dll", EntryPoint="CopyTrustedBufferToStream")]
		public static extern void CopyTrustedBufferToStream(IntPtr  streamHandle, 
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, int bufSizeInBytes  );

		[DllImportAttribute("QAWXMLUtil.dll", EntryPoint="CreateStream")]
		public static extern IntPtr CreateStream([MarshalAs(UnmanagedType.Bool)] bool writeXMLHeader );

		[DllImportAttribute("QAWXMLUtil.dll", EntryPoint="DeleteStream")]
		public static extern void DeleteStream(IntPtr streamHandle );

		[DllImportAttribute("QAWXMLUtil.dll", EntryPoint="CalculateStreamSize")]
		public static extern int CalculateStreamSize(IntPtr streamHandle, out int streamSizeInBytes );

		/// <summary>
		/// The buffer is a raw pointer passed as-is, so the caller allocates and owns that memory.
		/// </summary>
		[DllImportAttribute("QAWXMLUtil.dll", EntryPoint="CopyStreamToBuffer")]
		public static extern int CopyStreamToBuffer(IntPtr streamHandle, IntPtr buffer, int bufferSizeInBytes, out int bytesCopied );
	}
}
