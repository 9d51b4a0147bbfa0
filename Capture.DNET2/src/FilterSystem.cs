using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Capture.DNET2
{
    [ComVisible(false)]
    public class FilterSystem
    {
        public const string DEFAULTFILTER = "default";
        #region STATICS
        static private FilterSystem singltonInstance = new FilterSystem();
        #endregion

        #region MEMBERS
        private Hashtable classMap = new Hashtable();
        #endregion

        #region ctor
        public FilterSystem()
        {
        }
        #endregion
        #region Methods

        /// <summary>
        /// Finds a Class filter in the hastable which that corresponds to the given object.
        /// </summary>
        /// <param name="obj">the object to find a filter for.</param>
        /// <returns>The classfilter matching that object (the class itself or its superclass).
        /// If no filter can be found a default filter is returned.</returns>
        public ClassFilter FindFilter(object obj)
        {
            ClassFilter result = null;
            System.Type type = obj.GetType();
            System.Type baseType = type.BaseType;
            string key = type.FullName;
            string baseKey = baseType.FullName;

            // Lookup order is exact type first, then only the immediate base class, then the
            // "default" entry. A filter registered for a grandparent class is never matched.
            if (classMap.ContainsKey(key))
            {
                result = (ClassFilter)classMap[key];
            }
            else if (classMap.ContainsKey(baseKey))
            {
                result = (ClassFilter)classMap[baseKey];
            }
            else
            {
                // Hashtable returns null for a missing key, so callers get null if nothing is
                // registered under DEFAULTFILTER.
                result = (ClassFilter)classMap[FilterSystem.DEFAULTFILTER];
            }
            return result;
        }

        #endregion

        #region Properties

        public Hashtable ClassMap
        {
            get { return classMap; }
        }

        /// <summary>
        /// Shared instance created when the class is first used. The public constructor still
        /// allows separate instances with their own maps.
        /// </summary>
        public static FilterSystem Instance
        {
            get{ return singltonInstance; }
        }
 
        #endregion
    }
}
