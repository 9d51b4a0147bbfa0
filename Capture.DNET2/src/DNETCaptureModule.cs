/*
 * Acts as the COM-visible entry point the host calls with window handles, stream pointers and
 * control tokens. Most methods catch exceptions and return an int status: 0 on success, or a
 * method-specific negative code. SetDllPath stores the directory used to load spyconfig.xml into
 * FilterSystem.Instance; that directory is also passed, with any override wrappers, to
 * CaptureModuleCollection.GetInstance. CaptureNETControl builds or reuses a CaptureElement for a
 * window and registers it in CapturedInfo.Instance under a token. TrySetSubmenu,
 * PostProcessNETControl, WriteNETControl and DeleteNETControl then act on that token.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using Accessibility;


namespace Capture.DNET2
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("E3F75C80-EBDD-4e94-883D-D76B69BD6467")]
	public class DNETCaptureModule : IDNETCaptureModule
	{
		/// <summary>
		/// Stays null until SetOverrideCaptureModuleWrappers is called, and is passed on every
		/// GetInstance call.
		/// </summary>
		private ArrayList overrideCaptureModuleWrappers = null;
		private string dllPath = String.Empty;

		public DNETCaptureModule()
		{
		}

		public int SetDllPath(string dllPath)
		{
			int result = 0;
			this.dllPath = dllPath;
			// LoadFilter swallows its own errors, so a missing or bad config file still lets this
			// return 0.
			LoadFilter();

			// Need this for load test record
			AppDomain.CurrentDomain.SetData("QAW_DNETCM", this);

			return result;
		}

		public int IsNETControl(IntPtr windowHandle, out bool isNETControl)
		{
			int result = 0;
			isNETControl = false;
			try
			{
				isNETControl = CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).IsNETControl(windowHandle);
			}
			catch (Exception)
			{
				isNETControl = false;
				// Reports -200 and a false flag when the lookup throws.
				result = -200;
			}

			return result;
		}	
	
		public int CaptureNETControl(IntPtr windowHandle, IntPtr captureConfigHandle, out String controlToken, out bool writeSelf, out bool writeWinAPIChildren)
		{
			int result = 0;
			controlToken = String.Empty;
			// Both flags default to true and stay true on any failure path.
			writeSelf = true;
			writeWinAPIChildren = true;
			try
			{
				CaptureElement captureElement = null;
				
				// When an element already exists for this handle, creation, control commands and
				// information collection are all skipped, and the existing element is registered
				// again.
				captureElement = CapturedInfo.Instance.GetCaptureElementFromHWND(windowHandle);
				if (captureElement == null)
				{
					// The steps run in order (create, perform control commands, collect
					// information), and each runs only if the previous one returned 0.
					result = CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).CreateCaptureElement(windowHandle, captureConfigHandle, ref captureElement);
					if (captureElement != null && result == 0)
					{
						result = captureElement.PerformControlCommands(captureConfigHandle);
						if (result == 0)
						{
							result = captureElement.CollectInformation(captureConfigHandle);
						}
					}
				}
				if (result == 0)
				{
					if (captureElement != null)
					{
						writeWinAPIChildren = captureElement.WriteWinAPIChildren();
						writeSelf = captureElement.WriteSelf();
						controlToken = CapturedInfo.Instance.AddCaptureElement(captureElement, windowHandle);
					}
					else
					{
						// A zero status with no element produced is reported as -216.
						result = -216;
					}
				}
			}
			catch (Exception e)
			{
				// Attach the info to the capture configuration
				CaptureConfiguration.SetLastCaptureError(captureConfigHandle, e);
				// The exception is recorded on the capture configuration before the generic -201
				// is returned.
				result = -201;
			}

			return result;
		}

		public int TrySetSubmenu(string controlToken, String submenuControlId, out bool isSet)
		{
			int result = 0;
			isSet = false;
			try
			{
				// An unknown token leaves isSet false and still returns 0.
				CaptureElement captureElement = CapturedInfo.Instance.GetCaptureElement(controlToken);
				if (captureElement != null)
				{
					isSet = captureElement.TrySetSubmenu(submenuControlId);
				}
			}
			catch (Exception)
			{
				result = -203;
			}

			return result;
		}

		public int PostProcessNETControl(String controlToken)
		{
			int result = 0;
			try
			{
				// An unknown token returns 0 without post-processing anything.
				CaptureElement captureElement = CapturedInfo.Instance.GetCaptureElement(controlToken);
				if (captureElement != null)
				{
					result = captureElement.PostProcess();
				}
			}
			catch (Exception)
			{
				result = -217;
			}

			return result;
		}

		public int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId)
		{
			int result = 0;
			try
			{
				result = CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).WriteControlHTML(windowHandle, stream, controlId);
			}
			catch (Exception)
			{
				result = -207;
			}

			return result;
		}

		public int WriteNETControl(String controlToken, IntPtr stream, int section)
		{
			int result = 0;
			try
			{
				CaptureElement captureElement = CapturedInfo.Instance.GetCaptureElement(controlToken);
				if (captureElement != null)
				{
					// Sections 1 to 4 write core info, properties, children and extras. Any other
					// section number, or an unknown token, writes nothing and returns 0.
					if (section == 1)
					{
						captureElement.WriteCoreInfo(stream);
					}
					else if (section == 2)
					{
						captureElement.WriteProperties(stream);
					}
					else if (section == 3)
					{
						captureElement.WriteChildren(stream);
					}
					else if (section == 4)
					{
						captureElement.WriteExtras(stream);
					}
				}
			}
			catch (Exception)
			{
				result = -202;
			}

			return result;
		}

		
		public int DeleteNETControl(String controlToken)
		{
			int result = 0;
			try
			{
				CapturedInfo.Instance.RemoveCaptureElement(controlToken);
			}
			catch (Exception)
			{
				result = -204;
			}

			return result;
		}

		public int CleanUpUnreferencedSymbols(IntPtr captureConfigHandle)
		{
			int result = 0;
			try
			{
				// Symbols held in CapturedInfo but absent from the configuration's referenced list
				// are removed.
				ArrayList referencedSymbols = CaptureConfiguration.GetReferencedSymbols(captureConfigHandle);
				CapturedInfo.Instance.RemoveUnreferencedSymbols(referencedSymbols);
			}
			catch (Exception)
			{
				result = -205;
			}

			return result;
		}

		public void SetOverrideCaptureModuleWrappers(ArrayList overrideCaptureModuleWrappers)
		{
			this.overrideCaptureModuleWrappers = overrideCaptureModuleWrappers;
		}

		private void LoadFilter()
		{
			try
			{
				// Load the filter from the config file
				SystemFilterBuilder filterBuilder = new SystemFilterBuilder();
				// With an empty dllPath, Path.Combine yields the relative name "spyconfig.xml".
				String configFilePath = System.IO.Path.Combine(dllPath, "spyconfig.xml");
				filterBuilder.LoadFilter(configFilePath, FilterSystem.Instance);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// None of the four load-test calls has a try/catch, so exceptions from
		/// CaptureModuleCollection reach the caller.
		/// </summary>
		public int StartLoadTestRecord()
		{
			return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).StartLoadTestRecord();
		}

		public int SuspendLoadTestRecord()
		{
			return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).SuspendLoadTestRecord();
		}

		public int ResumeLoadTestRecord()
		{
			return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).ResumeLoadTestRecord();
		}

		public int StopLoadTestRecord()
		{
			return CaptureModuleCollection.GetInstance(dllPath, overrideCaptureModuleWrappers).StopLoadTestRecord();
		}
	}
}
