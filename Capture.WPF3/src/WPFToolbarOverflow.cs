/*
 * Captures a toolbar overflow panel as a context menu: archetype Menu, subtype ContextMenu, plus
 * menu properties once base collection succeeds. After base filtering succeeds, every child is
 * taken out and re-added wrapped by WPFToolBar.WrapChild.
 */
using Capture.DNET11;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Windows.Automation;

namespace Capture.WPF3
{
	public class WPFToolbarOverflow : WPFPanel
	{
		public WPFToolbarOverflow(WPFElementInfo elementInfo) : base(elementInfo, "Menu")
		{
		}

		public override string GetSubType()
		{
			return "ContextMenu";
		}

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int ireturn = base.CollectInformation(captureConfigHandle);
			if (ireturn == 0)
			{
				// Added only when base collection returned 0; any failure code passes through
				// unchanged.
				AddProperty("Menu Type", false, "Context");
				AddProperty("Tabs Allowed", false, false);
				AddProperty("Drawn In Client Area", false, false);
			}
			return ireturn;
		}

		protected override int DoPostCollectFiltering()
		{
			int ireturn = base.DoPostCollectFiltering();
			if (ireturn == 0)
			{
				// Have to wrap each child control with a toolbar.
				ArrayList ChildControlsToWrap = (ArrayList)childControls.Clone();
				// Cloning before Clear keeps the originals, so each child is re-added wrapped in
				// its first order.
				childControls.Clear();
				foreach (CaptureElement wpfChildElement in ChildControlsToWrap)
				{
					// Wrap all children in a toolbar.
					AddChildControl(WPFToolBar.WrapChild(wpfChildElement, elementInfo));
				}
			}
			return ireturn;
		}
	}
}
