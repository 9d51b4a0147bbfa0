using System;
using System.Runtime.InteropServices;

namespace Capture.DNET2
{
	/// <summary>
	/// Interface implemented by controls with multi-value properties, i.e., properties that are best
	/// represented as a pseudo-structure instead of a single value
	/// </summary>
	[ComVisible(false)] //not com-visible
	public interface IComplexProperty
	{
		/// <summary>
		/// Indities whether or not the property must be written in full or only the value would suffice
		/// </summary>
		/// <returns>True, if the the only the value of the structure without attributes is expected. False, otherwise</returns>
		bool NeedFullControl();

		/// <summary>
		/// Writes the full property
		/// </summary>
		/// <param name="streamHandle"></param>
		/// <param name="prop"></param>
		void WriteFullProperty(IntPtr streamHandle, CapturedProperty prop);

		/// <summary>
		/// Type of value the complex property holds.
		/// </summary>
		CapturedProperty.ValueType PropertyType { get; }

		/// <summary>
		/// Writes the raw value 
		/// </summary>
		/// <param name="streamHandle"></param>
		void WriteProperty(IntPtr streamHandle);
	}
}
