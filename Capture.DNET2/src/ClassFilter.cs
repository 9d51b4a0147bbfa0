/*
 * Pairs a class name with a hashtable of property filters; the table cannot be replaced, only
 * filled in place through its getter.
 */
using System.Collections;

namespace Capture.DNET2
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ClassFilter
	{
		private string className = "";
		private Hashtable propertyFilters = new Hashtable();

		public ClassFilter()
		{
		}

		public string ClassName
		{
			get
			{
				return className;
			}
			set
			{
				className=value;
			}
		}

		public Hashtable PropertyFilters
		{
			get
			{
				return propertyFilters;
			}
		}
	}
}
