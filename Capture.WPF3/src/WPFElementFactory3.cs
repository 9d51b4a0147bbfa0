using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Capture.WPF3
{
	/// <summary>
	/// Maps each WPF framework element to a capture element; a null result means no element is
	/// created for that node.
	/// </summary>
	public class WPFElementFactory3 : IWPFElementFactory
	{
		public WPFElementFactory3()
		{
		}

		/// <summary>
		/// Order matters: each check must come before its base types, for example NavigationWindow
		/// before Window, ToolBarOverflowPanel before Panel, ComboBoxItem and ListViewItem before
		/// ListBoxItem, ListView before ListBox, HeaderedItemsControl before ItemsControl, and
		/// Control last among the control types.
		/// </summary>
		public virtual WPFElement CreateWPFElement(WPFElementInfo elementInfo)
		{
			WPFElement wpfElement = null;
			if (elementInfo.FrameworkElement is NavigationWindow)
			{
				wpfElement = new WPFNavigationWindow(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Window)
			{
				wpfElement = new WPFWindow(elementInfo);
			}
			else if (elementInfo.FrameworkElement is GridViewColumnHeader)
			{
				wpfElement = new WPFListViewHeaderItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Button)
			{
				wpfElement = new WPFButton(elementInfo);
			}
			else if (elementInfo.FrameworkElement is CheckBox)
			{
				wpfElement = new WPFCheckBox(elementInfo);
			}
			else if (elementInfo.FrameworkElement is RadioButton)
			{
				wpfElement = new WPFRadioButton(elementInfo);
			}
			else if (elementInfo.FrameworkElement is TextBox)
			{
				wpfElement = new WPFTextBox(elementInfo);
			}
			else if (elementInfo.FrameworkElement is RichTextBox)
			{
				wpfElement = new WPFRichTextBox(elementInfo);
			}
				// Check for this situation. If this element is an overflow menu, go inside it.
			else if (elementInfo.FrameworkElement is ToolBarOverflowPanel)
			{
				wpfElement = new WPFToolbarOverflow(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Panel)
			{
				// Only create the panel if it is a clip-to-bounds panel.
				// The problem is that controls can reside in windows in the Panel subclasses
				// Such as Canvas, DockPanel, Grid, StackPanel, Viewport3d, WrapPanel.
				// Or they can reside inside popups that reside in no particular parent container.
				// This means that we have to make a difficult decision: some controls like those in
				// ToolStrips (which are based on popups mostly) are undetectable to AOM via CPAOM
				// as STIU doesn't seem to scan Canvas or the popups in the WPF Window tree.
				Panel panel = elementInfo.FrameworkElement as Panel;
				// Panels without clipping return null unless forced, so their children are scanned
				// without an extra panel level.
				if (panel.ClipToBounds || elementInfo.ForceCreation)
				{
					wpfElement = new WPFPanel(elementInfo);
				}
				else
				{
					wpfElement = null;
				}
			}
			else if (elementInfo.FrameworkElement is PasswordBox)
			{
				wpfElement = new WPFPasswordBox(elementInfo);
			}
			else if (elementInfo.FrameworkElement is InkCanvas)
			{
				wpfElement = new WPFInkCanvas(elementInfo);
			}
			else if (elementInfo.FrameworkElement is UserControl)
			{
				wpfElement = new WPFUserControl(elementInfo);
			}
			else if (elementInfo.FrameworkElement is DocumentViewerBase)
			{
				wpfElement = new WPFDocumentViewerBase(elementInfo);
			}
			else if (elementInfo.FrameworkElement is MenuItem)
			{
				wpfElement = new WPFMenuItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is TreeViewItem)
			{
				wpfElement = new WPFTreeViewItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ListViewItem)
			{
				wpfElement = new WPFListViewItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ComboBoxItem)
			{
				wpfElement = new WPFComboBoxItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ListBoxItem)
			{
				wpfElement = new WPFListBoxItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is StatusBarItem)
			{
				wpfElement = new WPFStatusBarItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is GroupBox)
			{
				wpfElement = new WPFGroupBox(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Expander)
			{
				wpfElement = new WPFExpander(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ComboBox)
			{
				wpfElement = new WPFComboBox(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Slider)
			{
				wpfElement = new WPFSlider(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ProgressBar)
			{
				wpfElement = new WPFProgressBar(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ScrollBar)
			{
				wpfElement = new WPFScrollBar(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Label)
			{
				wpfElement = new WPFLabel(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Controls.Image)
			{
				wpfElement = new WPFImage(elementInfo);
			}
			else if (elementInfo.FrameworkElement is TextBlock)
			{
				wpfElement = new WPFTextBlock(elementInfo);
			}
			else if (elementInfo.FrameworkElement is TabControl)
			{
				wpfElement = new WPFTabControl(elementInfo);
			}
			else if (elementInfo.FrameworkElement is TabItem)
			{
				wpfElement = new WPFTabItem(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Interop.HwndHost)
			{
				wpfElement = new WPFHwndHost(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Page)
			{
				wpfElement = new WPFPage(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ToolTip)
			{
				wpfElement = new WPFToolTip(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ContextMenu)
			{
				wpfElement = new WPFContextMenu(elementInfo);
			}
			else if (elementInfo.FrameworkElement is GridSplitter)
			{
				wpfElement = new WPFGridSplitter(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Thumb)
			{
				wpfElement = new WPFThumb(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ToggleButton)
			{
				// ToggleButton must come after CheckBox and RadioButton, which derive from it;
				// otherwise they would be captured as plain check buttons.
				wpfElement = new WPFToggleButton(elementInfo, "CheckButton", true);
			}
			else if (elementInfo.FrameworkElement is RepeatButton)
			{
				// Reached only for RepeatButtons that are not Buttons, since Button is tested
				// earlier.
				wpfElement = new WPFRepeatButton(elementInfo);
			}
			else if (elementInfo.FrameworkElement is TickBar)
			{
				wpfElement = new WPFTickBar(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Track)
			{
				wpfElement = new WPFTrack(elementInfo);
			}
			else if( elementInfo.FrameworkElement is Separator )
			{
				wpfElement = new WPFSeparator(elementInfo);
			}
			else if (elementInfo.FrameworkElement is GroupItem)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ScrollViewer)
			{
				wpfElement = new WPFScrollViewer(elementInfo);
			}
			 else if (elementInfo.FrameworkElement is ListView)
			{
				wpfElement = new WPFListView(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ListBox)
			{
				wpfElement = new WPFListBox(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ToolBar)
			{
				wpfElement = new WPFToolBar(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Menu)
			{
				wpfElement = new WPFMenu(elementInfo);
			}
			else if (elementInfo.FrameworkElement is TreeView)
			{
				wpfElement = new WPFTreeView(elementInfo);
			}
			else if (elementInfo.FrameworkElement is HeaderedItemsControl)
			{
				wpfElement = new WPFHeaderedItemsControl(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ItemsControl)
			{
				wpfElement = new WPFItemsControl(elementInfo);
			}
			else if (elementInfo.FrameworkElement is HeaderedContentControl)
			{
				// Checked after every specific ContentControl subclass above, so only unrecognised
				// headered content falls through to here.
				wpfElement = new WPFHeaderedContentControl(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ContentControl)
			{
				wpfElement = new WPFContentControl(elementInfo, "GenericControl");
			}
			else if (elementInfo.FrameworkElement is GridViewRowPresenterBase)
			{
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ItemsPresenter)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is ContentPresenter)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Decorator)
			{
				// Class borders, etc.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is AccessText)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Documents.FixedPage)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Documents.PageContent)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Documents.AdornerLayer)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Documents.Adorner)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is System.Windows.Shapes.Shape)
			{
				// Have to create for yukon and tfs.
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement is Control)
			{
				// Make the last one a control as a catch all.
				wpfElement = new WPFControl(elementInfo, "GenericControl");
			}
			// If the element is a framework element,  has a parent and the parent is a popup, create a popup.
			else if (elementInfo.FrameworkElement != null && elementInfo.FrameworkElement.Parent != null && elementInfo.FrameworkElement.Parent is System.Windows.Controls.Primitives.Popup)
            {
				wpfElement = new WPFPopup(elementInfo);
			}
			else if (elementInfo.FrameworkElement != null && FrameworkElementInheritsFrom(elementInfo.FrameworkElement.GetType(), "Microsoft.Windows.Themes.BulletChrome"))
			{
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else if (elementInfo.FrameworkElement != null && FrameworkElementInheritsFrom(elementInfo.FrameworkElement.GetType(), "Microsoft.Windows.Themes.ScrollChrome"))
			{
				wpfElement = CreateGenericWPFElementOnlyIfForced(elementInfo);
			}
			else
			{
				// Make the last one an element as the final catch all.
				wpfElement = new WPFElement(elementInfo, "GenericControl");
			}
			return wpfElement;
		}

		/// <summary>
		/// Recursively determines whether the specified framework element inherits from the specified type by name.
		/// </summary>
		/// <remarks>
		/// Note that this method uses the full type name (namespace and type name),
		/// compared without regard to case.
		/// </remarks>
		/// <param name="frameworkElementType"></param>
		/// <param name="fullTypeName"></param>
		/// <returns>Returns true if the type or it's base type, or so on, is equal to the type specified by fullTypeName.</returns>
		public static bool FrameworkElementInheritsFrom(Type frameworkElementType, string fullTypeName)
		{
			bool isFound = false;
			if (frameworkElementType != null)
			{
				// The third argument ignores case, so type names differing only in case still
				// match.
				if (String.Compare(frameworkElementType.FullName, fullTypeName, true) == 0)
				{
					isFound = true;
				}
				else if (frameworkElementType.BaseType != null)
				{
					isFound = FrameworkElementInheritsFrom(frameworkElementType.BaseType, fullTypeName);
				}
			}
			return isFound;
		}

		/// <summary>
		/// Issue with WPF is that there are portions of controls that you want to scan into, but who do not provide
		/// sufficient semantic information to be useful for verification.  One test is to see if the portion of the 
		/// control will take redirected input (not something like a grid) but will also accept commands from a user automation (other
		/// than clicking) such as Select, SetText.
		/// 
		/// When these situations arise, the element can be marked for forced creation, and we will create a generic 
		/// WPFElement for it (not a decorator). 
		/// </summary>
		/// <param name="elementInfo"></param>
		/// <returns></returns>
		protected WPFElement CreateGenericWPFElementOnlyIfForced(WPFElementInfo elementInfo)
		{
			WPFElement wpfElement = null;
			if (elementInfo.ForceCreation)
			{
				wpfElement = new WPFElement(elementInfo, "GenericControl");
			}
			return wpfElement;
		}
	}
}
