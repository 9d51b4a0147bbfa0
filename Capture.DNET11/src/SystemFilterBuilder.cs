using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Capture.DNET11
{
	/// <summary>
	/// Reads spyconfig.xml into a FilterSystem. Each class element names a .NET type by its full
	/// name, or "default", and lists the public properties to capture for it:
	/// <code>
	/// &lt;spyconfig&gt;
	///   &lt;class name="System.Windows.Forms.Button"&gt;
	///     &lt;property name="DialogResult"/&gt;
	///   &lt;/class&gt;
	/// &lt;/spyconfig&gt;
	/// </code>
	/// </summary>
	[ComVisible(false)]
	public class SystemFilterBuilder
	{
		public SystemFilterBuilder()
		{
		}

		/// <summary>
		/// A class listed again replaces the earlier filter for it. A missing or broken file throws.
		/// </summary>
		public void LoadFilter(string spyconfigXmlPath, FilterSystem target)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(spyconfigXmlPath);

			foreach (XmlElement classElement in document.SelectNodes("/spyconfig/class"))
			{
				ClassFilter filter = new ClassFilter();
				filter.ClassName = classElement.GetAttribute("name");

				foreach (XmlElement propertyElement in classElement.SelectNodes("property"))
				{
					filter.PropertyFilters[propertyElement.GetAttribute("name")] = true;
				}

				target.ClassMap[filter.ClassName] = filter;
			}
		}
	}
}
