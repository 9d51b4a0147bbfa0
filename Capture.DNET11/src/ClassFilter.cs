using System.Collections;

namespace Capture.DNET11
{
    /// <summary>
    /// A custom filter for blocking/filtering out specific classes and/or properties on those classes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ClassFilter
    {
        /// <summary>
        /// An empty name is the default until a name is assigned, so a new filter matches no named
        /// class.
        /// </summary>
        private string className = "";
        /// <summary>
        /// The table is created once and only exposed through a getter, so callers fill it in place
        /// rather than replacing it.
        /// </summary>
        private Hashtable propertyFilters = new Hashtable();

        /// <summary>
        /// The name of the class that this filter applies to.
        /// </summary>
        public string ClassName
        {
            set
            {
                this.className = value;
            }
            get
            {
                return this.className;
            }
        }

        /// <summary>
        /// A map of names and property filters to specify which properties to include and not include.
        /// </summary>
        public System.Collections.Hashtable PropertyFilters
        {
            get
            {
                return this.propertyFilters;
            }
        }
    }
}
