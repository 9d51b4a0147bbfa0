using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using Capture.DNET11;

namespace Capture.WPF3
{
	/// <summary>
	/// Stands in as a ListBoxItem for a child that a plain Panel shows without any item container.
	/// </summary>
	public class WPFImplicitItemWOItemContainer : WPFListBoxItem
	{
		#region Properties
		private WPFElement wpfChildElement = null;
		private WPFElement wpfParentElement = null;
		private int childItemIndex = -1;
		#endregion

		#region Constructor
		/// <summary>
		/// The base is built from the child's element info, so this item shares the child's
		/// framework element.
		/// </summary>
		public WPFImplicitItemWOItemContainer(WPFElement wpfChildElement, WPFElement wpfParentElement, int childItemIndex) : base(wpfChildElement.ElementInfo)
		{
			this.wpfChildElement = wpfChildElement;
			this.wpfParentElement = wpfParentElement;
			this.childItemIndex = childItemIndex;
		}
		#endregion

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			// We are in this situation because a Panel may be used instead of a ItemsControl-based container, 
			// as the non-ItemsControl-based container doesn't provide performance benefits or selection ability.

			// The only question is whether the object is a ListBoxItem.
			// I am making that decision here, as that is the developer's model we use.
			// However, we may choose not to create an implicit listboxitem knowing that is
			// an implicit element (label, etc). We could create a completely new 
			// archetype for these guys as the desktop 
			// versions (listengine, comboboxengine, etc) may have issues with ListBoxItems
			// not being wrapped in ListBoxes (particularly for object chooser).

			// Other archetypes are possible for this guy as well.

			if (wpfChildElement.GetArchetype() != "Label" || wpfChildElement.HasChildControls)
			{
				AddChildControl(wpfChildElement);
			}

			Rectangle screenRelativeRect = Rectangle.Empty;
			CapturedProperty rectProp = wpfChildElement.GetProperty("Screen Relative Rectangle");
			if (rectProp != null && rectProp.PropertyValueType == CapturedProperty.ValueType.TypeRectangle)
			{
				screenRelativeRect = (Rectangle)rectProp.PropertyValue;
			}

			// The item's bounds are the child's, or Rectangle.Empty when the child has no
			// rectangle property.
			base.AddBaseProperties(true, wpfChildElement.IsVisible(), wpfChildElement.IsFocused(), false, screenRelativeRect, screenRelativeRect, false, false);

			string text = string.Empty;
			CapturedProperty textProp = wpfChildElement.GetProperty("Text");
			if (textProp != null && textProp.PropertyValueType == CapturedProperty.ValueType.TypeString)
			{
				text = textProp.PropertyValue.ToString();
			}
			AddProperty("Text", false, text);

			AddProperty("Selected", false, false);

			// The index is relative to wpfParentElement as passed in, not to this item's own
			// position.
			SetItemIndex(wpfParentElement, childItemIndex);

			return 0;
		}
	}
}
