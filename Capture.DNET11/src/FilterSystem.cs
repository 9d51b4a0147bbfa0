/*
 * Maps type full names to ClassFilter objects in a Hashtable that callers fill through ClassMap,
 * shared through the static Instance. FindFilter picks a filter for an object by its exact type,
 * then its direct base type, then the "default" entry.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	[ComVisible(false)]
	public class FilterSystem
	{
		private static FilterSystem singltonInstance = new FilterSystem();
		public const string DEFAULTFILTER = "default";
		private Hashtable classMap = new Hashtable();

		public FilterSystem()
		{
			
		}

		public ClassFilter FindFilter( object obj)
		{
			ClassFilter   filter = null;
			Type      type = obj.GetType();
			Type      superType = type.BaseType;
			String    fullname = type.FullName;
			// obj must not be null, and must not be a plain System.Object, whose BaseType is null;
			// only one base level is checked.
			String    superName = superType.FullName;
			
			// Try the exact type, then its base type, then the default filter
			if ( classMap.ContainsKey( fullname))
			{
				filter = (ClassFilter) classMap[ fullname];
			}
			else if ( classMap.ContainsKey( superName))
			{
				filter = (ClassFilter) classMap[ superName];
			}
			else
			{
				// Hashtable's indexer returns null for a missing key, so with no "default" entry
				// this yields null.
				filter = (ClassFilter) classMap[ DEFAULTFILTER];
			}
			
			return filter;
		}
		
		public Hashtable   ClassMap
		{
			get {return classMap;}
		}
		
		public static FilterSystem Instance
		{
			get { return singltonInstance;}
		}

	}
}
