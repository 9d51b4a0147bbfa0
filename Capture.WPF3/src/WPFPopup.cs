using Capture.DNET11;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Capture.WPF3
{
	/// <summary>
	/// Popup content captured as a transient window that is always reported visible; it may later
	/// be regrouped as a submenu or tooltip.
	/// </summary>
	public class WPFPopup : WPFWindow
	{
		public WPFPopup(WPFElementInfo elementInfo) : base(elementInfo)
		{
		}

		/// <summary>
		/// Returns 0 without running any commands for the popup itself.
		/// </summary>
		public override int PerformControlCommands(IntPtr captureConfigHandle)
		{
			return 0;
		}

		public override bool IsVisible()
		{
			return true;
		}

		public override bool IsTransient()
		{
			return true;
		}

		private bool isPopupReconfigured = false;
		private bool shouldSetAsSubmenuInPostCollectFiltering = false;

		/// <summary>
		/// A nonzero result from the owner adoption or from SetAsSubmenu skips the child visibility
		/// check and is returned.
		/// </summary>
		protected override int DoPostCollectFiltering()
		{
			int ireturn = base.DoPostCollectFiltering();
			if (ireturn == 0)
			{
				// Some WPF controls use popups to display stuff.
				// Unfortunately, the popups don't seem to be assigned as children to the WPF controls.
				// This means that when we scan the FrameworkElement tree, we will miss these popups.
				// Or, more appropriately, we will follow alternate paths to get to the elements contained in the popups.
				// But this may be a problem with automated tests that use these elements as references later on.

				// Either way, we can check to see if this popup has an owner, and then let the owner
				// adopt this popup or in this case this popup is the window it contains inside.
				Popup wpfPopup = elementInfo.FrameworkElement.Parent as Popup;
				if (wpfPopup != null)
				{
					FrameworkElement templatedParent = wpfPopup.TemplatedParent as FrameworkElement;
					if (templatedParent != null)
					{
						// The owner is looked up in the HWND that hosts the templated parent,
						// since the popup has its own source.
						HwndSource hwndSource = PresentationSource.FromDependencyObject(templatedParent) as HwndSource;
						if (hwndSource != null && hwndSource.Handle != IntPtr.Zero)
						{
							WPFElement ownerWPFElement = SnapshotGenerator.WpfElementFromFrameworkElementInHwnd(templatedParent, hwndSource.Handle);
							IPopupOwner popupOwner = ownerWPFElement as IPopupOwner;
							if (popupOwner != null)
							{
								ireturn = popupOwner.SetPopup(this);
							}
						}
					}
				}

				if (shouldSetAsSubmenuInPostCollectFiltering)
				{
					// Runs after owner adoption so a deferred SetAsSubmenu call regroups the
					// children the owner left here.
					ireturn = SetAsSubmenu(true);
				}

				// Check if child controls are visible.
				if (ireturn == 0)
				{
					foreach (CaptureElement wpfChildControl in childControls)
					{
						CapturedProperty screenRelativeRectProperty = wpfChildControl.GetProperty("Screen Relative Rectangle");
						if (screenRelativeRectProperty != null)
						{
							Rectangle screenRelativeRect = (Rectangle)screenRelativeRectProperty.PropertyValue;

							// A single child extending past the popup's bounds marks the whole
							// popup not visible, for example a scrolled list with items outside
							// the visible area.
							if (!this.ScreenRelativeRectangle.Contains(screenRelativeRect))
							{
								AddProperty("Visible", false, false);
								break;
							}
						}
					}
				}
			}
			return ireturn;
		}

		/// <summary>
		/// Changes the WPFPopup into a ContextMenu (submenu).
		/// Only pass "now" if already called from within DoPostCollectFiltering.
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public int SetAsSubmenu(bool now)
		{
			int ireturn = 0;
			if (now)
			{
				if (!isPopupReconfigured)
				{
					isPopupReconfigured = true;
					// This is a submenu, not a separate window.
					this.archetype = "Menu";
					AddProperty("Subtype", false, "ContextMenu");
					AddProperty("Menu Type", false, "Context");
					AddProperty("Tabs Allowed", false, true);
					AddProperty("Drawn In Client Area", false, false);
					AddProperty("MDI Has Close Button", true, false);
					AddProperty("MDI Has Minimize Button", true, false);
					AddProperty("MDI Has Restore Button", true, false);

					// Find the list of toolbar buttons.
					// We'll get around three: line up, down and a statusbar.
					// We only want the item host.
					Predicate<WPFElement> criteria = delegate (WPFElement descendantWpfElement)
					{
						bool found = false;
						WPFScrollViewer wpfScrollViewer = descendantWpfElement as WPFScrollViewer;
						if (wpfScrollViewer != null)
						{
							found = wpfScrollViewer.ContainsItemsHostPanel;
						}
						return found;
					};
					// The depth of 1 limits adoption to the first matching scroll viewer level, so
					// nested viewers stay intact.
					ApplyToAllDescendantsByCriteria(WPFElement.AdoptChildOfWpfElement, criteria, 1);
					AdoptGrandChildrenOfAllChildrenByAutomationId(new string[] { "LineUp", "LineDown" });

					// Look for Panels with separators or menu items.
					List<WPFElement> itemsHostCandidates = new List<WPFElement>();
					// Any panel holding separators or menu items counts as an items host, even
					// when no scroll viewer was found.
					FindItemsHosts(this, null, new Type[] { typeof(WPFSeparator), typeof(WPFMenuItem) }, itemsHostCandidates);
					foreach (WPFElement itemsHostCandidate in itemsHostCandidates)
					{
						AdoptChildren(itemsHostCandidate);
					}

					// Go through all the children controls, and if a child control has only one child,
					// then replace the child with the child of child (HeaderedControls, statusbarItem, etc).
					AdoptGrandChildrenOfAllChildrenByArchetype("Menu");

					// For popups that are submenus of menubar or toolbar menus
					// we have to change items that are not menu items into menu items,
					// as the menubar or toolbar will refuse to let them be clicked.
					List<CaptureElement> childControlsToRemove = new List<CaptureElement>();
					for (int index = 0; index < childControls.Count; index++)
					{
						WPFElement childWPFElement = childControls[index] as WPFElement;
						if (childWPFElement != null)
						{
							if (childWPFElement is WPFSeparator)
							{
								// Separators are wrapped rather than dropped so the item order and
								// count still match the menu.
								childControls[index] = WPFToolBar.WrapChild(childWPFElement, ElementInfo);
							}
							else if (!(childWPFElement is WPFMenuItem))
							{
								// Only wrap those that are directly controlled by ItemsControl (like ListBoxItems).
								// Otherwise, the controls are inside a panel, and in the Items collection for the itemscontrol.
								// As the itemscontrol doesn't recognize them, they will be unclickable again.
								ItemsControl wpfItemsControl = ItemsControl.GetItemsOwner(childWPFElement.ElementInfo.FrameworkElement);
								if (wpfItemsControl != null)
								{
									childControls[index] = WPFToolBar.WrapChild(childWPFElement, ElementInfo);
								}
								else
								{
									// Removal is deferred because childControls is being indexed
									// in this loop.
									childControlsToRemove.Add(childWPFElement);
								}
							}
						}
					}
					foreach (CaptureElement childControlToRemove in childControlsToRemove)
					{
						childControls.Remove(childControlToRemove);
					}
				}
			}
			else
			{
				shouldSetAsSubmenuInPostCollectFiltering = true;
			}
			return ireturn;
		}

		/// <summary>
		/// Keeps only scroll viewers and ListBoxItems under the popup.
		/// </summary>
		public void RemoveUnNecessaryNonComboboxChildren()
		{
			// Sometimes WPF ComboboxItems get placed as a child of a popup.

			// There are always two elements that we don't need: 
			// the ComboBox ScrollViewer > item host without children
			// and sometimes the ItemsControl ScrollViewer (if a skinning) > contentpresenter > scrollviewer > item host, with children we don't need.
			
			// Remove all the item host children.
			bool hasItemsControlScrollViewer = childControls.Count == 1 && childControls[0] is WPFScrollViewer;
			Predicate<WPFElement> criteria = delegate (WPFElement descendantWpfElement)
			{
				// Remove all but ListBoxItems.
				return !(descendantWpfElement is WPFScrollViewer || descendantWpfElement is WPFListBoxItem);
			};
			int depth = 1;
			if (hasItemsControlScrollViewer)
			{
				// A single scroll viewer child means the extra ItemsControl layer is present, so
				// pruning goes one level deeper.
				depth = 2;
			}
			RemoveAllDescendantsByCriteria(criteria, depth);
		}

		/// <summary>
		/// Skipped if the popup has already been made a submenu; the two roles exclude each other.
		/// </summary>
		public void SetAsToolTip()
		{
			if (!isPopupReconfigured)
			{
				isPopupReconfigured = true;

				// A tooltip lets clicks pass through.
				AddProperty("Click Through", true, true);
			}
		}
	}
}
