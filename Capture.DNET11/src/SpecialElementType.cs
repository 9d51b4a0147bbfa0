/*
 * Integer codes for the kind of special element a capture requests; None is the reset value.
 */
namespace Capture.DNET11
{
	public class SpecialElementType
	{
		public const int None = 0;
		public const int ScrollBarInfo = 1;
		public const int ComboListBoxInfo = 2;
		public const int IENavigationDropDown = 3;
		public const int MenuItemText = 4;
	}
}
