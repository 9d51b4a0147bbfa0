using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Generic exception for errors in the XMLUtil class
	/// </summary>
	[ComVisible(false)]
	[Serializable]
	public class XMLUtilException : Exception
	{
		#region Constructors
		/// <summary>
		/// Carries no message or native error code, so the failing status is lost.
		/// </summary>
		public XMLUtilException()
		{

		}
		#endregion
	}
}
