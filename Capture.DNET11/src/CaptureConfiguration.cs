/*
 * Exposes static wrappers over a native configuration library whose calls return 0 on success and
 * return strings as native buffers. Each command-set operation looks the set up by control id,
 * works on it, and releases the set handle in a finally block. Reads turn each returned buffer
 * into a managed string and free it through DeleteString. Edits address a command by the ControlId
 * and Index stored in a ControlCommandInfo, and update that object only after the native call
 * succeeds. Error reporting and configuration serialization go straight to the native calls.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Capture.DNET11
{
	[ComVisible(false)]
	public class CaptureConfiguration
	{
		
		[DllImport("CaptureConfiguration.dll")]
		private static extern int GetNumReferencedSymbols(
			IntPtr controlCommandSetHandle, 
			ref int numDotNETObjects);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int GetReferencedSymbol(
			IntPtr controlCommandSetHandle, 
			int index, 
			ref IntPtr val);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int GetControlCommandSetByName(
			IntPtr capConfigHandle, 
			[MarshalAs(UnmanagedType.LPWStr)] String controlID, 
			ref IntPtr controlCommandSetHandle);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int GetNumControlCommands(IntPtr controlCommandSetHandle, 
			ref int numControlCommands);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int GetControlCommandName(
			IntPtr controlCommandSetHandle, 
			int index, 
			ref IntPtr name);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int SetControlCommandName(
			IntPtr capConfigHandle,
			IntPtr controlCommandSetHandle, 
			int index, 
			[MarshalAs(UnmanagedType.LPWStr)] String newName);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int UpdateControlCommand(
			IntPtr capConfigHandle,
			IntPtr controlCommandSetHandle, 
			int index, 
			[MarshalAs(UnmanagedType.LPWStr)] String newName,
			[MarshalAs(UnmanagedType.LPWStr)] String newValue,
			[MarshalAs(UnmanagedType.LPWStr)] String newType);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int GetControlCommandType(
			IntPtr controlCommandSetHandle, 
			int index, 
			ref IntPtr type);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int GetControlCommandValue(IntPtr controlCommandSetHandle, 
			int index, 
			ref IntPtr val);

		[DllImport("CaptureConfiguration.dll")]
		private static extern int DeleteControlCommandSet(IntPtr controlCommandSetHandle);

		/// <summary>
		/// Frees a string buffer allocated by the native library; each name, type and value read
		/// below is released through it after conversion.
		/// </summary>
		[DllImport("CaptureConfiguration.dll")]
		public static extern void DeleteString(IntPtr nativeString);

		[DllImport("CaptureConfiguration.dll")]
		public static extern void SetLastCaptureError(IntPtr capConfigHandle, [MarshalAs(UnmanagedType.LPWStr)]String error);

		[DllImport("CaptureConfiguration.dll")]
		public static extern void SerializeCaptureConfiguration(
			IntPtr capConfigHandle, 
			ref IntPtr buffer, 
			out int bufferSizeInWChars);

		[DllImport("CaptureConfiguration.dll")]
		public static extern void DeserializeCaptureConfiguration(IntPtr capConfigHandle, [MarshalAs(UnmanagedType.LPWStr)]String updatedCaptureConfiguration);


		/// <summary>
		/// Returns an empty list when the command-set lookup fails; otherwise it holds one entry
		/// per command index, in index order.
		/// </summary>
		public static ArrayList GetControlCommandInfo(String controlID, IntPtr capConfigHandle)
		{
			ArrayList commandInfo = new ArrayList();

			IntPtr controlCommandSetHandle = IntPtr.Zero;
			int result = GetControlCommandSetByName(capConfigHandle, controlID, ref controlCommandSetHandle);

			if(result == 0)
			{
				try
				{
					int numCommands = 0;
					result = GetNumControlCommands(controlCommandSetHandle, ref numCommands); 

					if(result == 0)
					{
						for(int i=0; i<numCommands; ++i)
						{
							// These defaults survive a failed read, so a command whose type read
							// fails still appears, with an empty type.
							String value = "";
							String type = "";
							String name = String.Empty;
							IntPtr nativeBuffer = IntPtr.Zero;

							result = GetControlCommandName(controlCommandSetHandle, i, ref nativeBuffer); 
							if(result == 0)
							{
								name = ConvertBuffer(nativeBuffer);
								// The buffer is freed right after conversion, and the same
								// nativeBuffer variable is then reused for the type and value
								// reads.
								DeleteString(nativeBuffer);
							}

							result = GetControlCommandType(controlCommandSetHandle, i, ref nativeBuffer); 
							if(result == 0)
							{
								type = ConvertBuffer(nativeBuffer); 
								DeleteString(nativeBuffer);
							}

							result = GetControlCommandValue(controlCommandSetHandle, i, ref nativeBuffer); 
							if(result == 0)
							{
								value = ConvertBuffer(nativeBuffer);
								DeleteString(nativeBuffer);
							}

							// Storing the index and control id lets SetControlCommandName and
							// UpdateControlCommand find this command again later.
							ControlCommandInfo commandInfoElement = new ControlCommandInfo(name, type, value, i, controlID);

							commandInfo.Add(commandInfoElement);
						}
					}
				}
				finally
				{
					//release the reference since we are done processing it
					DeleteControlCommandSet(controlCommandSetHandle);
				}
			}

			return commandInfo;
		}
		
		/// <summary>
		/// Public overload that takes a ControlCommandInfo; the call inside resolves to the private
		/// extern because its arguments are IntPtr handles and an int index.
		/// </summary>
		public static int SetControlCommandName(
			IntPtr capConfigHandle, 
			ControlCommandInfo controlCommandInfo, 
			String newName)
		{
			IntPtr controlCommandSetHandle = IntPtr.Zero;
			int result = GetControlCommandSetByName(capConfigHandle, controlCommandInfo.ControlId, ref controlCommandSetHandle);

			if(result == 0)
			{
				try
				{
					
					result = SetControlCommandName(capConfigHandle, controlCommandSetHandle, controlCommandInfo.Index, newName);
					if(result == 0)
					{
						// The managed copy changes only when the native call reports success, so
						// the two stay in step.
						controlCommandInfo.Name = newName;
					}
				}
				finally
				{
					//release the reference since we are done processing it
					DeleteControlCommandSet(controlCommandSetHandle);
				}
			}

			return result;
		}

		/// <summary>
		/// Follows the same pattern as SetControlCommandName, but changes name, value and type
		/// together, and applies the value to the info object with its new type.
		/// </summary>
		public static int UpdateControlCommand(
			IntPtr capConfigHandle, 
			ControlCommandInfo controlCommandInfo, 
			String newName,
			String newValue,
			String newType)
		{
			IntPtr controlCommandSetHandle = IntPtr.Zero;
			int result = GetControlCommandSetByName(capConfigHandle, controlCommandInfo.ControlId, ref controlCommandSetHandle);

			if(result == 0)
			{
				try
				{
					
					result = UpdateControlCommand(capConfigHandle, controlCommandSetHandle, controlCommandInfo.Index, newName, newValue, newType);
					if(result == 0)
					{
						controlCommandInfo.Name = newName;
						controlCommandInfo.SetValue(newType, newValue);
					}
				}
				finally
				{
					//release the reference since we are done processing it
					DeleteControlCommandSet(controlCommandSetHandle);
				}
			}

			return result;
		}

		/// <summary>
		/// A zero pointer yields String.Empty rather than null. PtrToStringAuto reads the buffer as
		/// Unicode on Windows NT-based systems.
		/// </summary>
		private static String ConvertBuffer(IntPtr nativeBuffer)
		{
			String str = String.Empty;

			if(nativeBuffer != IntPtr.Zero)
			{
				str = Marshal.PtrToStringAuto(nativeBuffer);
			}
			
			return str;
		}

		/// <summary>
		/// A symbol whose read fails is skipped, so the list can be shorter than the reported
		/// count.
		/// </summary>
		public static ArrayList GetReferencedSymbols(
			IntPtr capConfigHandle)
		{
			ArrayList referencedSymbols = new ArrayList();

			int numReferencedSymbols = 0;
			int result = GetNumReferencedSymbols(capConfigHandle, ref numReferencedSymbols); 

			if(result == 0)
			{
				for(int i=0; i<numReferencedSymbols; ++i)
				{
					IntPtr nativeBuffer = IntPtr.Zero;

					result = GetReferencedSymbol(capConfigHandle, i, ref nativeBuffer); 
					if(result == 0)
					{
						String str = ConvertBuffer(nativeBuffer);
						referencedSymbols.Add(str);
					}
				}
			}

			return referencedSymbols;
		}

		public static void SetLastCaptureError(IntPtr capConfigHandle, Exception exception)
		{
			Exception lastException = exception;
			// Reflection invocation wraps the real error in TargetInvocationException, so one
			// level is unwrapped to report the underlying message and stack trace.
			if(exception is TargetInvocationException && exception.InnerException != null)
			{
				lastException = exception.InnerException;
			}

			// The message and the stack trace are joined by a line break into one string for the
			// native error slot.
			String error = lastException.Message + System.Environment.NewLine + lastException.StackTrace;

			SetLastCaptureError(capConfigHandle, error);
		}
	}
}
