/*
 * Wraps a native capture library behind one parameter block that is passed by reference to every
 * call. The native side reads its inputs from this block and stores pointers to captured data back
 * into captureElement and specialElement. Each capture method first frees any earlier result, then
 * fills the inputs and calls CaptureControlInfo. The post-process, archetype and write methods act
 * on the stored result only while its pointer is non-zero. Special captures fill specialElement
 * and are written by their own methods, and the finalizer releases whatever native data and BSTR
 * remain.
 */
using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Any communication into or out of native code must be performed via primative types
	/// so as a best practice we will not allow the Framework to marshal any data.
	/// We will perform all operations and calls using these memeber variable structures.
	/// </summary>
	[ComVisible(false)]
	public class AccessibleControlInfo
	{
		/// <summary>
		/// Sequential layout fixes the field order, and the struct is passed to native code by
		/// reference, so fields must not be reordered, added or retyped here alone.
		/// </summary>
		[ComVisible(false)]
		[StructLayout(LayoutKind.Sequential)]
		public struct ACCPARAMS
		{
			public IntPtr	controlId;
			public bool		captureChildren;
			public IntPtr	windowHandle;
			public IntPtr	iAccessibleAsIUnknown;
			public int		childId;
			public IntPtr	captureElement;
			public IntPtr	parentMap;
			public IntPtr	capConfigHandle;
			public IntPtr	specialElement;
			public int		specialElementType;
		};

		/// <summary>
		/// One block is reused across captures: controlId owns a BSTR, and captureElement and
		/// specialElement hold native data until DeleteControlInfo releases it.
		/// </summary>
		private ACCPARAMS accParams;

		[DllImport("AccessibleCapture.dll")]
		private static extern int CaptureControlInfo(ref ACCPARAMS accParams);

		[DllImport("AccessibleCapture.dll")]
		private static extern int PostProcess(ref ACCPARAMS accParams);

		[DllImport("AccessibleCapture.dll")]
		private static extern int WriteControlInfo(IntPtr stream, ref ACCPARAMS accParams, int sectionId);

		[DllImport("AccessibleCapture.dll")]
		private static extern void DeleteControlInfo(ref ACCPARAMS accParams);

		[DllImport("AccessibleCapture.dll", CharSet=CharSet.Unicode)]
		private static extern int GetControlInfoRootArchetype(ref ACCPARAMS accParams, IntPtr outBuf, uint bufSize);

		public AccessibleControlInfo()
		{
			// We need to set initial values for the members because
			// structs can not have default constructors and we need
			// to be able to tell when one of the members has not 
			// been initialized. The native code counts on being able
			// to look for NULL values to detect proper initialization.
			SetHWNDParams(IntPtr.Zero, String.Empty, IntPtr.Zero, false);
		}

		~AccessibleControlInfo()
		{
			// Either pointer being set means a capture result is still held natively, so it is
			// released before the BSTR.
			if(accParams.captureElement != IntPtr.Zero || accParams.specialElement != IntPtr.Zero)
			{
				DeleteControlInfo(ref accParams);
			}

			if(accParams.controlId != IntPtr.Zero)
			{
				Marshal.FreeBSTR(accParams.controlId);
			}
		}

		public bool IsSpecialDataAvailable()
		{
			return accParams.specialElement != IntPtr.Zero;
		}

		public bool IsAccessibleElementAvailable()
		{
			bool isDataAvailable = false;

			if(accParams.captureElement != IntPtr.Zero)
			{
				isDataAvailable = true;
			}

			return isDataAvailable;
		}

		public int CaptureAccessibleElement(IntPtr windowHandle, string controlId, IntPtr capConfigHandle, bool captureChildren)
		{
			int result = 0;
	
			// Frees the earlier result before new inputs are written, so the pointers to data
			// still owned natively are not overwritten.
			if(accParams.captureElement != IntPtr.Zero || accParams.specialElement != IntPtr.Zero)
			{
				DeleteControlInfo(ref accParams);
			}

			SetHWNDParams(windowHandle, controlId, capConfigHandle, captureChildren);

			result = CaptureControlInfo(ref accParams);

			//back out if an error was detected
			if(result != 0)
			{
				// A non-zero return is treated as failure, and whatever partial data the native
				// call stored is discarded.
				DeleteControlInfo(ref accParams);
			}

			return result;
		}

		public int CaptureAccessibleElement(Accessibility.IAccessible iAccessible, int childId, 
			string controlId, IntPtr capConfigHandle, bool captureChildren)
		{
			int result = 0;
	
			if(accParams.captureElement != IntPtr.Zero || accParams.specialElement != IntPtr.Zero)
			{
				DeleteControlInfo(ref accParams);
			}

			try
			{
				// These calls sit inside try so that the IUnknown reference taken in SetIAccParams
				// is released in finally even if the capture throws.
				SetIAccParams(iAccessible, childId, controlId, capConfigHandle, captureChildren);

				result = CaptureControlInfo(ref accParams);
			}
			finally
			{
				//release the iAccessible reference since we are done processing it
				if(accParams.iAccessibleAsIUnknown != IntPtr.Zero)
				{
					// Balances the reference added by GetIUnknownForObject; zeroing the field
					// prevents a second Release on a stale pointer.
					Marshal.Release(accParams.iAccessibleAsIUnknown);
					accParams.iAccessibleAsIUnknown = IntPtr.Zero;
				}
			}

			//back out if an error was detected
			if(result != 0)
			{
				DeleteControlInfo(ref accParams);
			}

			return result;
		}

		public string GetAccessibleElementArchetype()
		{
			string archetype = string.Empty;

			if(IsAccessibleElementAvailable())
			{
				// At 2 bytes per UTF-16 character, 256 characters give 512 bytes, which holds up
				// to 255 characters plus the terminator.
				uint bufferSizeInBytes = 2 * 256; // enough to hold null terminator 

				IntPtr buf = Marshal.AllocHGlobal((int)bufferSizeInBytes); 
				
				if(buf != IntPtr.Zero)
				{
					try
					{
						// get value from callee
						int nNumCharCopiee = GetControlInfoRootArchetype(ref accParams, buf, bufferSizeInBytes); 

						// The return value is taken as the count of characters copied; zero or a
						// negative value leaves an empty string.
						if (nNumCharCopiee > 0) 
						{
							archetype = Marshal.PtrToStringUni(buf,nNumCharCopiee); 
						}
					}
					finally
					{
						Marshal.FreeHGlobal(buf);
					}
				}
			}

			return archetype;
		}

		public void PostProcessAccessibleElement()
		{
			if(IsAccessibleElementAvailable())
			{
				PostProcess(ref accParams);
			}
		}

		public void WriteAccessibleElement(IntPtr streamHandle)
		{
			if(IsAccessibleElementAvailable())
			{
				// Passes section 0; WriteProperties, WriteChildren and WriteMSAAProperties differ
				// only in passing 1, 2 and 3 for the same captured data.
				WriteControlInfo(streamHandle, ref accParams, 0);
			}
		}

		public void WriteProperties(IntPtr streamHandle)
		{
			if(IsAccessibleElementAvailable())
			{
				WriteControlInfo(streamHandle, ref accParams, 1);
			}
		}

		public void WriteChildren(IntPtr streamHandle)
		{
			if(IsAccessibleElementAvailable())
			{
				WriteControlInfo(streamHandle, ref accParams, 2);
			}
		}

		public void WriteMSAAProperties(IntPtr streamHandle)
		{
			if(IsAccessibleElementAvailable())
			{
				WriteControlInfo(streamHandle, ref accParams, 3);
			}
		}

		/// <summary>
		/// The native return code is not passed back, so the outcome can only be observed through
		/// IsSpecialDataAvailable.
		/// </summary>
		public void PerformSpecialCapture(IntPtr windowHandle, string controlId, 
			IntPtr capConfigHandle, bool captureChildren, int specialElementType)
		{
			if(accParams.captureElement != IntPtr.Zero || accParams.specialElement != IntPtr.Zero)
			{
				DeleteControlInfo(ref accParams);
			}

			SetHWNDParams(windowHandle, controlId, capConfigHandle, captureChildren);
			// Must follow SetHWNDParams, because SetRequiredParams resets specialElementType to
			// None.
			accParams.specialElementType = specialElementType;

			CaptureControlInfo(ref accParams);
		}

		public void WriteSpecialProperties(IntPtr streamHandle)
		{
			if(IsSpecialDataAvailable())
			{
				// Uses the same section numbers as the ordinary writes, but is guarded by
				// specialElement rather than captureElement.
				WriteControlInfo(streamHandle, ref accParams, 1);
			}
		}

		public void WriteSpecialChildren(IntPtr streamHandle)
		{
			if(IsSpecialDataAvailable())
			{
				WriteControlInfo(streamHandle, ref accParams, 2);
			}
		}

		/// <summary>
		/// Sets up a window-handle capture and clears the IAccessible pointer and child id, so no
		/// value from an earlier IAccessible capture is left in the block.
		/// </summary>
		private void SetHWNDParams(IntPtr windowHandle, string ownerControlID, IntPtr capConfigHandle, bool captureChildren)
		{
			accParams.windowHandle = windowHandle;
			accParams.iAccessibleAsIUnknown = IntPtr.Zero;
			accParams.childId = 0;

			SetRequiredParams(ownerControlID, capConfigHandle, captureChildren);
		}
			
		/// <summary>
		/// Zeroes windowHandle and stores an IUnknown reference for the object; the caller must
		/// release that reference once the native call returns.
		/// </summary>
		private void SetIAccParams(Accessibility.IAccessible iAccessible, int childId, string ownerControlID, IntPtr capConfigHandle, bool captureChildren)
		{
			accParams.windowHandle = IntPtr.Zero;
			accParams.iAccessibleAsIUnknown = Marshal.GetIUnknownForObject(iAccessible);
			accParams.childId = childId;

			SetRequiredParams(ownerControlID, capConfigHandle, captureChildren);
		}

		/// <summary>
		/// Frees the previous controlId BSTR before allocating the new one, and resets parentMap,
		/// specialElement and specialElementType on every capture.
		/// </summary>
		private void SetRequiredParams(string ownerControlID, IntPtr capConfigHandle, bool captureChildren)
		{
			if(accParams.controlId != IntPtr.Zero)
			{
				Marshal.FreeBSTR(accParams.controlId);
			}

			accParams.controlId = Marshal.StringToBSTR(ownerControlID);
			accParams.captureChildren = captureChildren;
			accParams.capConfigHandle = capConfigHandle;
			accParams.parentMap = IntPtr.Zero;
			accParams.specialElement = IntPtr.Zero;
			accParams.specialElementType = SpecialElementType.None;
		}
	};
}
