/*
 * Builds capture elements for window handles that WindowHandleInfo reports as WPF; any other
 * handle gets false, or 0 with a null element. Both public paths pair the stored dllPath with a
 * fresh factory from CreateWPFElementFactory in a SnapshotGenerator. IsNETControl only asks
 * whether a snapshot is possible, passing IntPtr.Zero as the config handle. CreateCaptureElement
 * generates the snapshot and returns its root element through the ref parameter. Subclasses
 * override the factory method to change which element classes get built.
 */
using System;
using System.Windows;
using Capture.DNET11;

namespace Capture.WPF3
{
	public class WPFCaptureModule3 : ICaptureModule
	{
		#region Constructor
		/// <summary>
		/// Set only by the constructor and passed to every SnapshotGenerator this module creates.
		/// </summary>
		protected readonly string dllPath = string.Empty;

		public WPFCaptureModule3(string dllPath)
		{
			this.dllPath = dllPath;
		}
		#endregion

		#region Methods
		public virtual bool IsNETControl(IntPtr windowHandle)
		{
			bool isNETControl = false;
			WindowHandleInfo windowHandleInfo = new WindowHandleInfo(windowHandle);
			if (windowHandleInfo.IsWPFWindowHandle)
			{
				IWPFElementFactory wpfElementFactory = CreateWPFElementFactory();
				SnapshotGenerator snapshotGenerator = new SnapshotGenerator(windowHandleInfo, dllPath, IntPtr.Zero, wpfElementFactory);
				isNETControl = snapshotGenerator.IsSnapshotPossibleForWindowHandle();
			}
			return isNETControl;
		}

		public virtual int CreateCaptureElement(IntPtr windowHandle, IntPtr captureConfigHandle, ref CaptureElement capElement)
		{
			int ireturn = 0;
			// Cleared first so the caller sees null for a non-WPF handle or a failed snapshot.
			capElement = null;
			WindowHandleInfo windowHandleInfo = new WindowHandleInfo(windowHandle);
			if (windowHandleInfo.IsWPFWindowHandle)
			{
				IWPFElementFactory wpfElementFactory = CreateWPFElementFactory();
				SnapshotGenerator snapshotGenerator = new SnapshotGenerator(windowHandleInfo, dllPath, captureConfigHandle, wpfElementFactory);
				ireturn = snapshotGenerator.GenerateSnapshot();
				// Only 0 counts as success; any other code goes back unchanged while capElement
				// stays null.
				if (ireturn == 0)
				{
					capElement = snapshotGenerator.RootWPFElement;
				}
			}
			return ireturn;
		}

		public int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId)
		{
			return 0;
		}

		/// <summary>
		/// A new factory is made on each call, so no factory state is shared between snapshots.
		/// </summary>
		protected virtual IWPFElementFactory CreateWPFElementFactory()
		{
			return new WPFElementFactory3();
		}
		#endregion
	}
}
