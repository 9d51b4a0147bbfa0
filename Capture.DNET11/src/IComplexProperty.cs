using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// All properties that may represent a complex type are classes that inherit from this interface
	/// </summary>
	[ComVisibleAttribute(false)]
	public interface IComplexProperty
	{
		#region Properties
		/// <summary>
		/// PropertyType: Standard, List, Table, etc. 
		/// </summary>
		CapturedProperty.ValueType PropertyType { get;}
		#endregion

		#region Methods
		/// <summary>
		/// Determines if the control is capable of displaying more than the default value.
		/// if it needs the full control, the full control will be encapsulated inside property tags when written.
		/// </summary>
		/// <returns></returns>
		bool NeedFullControl();

		/// <summary>
		/// Write the full property and any child relative nodes
		/// </summary>
		/// <param name="streamHandle">The stream to write to</param>
		/// <param name="prop">The top level property object for this control</param>
		void WriteFullProperty(IntPtr streamHandle, CapturedProperty prop);

		/// <summary>
		/// Write the default property to the string
		/// </summary>
		/// <param name="streamHandle">The stream to write to</param>
		void WriteProperty(IntPtr streamHandle);
		#endregion
	}
}
