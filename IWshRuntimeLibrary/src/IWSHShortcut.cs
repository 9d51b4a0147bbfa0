/*
 * Gives managed code a late-bound view of a COM shortcut object, so it can read and set its
 * description, icon location and target path and then call Save. The interface is IDispatch-only,
 * so each call is routed by its DispId rather than by a vtable slot. That means the DispId values,
 * not the order of the members, must match the COM object.
 */
#pragma warning disable 1591

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// ComImport marks this as an interface that only a COM object implements, identified to COM by
    /// the Guid below.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Reflection.DefaultMemberAttribute("FullName")]
    public interface IWshShortcut
    {
        string Description
        {
            // The getter and setter share DispId 1001 because IDispatch tells a property get from
            // a put by invoke flags. Strings cross as BSTR.
            [System.Runtime.InteropServices.DispIdAttribute(1001)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1001)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        string IconLocation
        {
            [System.Runtime.InteropServices.DispIdAttribute(1003)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1003)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        string TargetPath
        {
            [System.Runtime.InteropServices.DispIdAttribute(1005)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1005)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// Save is dispatched by DispId 2001 and takes no arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2001)]
        void Save();
    }
}
