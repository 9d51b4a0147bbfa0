/*
 * Declares hand-written COM interop types for UI Automation in the
 * Capture.Interop.UIAutomationCore namespace: two enums, plus the IUIAutomation and
 * IUIAutomationCacheRequest interfaces. Both interfaces are IUnknown-based ComImport declarations
 * with fixed Guids, so the runtime calls each member through the native vtable in declaration
 * order. Named members sit at their native slot positions, and each slot the program does not call
 * is held by a _Reserved placeholder method. Callers get cache requests and conditions from
 * IUIAutomation and configure a request through IUIAutomationCacheRequest, whose
 * AutomationElementMode property uses the enum declared here.
 */
#pragma warning disable 1591


namespace Capture.Interop.UIAutomationCore
{
    #region Missing pre-defined COM Interfaces

    // *********************************************************
    // Missing from UIAutomationCore.dll ... adding these interface definitions [0001]
    // *********************************************************
    //
    // Add the missing COM definitions into the Capture.Interop.UIAutomationCore namespace
    //

    #region Added enumerations

    public enum AutomationElementMode
    {
        /// <summary>
        /// The explicit values are what cross the COM boundary as the enum's integer, so they must
        /// stay as written; renumbering would change what the native side receives.
        /// </summary>
        AutomationElementMode_None = 0,
        AutomationElementMode_Full = 1,
    }

    /// <summary>
    /// These four values are marshaled as plain integers, so reordering or renumbering the members
    /// would misread any state returned by native code.
    /// </summary>
    public enum ExpandCollapseState
    {
        ExpandCollapseState_Collapsed = 0,
        ExpandCollapseState_Expanded = 1,
        ExpandCollapseState_PartiallyExpanded = 2,
        ExpandCollapseState_LeafNode = 3,
    }

    #endregion Added enumeration

    #endregion Missing pre-defined COM Interfaces

    #region NoPIA Unresolved Interfaces

    // *********************************************************
    // UIA interfaces that are failing with NoPIA resolution [0002]
    // *********************************************************
    // The following UIA COM interfaces are not properly resolved with the NoPIA compilation
    // These interface definitions must be defined manually.
    //
    // Exception when attempting to execute GetCachedPattern([In]    int    patternId)
    // Exception from HRESULT: 0x8004101F (NativeMethods.UIA_INVALIDOPERATION_E...
    // Note: this was not successfully resolved even with the auto-interface marshling attibute
    //       that works for other interfaces
    //
    //    IUIAutomation
    //    IUIAutomationCacheRequest
    //

    #endregion NoPIA Unresolved Interfaces


    // *********************************************************
    // UIA interface definitions manually defined for custom interop [0003]
    // *********************************************************
    //
    // If not resolved with NoPIA use PIA assembly the definitions below will resolve the errors
    //
    #region POI prefix interface decorations

    #region UIA_Interfaces

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("30CBE57D-D9D0-452A-AB13-7AC5AC4825EE")]
    public interface IUIAutomation
    {
        /// <summary>
        /// Each _Reserved method stands for exactly one native vtable slot and is not meant to be
        /// called. Because the interface is IUnknown-based, these three push ElementFromHandle to
        /// the fourth slot after the IUnknown methods. Removing, adding or reordering any
        /// placeholder shifts every later member onto a different native method.
        /// </summary>
        void _Reserved01();
        void _Reserved02();
        void _Reserved03();

        /// <summary>
        /// The window handle goes in as a raw IntPtr, and the returned element comes back as a COM
        /// interface pointer.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationElement ElementFromHandle(
            [System.Runtime.InteropServices.In] System.IntPtr hwnd);

        /// <summary>
        /// tagPOINT is passed by value as a struct, so its field layout must match the native
        /// POINT.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationElement ElementFromPoint(
            [System.Runtime.InteropServices.In] tagPOINT pt);

        /// <summary>
        /// These nine placeholders keep the RawViewCondition getter at its native slot; what
        /// matters is how many there are, not what they are called.
        /// </summary>
        void _Reserved04();
        void _Reserved05();
        void _Reserved06();
        void _Reserved07();
        void _Reserved08();
        void _Reserved09();
        void _Reserved10();
        void _Reserved11();
        void _Reserved12();

        /// <summary>
        /// A get-only property takes a single slot for its getter. Adding a setter here would
        /// insert an extra slot and shift every member below it.
        /// </summary>
        IUIAutomationCondition RawViewCondition
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        void _Reserved13();
        void _Reserved14();

        /// <summary>
        /// Returns a new cache request as an interface pointer, which is then configured through
        /// IUIAutomationCacheRequest.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationCacheRequest CreateCacheRequest();

        void _Reserved15();
        void _Reserved16();

        /// <summary>
        /// UnmanagedType.Struct sends the boxed value as a VARIANT, so the object must be a type
        /// the interop layer can convert to a VARIANT, such as an int or a string.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationCondition CreatePropertyCondition(
            [System.Runtime.InteropServices.In] int propertyId, 
            [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] 
            object value);

        void _Reserved17();

        /// <summary>
        /// Both conditions are passed as interface pointers, and the returned condition combines
        /// them.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationCondition CreateAndCondition(
            [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] 
            IUIAutomationCondition condition1, 
            [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] 
            IUIAutomationCondition condition2);

        /// <summary>
        /// The parameter has no MarshalAs, so the array uses the default COM array marshaling, a
        /// SAFEARRAY of interface pointers.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationCondition CreateAndConditionFromArray(
            [System.Runtime.InteropServices.In] IUIAutomationCondition[] conditions);

        void _Reserved18();

        /// <summary>
        /// New members can only be added after this one, with placeholders for any native slots
        /// they skip, so that earlier members keep their positions.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationCondition CreateOrCondition(
            [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] 
            IUIAutomationCondition condition1, 
            [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] 
            IUIAutomationCondition condition2);
    }

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("B32A92B5-BC25-4078-9C08-D7EE95C48E03")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IUIAutomationCacheRequest
    {
        /// <summary>
        /// The slot order must follow the native cache request: AddProperty, AddPattern, Clone, then the
        /// getter and setter of each property.
        /// </summary>
        void AddProperty([System.Runtime.InteropServices.In] int propertyId);
        void AddPattern([System.Runtime.InteropServices.In] int patternId);

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationCacheRequest Clone();

        /// <summary>
        /// The TreeScope value travels as its enum integer in both directions; the setter's
        /// parameter is in-only.
        /// </summary>
        TreeScope TreeScope
        {
            get;
            [param: System.Runtime.InteropServices.In]
            set;
        }

        /// <summary>
        /// The filter condition is marshaled as an interface pointer on both get and set.
        /// </summary>
        IUIAutomationCondition TreeFilter
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// Uses the AutomationElementMode enum declared above, whose values 0 and 1 are what the
        /// setter passes to native code.
        /// </summary>
        AutomationElementMode AutomationElementMode
        {
            get;
            [param: System.Runtime.InteropServices.In]
            set;
        }
    }


    #endregion UIA_Interfaces

    #endregion POI prefix interface decorations


}
