/*
 * Wraps WinForms controls as captured elements. CaptureControl turns a Control into base,
 * scroll-bar, generic and reflected properties; it also decides whether a GenericControl should
 * use MSAA capture assistance and handles the Focus command. Each subclass first calls its base
 * CollectInformation and adds type-specific properties only when that returns SUCCESS. The button
 * classes decode the Win32 BS_ style bits, and CaptureListBox turns every item into a
 * CaptureListBoxItem child and decodes the LBS_ style bits. CaptureCheckedListBox adds a
 * synthesized check-box child under each item, and each subclass casts the wrapped control to the
 * concrete WinForms type it expects.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Accessibility;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Base wrapper for any Control. Subclasses rely on the protected control field and on this
    /// class's CollectInformation having added the generic properties first.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class CaptureControl : CaptureMSAAElement
    {
        /// <summary>
        /// Set by the constructor; GetIAccessible, GetDotNETInvocationTarget, the reflection reads
        /// and all subclasses work on this instance.
        /// </summary>
        protected Control control = null;
        /// <summary>
        /// Recomputed at the start of every CollectInformation and returned by
        /// UseMSAACaptureAssistance.
        /// </summary>
        bool useMSAACaptureAssistance = false;

        /// <summary>
        /// ControlID is the window handle written as a number. Reading Handle creates the window if
        /// the control has none yet, and a null control throws before the field is set.
        /// </summary>
        public CaptureControl(Control control, string archetype) : base(control.Handle.ToString(), archetype)
        {
            this.control = control;
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Must be decided before base.CollectInformation, which passes
            // UseMSAACaptureAssistance on to the accessible capture.
            useMSAACaptureAssistance = false;
            if (control != null)
            {
                // Only GenericControl wrappers may switch to MSAA assistance, and only when no
                // child control owns a window distinct from this one. Example: a custom control
                // with no children turns assistance on, while one that hosts a TextBox turns it
                // off.
                if (archetype == "GenericControl")
                {
                    // Determine if we can abandon the Generic Control capture in favor of just MSAA semantics?
                    useMSAACaptureAssistance = true;
                    foreach (Control childControl in control.Controls)
                    {
                        // Reading a child's Handle can create that child's window. A zero handle,
                        // or one equal to the parent's, does not count as a separate window.
                        if (childControl.Handle != IntPtr.Zero && childControl.Handle != control.Handle)
                        {
                            useMSAACaptureAssistance = false;
                            break;
                        }
                    }
                }
            }

            // Collect base class's properties
            int rc = base.CollectInformation(captureConfigHandle);

            if (rc == Errors.SUCCESS)
            {
                WindowHandleInfo wh = new WindowHandleInfo(control.Handle);

                // Assign AddBaseProperties
                bool enabled = control.Enabled;
                bool visible = control.Visible;
                bool focused = control.Focused;

                Control parentControl = control.Parent;
                Rectangle screenRect = control.Bounds;
                // Bounds are relative to the parent, so they are mapped through the parent's
                // client area. Example: Bounds at (10, 20) in a parent whose client origin is at
                // screen (100, 200) gives (110, 220). Without a parent, a child window takes its
                // screen coordinates from the window handle, and a top-level window keeps Bounds
                // unchanged.
                if (parentControl != null)
                {
                    screenRect = parentControl.RectangleToScreen(screenRect);
                }
                else
                {
                    if (!wh.IsTopLevel)
                    {
                        screenRect = wh.ScreenRelativeCoordinates;
                    }
                }
                // The client area is converted to screen coordinates through the control itself,
                // independently of the parent-based path above.
                Rectangle clientScreenRectangle = control.RectangleToScreen(control.ClientRectangle);

                AddBaseProperties(enabled, visible, focused, false, screenRect, clientScreenRectangle, false, false);

                // Call NativeUtils' standard Scroll Bar helpers
                NativeUtils.HorizontalScrollBarSetProperties(HorizontalScrollBar, wh);
                NativeUtils.VerticalScrollBarSetProperties(VerticalScrollBar, wh);

                // Assign AddScrollBarProperties
                AddUpdateScrollBarProperties();

                string netClassName = control.GetType().FullName;

                // Assign GENERIC properties
                AddProperty("Name", false, control.Name);
                AddProperty("Dot NET Class Name", false, netClassName);
                AddProperty("Parent Relative Rectangle", false, control.Bounds);
                AddProperty("Window Class", false, wh.WindowClassName);
                AddProperty("Can Resize", false, wh.CanResize);

                AddProperty("Border Width", false, wh.BorderWidth);
                AddProperty("Border Height", false, wh.BorderHeight);
                // The handle id is recorded only for child windows, never for top-level ones.
                if (!wh.IsTopLevel)
                {
                    AddProperty("Window Handle Id", false, wh.WindowHandleId);
                }

                // Property names configured for this control's class are read by reflection. With
                // no filter, no extra properties are added, and a reflection failure becomes this
                // method's return code.
                ClassFilter controlFilter = FilterSystem.Instance.FindFilter(control);
                if (controlFilter != null)
                {
                    rc = CaptureSpyConfigProperties(controlFilter.PropertyFilters.Keys);
                }
            }
            return rc;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int rc = base.PerformControlCommands(captureConfigHandle);

            if (rc == Errors.SUCCESS)
            {
                // Focus is attempted only when the control can take focus, WindowHandleInfo
                // reports a tab stop, and the call runs on the thread that owns the window.
                // Otherwise a Focus command is left untouched, rc stays SUCCESS and the loop
                // continues.
                bool canFocus = false;
                if (control != null)
                {
                    WindowHandleInfo wh = new WindowHandleInfo(control.Handle);

                    // We hope that the containing layer makes sure that commands are invoked on the correct thread?
                    canFocus = control.CanFocus && wh.IsTabStop && wh.ThreadId == NativeUtils.GetCurrentThreadId();
                }

                // Add support for commands independent of method/property names from other layers.
                bool commandProcessed = false;
                ArrayList controlCommands = CaptureConfiguration.GetControlCommandInfo(ControlID, captureConfigHandle);
                for (int i = 0; i < controlCommands.Count; i++)
                {
                    ControlCommandInfo controlCommand = (ControlCommandInfo) controlCommands[i];
                    if (controlCommand.Name == "Focus")
                    {
                        // DNET API: void Focus();
                        if (canFocus)
                        {
                            try
                            {
                                // Exceptions from Control.Focus are swallowed, and the finally
                                // block marks the command processed even when focusing threw.
                                control.Focus();
                            }
                            catch {} // Some controls throw when you attempt to focus them (e.g. DataGridViewCellEditControl)
                            finally
                            {
                                commandProcessed = true;
                            }
                        }
                    }

                    if (commandProcessed)
                    {
                        // Mark the first command processed.  Any subsequent commands should be marked as noops.
                        rc = CaptureConfiguration.UpdateControlCommand(captureConfigHandle, controlCommand, "NoOp", controlCommand.Name, "STRING");
                        // A failed rewrite leaves its own error code in rc, and that code is
                        // returned.
                        if (rc == Errors.SUCCESS)
                        {
                            // Tell the caller that the command object's name was marked as a noop so subsequent Control classes do not process the same
                            //   control command, twice (like System.Windows.Forms.Control 'Focus').
                            rc = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
                        }
                    }

                    // Both the restart code and any error end the loop, so at most one Focus
                    // command is handled per call.
                    if (rc != Errors.SUCCESS)
                    {
                        break;
                    }
                }
            }

            return rc;
        }

        protected override object GetDotNETInvocationTarget()
        {
            return control;
        }

        protected override bool UseMSAACaptureAssistance()
        {
            return useMSAACaptureAssistance;
        }

        /// <summary>
        /// Any exception from AccessibilityObject yields null, which CaptureMSAAElement treats as
        /// having no accessible object.
        /// </summary>
        public override IAccessible GetIAccessible()
        {
            IAccessible accessibleObject = null;
            try
            {
                accessibleObject = control.AccessibilityObject;
            }
            catch (Exception)
            {
            }

            return accessibleObject;
        }

        /// <summary>
        /// Reads each named public instance property from the live control. Example: "Text" yields
        /// its string, a null value or a write-only property yields "-", and an indexed property
        /// yields "[]". A name that matches no property is skipped.
        /// </summary>
        private int CaptureSpyConfigProperties(ICollection propertyNames)
        {
            int rc = Errors.SUCCESS;

            try
            {
                if (control != null)
                {
                    Hashtable values = new Hashtable();
                    Type controlClassType = control.GetType();

                    foreach (String propertyName in propertyNames)
                    {
                        PropertyInfo property = null;

                        // When a property hides a base class property, two properties with the same name may exist; the first one found is used.
                        MemberInfo[] members = controlClassType.GetMember(propertyName, MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance);
                        if (members.Length > 0)
                        {
                            property = (PropertyInfo) members[0];
                        }

                        if (property != null)
                        {
                            // This placeholder is kept when the property cannot be read or reads
                            // as null.
                            object value = "-";
                            // An exception while reading one property drops just that property;
                            // the others are still captured.
                            try
                            {
                                ParameterInfo[] indexParameters = property.GetIndexParameters();
                                bool isIndexedProperty = indexParameters != null && indexParameters.Length > 0;
                                if (property.CanRead)
                                {
                                    if (isIndexedProperty)
                                    {
                                        value = "[]";
                                    }
                                    else
                                    {
                                        object propValue = property.GetValue(control, null);
                                        if (propValue != null)
                                        {
                                            value = propValue;
                                        }
                                    }
                                }

                                // A name listed more than once is added only once, with the first
                                // value read.
                                if (!values.ContainsKey(propertyName))
                                {
                                    values.Add(propertyName, value);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Properties are added in Hashtable enumeration order, which need not match
                    // the order of the filter's names.
                    foreach (String propertyName in values.Keys)
                    {
                        AddProperty(propertyName, false, values[propertyName]);
                    }
                }
                else
                {
                    // With no control, a single flag property is added instead of the reflected
                    // ones.
                    AddProperty("DotNETControlGone", true, true);
                }
            }
            catch (Exception)
            {
                // Any exception outside the per-property reads becomes this error code, which
                // CollectInformation returns.
                rc = ErrorCodes.ERROR_DNETCAPTURE_SPYCONFIGPROPS_EXCEPTION;
            }

            return rc;
        }
    }
    
    /// <summary>
    /// Adds Text plus decoded Win32 button style bits. The wrapped control must be a ButtonBase, or
    /// the cast in CollectInformation throws.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class CaptureButtonBase : CaptureControl
    {
        // General style bits from WinUser.h
        const uint BS_PUSHBUTTON = 0x00000000; // 0L
        const uint BS_DEFPUSHBUTTON = 0x00000001; // 1L
        const uint BS_CHECKBOX = 0x00000002; // 2L
        const uint BS_AUTOCHECKBOX = 0x00000003; // 3L
        const uint BS_RADIOBUTTON = 0x00000004; // 4L
        const uint BS_3STATE = 0x00000005; // 5L
        const uint BS_AUTO3STATE = 0x00000006; // 6L
        const uint BS_GROUPBOX = 0x00000007; // 7L
        const uint BS_USERBUTTON = 0x00000008; // 8L
        const uint BS_AUTORADIOBUTTON = 0x00000009; // 9L
        const uint BS_PUSHBOX = 0x0000000A; // 10L
        const uint BS_OWNERDRAW = 0x0000000B; // 11L
        const uint BS_TYPEMASK = 0x0000000F; // 15L
        const uint BS_LEFTTEXT = 0x00000020; // 32L
        const uint BS_TEXT = 0x00000000; // 0L
        const uint BS_ICON = 0x00000040; // 64L
        const uint BS_BITMAP = 0x00000080; // 128L
        const uint BS_LEFT = 0x00000100; // 256L
        const uint BS_RIGHT = 0x00000200; // 512L
        const uint BS_CENTER = 0x00000300; // 768L
        const uint BS_TOP = 0x00000400; // 1024L
        const uint BS_BOTTOM = 0x00000800; // 2048L
        const uint BS_VCENTER = 0x00000C00; // 3072L
        const uint BS_PUSHLIKE = 0x00001000; // 4096L
        const uint BS_MULTILINE = 0x00002000; // 8192L
        const uint BS_NOTIFY = 0x00004000; // 16384L
        const uint BS_FLAT = 0x00008000; // 32768L
        /// <summary>
        /// Same bit as BS_LEFTTEXT, so Style Left Text and Style Right Button always report the
        /// same value.
        /// </summary>
        const uint BS_RIGHTBUTTON = BS_LEFTTEXT;

        public CaptureButtonBase(Control control, string archetype) : base(control, archetype)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Collect base class's properties
            int rc = base.CollectInformation(captureConfigHandle);

            if (rc == Errors.SUCCESS)
            {
                ButtonBase button = (ButtonBase) control;
        
                string text = button.Text;
                AddProperty("Text", false, text);

                CollectLegacyWin32ButtonStyleProperties(this, control);
            }

            return rc;
        }

        /// <summary>
        /// Takes the target element and the control separately: the style is read from ctrl's
        /// window handle, and the properties are added to capturedControl.
        /// </summary>
        public static void CollectLegacyWin32ButtonStyleProperties(CaptureControl capturedControl, Control ctrl)
        {
            WindowHandleInfo wh = new WindowHandleInfo(ctrl.Handle);
            uint style = wh.Style;

            // The type values 0x0 to 0xB share the low four bits and are not separate flags, so
            // they are compared against the bits under BS_TYPEMASK; exactly one of them reads true.
            // Likewise the alignments are compared under BS_CENTER and BS_VCENTER, which hold both
            // bits of the horizontal and of the vertical alignment.
            capturedControl.AddProperty("Style 3 State",       true, (style & BS_TYPEMASK)         == BS_3STATE);
            capturedControl.AddProperty("Style Auto 3 State",  true, (style & BS_TYPEMASK)         == BS_AUTO3STATE);
            capturedControl.AddProperty("Style Auto Check Box", true, (style & BS_TYPEMASK)        == BS_AUTOCHECKBOX);
            capturedControl.AddProperty("Style Auto Radio Button", true, (style & BS_TYPEMASK)     == BS_AUTORADIOBUTTON);
            capturedControl.AddProperty("Style Check Box",     true, (style & BS_TYPEMASK)         == BS_CHECKBOX);
            capturedControl.AddProperty("Style Def Push Button",true, (style & BS_TYPEMASK)        == BS_DEFPUSHBUTTON);
            capturedControl.AddProperty("Style Group Box",     true, (style & BS_TYPEMASK)         == BS_GROUPBOX);
            capturedControl.AddProperty("Style Left Text",     true, (style & BS_LEFTTEXT)         == BS_LEFTTEXT);
            capturedControl.AddProperty("Style Owner Draw",    true, (style & BS_TYPEMASK)         == BS_OWNERDRAW);
            capturedControl.AddProperty("Style Push Button",   true, (style & BS_TYPEMASK)         == BS_PUSHBUTTON);
            capturedControl.AddProperty("Style Radio Button",  true, (style & BS_TYPEMASK)         == BS_RADIOBUTTON);
            capturedControl.AddProperty("Style User Button",   true, (style & BS_TYPEMASK)         == BS_USERBUTTON);
            capturedControl.AddProperty("Style Bitmap",        true, (style & BS_BITMAP)           == BS_BITMAP);
            capturedControl.AddProperty("Style Bottom",        true, (style & BS_VCENTER)          == BS_BOTTOM);
            capturedControl.AddProperty("Style Center",        true, (style & BS_CENTER)           == BS_CENTER);
            capturedControl.AddProperty("Style Icon",          true, (style & BS_ICON)             == BS_ICON);
            capturedControl.AddProperty("Style Flat",          true, (style & BS_FLAT)             == BS_FLAT);
            // Example: style 0x305 has type bits 0x5, so Style 3 State is the only type property
            // that is true. 0x305 & BS_CENTER is 0x300, so Style Center is true while Style Left
            // (0x100) and Style Right (0x200) are false. With no 0xC00 bits set, Top, Bottom and
            // VCenter are all false.
            capturedControl.AddProperty("Style Left",          true, (style & BS_CENTER)           == BS_LEFT);
            capturedControl.AddProperty("Style Multi Line",    true, (style & BS_MULTILINE)        == BS_MULTILINE);
            capturedControl.AddProperty("Style Notify",        true, (style & BS_NOTIFY)           == BS_NOTIFY);
            capturedControl.AddProperty("Style Push Like",     true, (style & BS_PUSHLIKE)         == BS_PUSHLIKE);
            capturedControl.AddProperty("Style Right",         true, (style & BS_CENTER)           == BS_RIGHT);
            capturedControl.AddProperty("Style Right Button",  true, (style & BS_RIGHTBUTTON)      == BS_RIGHTBUTTON);
            // BS_TEXT is zero, so this is true exactly when neither BS_ICON nor BS_BITMAP is set.
            capturedControl.AddProperty("Style Text",          true, (style & (BS_ICON | BS_BITMAP)) == BS_TEXT);
            capturedControl.AddProperty("Style Top",           true, (style & BS_VCENTER)          == BS_TOP);
            capturedControl.AddProperty("Style VCenter",       true, (style & BS_VCENTER)          == BS_VCENTER);
        }
    }

    [ComVisibleAttribute(false)]
    public class CaptureButton : CaptureButtonBase
    {
        /// <summary>
        /// Always captured with the PushButton archetype.
        /// </summary>
        public CaptureButton(Control button) : base(button, "PushButton")
        {
        }
    }

    [ComVisibleAttribute(false)]
    public class CaptureCheckBox : CaptureButtonBase
    {
        /// <summary>
        /// A check box drawn with Appearance.Button is captured as a PushButton, and any other
        /// appearance as a CheckButton.
        /// </summary>
        public CaptureCheckBox(Control checkBox, Appearance checkBoxAppearance) :
            base(checkBox, checkBoxAppearance == Appearance.Button ? "PushButton" : "CheckButton")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Collect base class's properties
            int rc = base.CollectInformation(captureConfigHandle);

            if (rc == Errors.SUCCESS)
            {
                // The wrapped control must be a CheckBox, or this cast throws.
                CheckBox checkBox = (CheckBox) control;

                // Checked and Indeterminate are exclusive: an indeterminate box reports Checked
                // false and Indeterminate true.
                bool isChecked      = checkBox.CheckState == CheckState.Checked;
                bool isThreeState   = checkBox.ThreeState;
                bool isIndeterminate= checkBox.CheckState == CheckState.Indeterminate;

                AddProperty("Checked", false, isChecked);
                AddProperty("Tristate", false, isThreeState);
                AddProperty("Indeterminate", false, isIndeterminate);
            }
            return rc;
        }
    }

    /// <summary>
    /// The control must be a ListBox. Each item becomes a child element, and each LBS_ style bit of
    /// the window is reported as its own property.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class CaptureListBox : CaptureControl
    {
        // Listbox styles
        const uint LBS_NOTIFY                          = 0x0001;
        const uint LBS_SORT                            = 0x0002;
        const uint LBS_NOREDRAW                        = 0x0004;
        const uint LBS_MULTIPLESEL                     = 0x0008;
        const uint LBS_OWNERDRAWFIXED                  = 0x0010;
        const uint LBS_OWNERDRAWVARIABLE               = 0x0020;
        const uint LBS_HASSTRINGS                      = 0x0040;
        const uint LBS_USETABSTOPS                     = 0x0080;
        const uint LBS_NOINTEGRALHEIGHT                = 0x0100;
        const uint LBS_MULTICOLUMN                     = 0x0200;
        const uint LBS_WANTKEYBOARDINPUT               = 0x0400;
        const uint LBS_EXTENDEDSEL                     = 0x0800;
        const uint LBS_DISABLENOSCROLL                 = 0x1000;
        const uint LBS_NODATA                          = 0x2000;
        const uint LBS_NOSEL                           = 0x4000;
        const uint LBS_COMBOBOX                        = 0x8000;
        /// <summary>
        /// WS_VSCROLL and WS_BORDER are general window style bits, used here only to build
        /// LBS_STANDARD.
        /// </summary>
        const uint WS_VSCROLL                          = 0x00200000;
        const uint WS_BORDER                           = 0x00800000;

        /// <summary>
        /// Style Standard is true only when all four of these bits are set; notify and sort alone
        /// are not enough.
        /// </summary>
        const uint LBS_STANDARD                        = (LBS_NOTIFY | LBS_SORT |   WS_VSCROLL | WS_BORDER);

        public CaptureListBox(Control listBox) : base(listBox, "ListBox")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Collect base class's properties
            int rc = base.CollectInformation(captureConfigHandle);

            if (rc == Errors.SUCCESS)
            {
                WindowHandleInfo wh = new WindowHandleInfo(control.Handle);
                uint style = wh.Style;

                ListBox listBox = (ListBox) control;

                int numItems = listBox.Items.Count;
                SelectionMode selectionMode = listBox.SelectionMode;
                // Example: SelectionMode.One gives Multiple Selections false with items
                // selectable, while SelectionMode.None makes every item report that it cannot be
                // selected.
                bool multipleSelections = selectionMode == SelectionMode.MultiExtended || selectionMode == SelectionMode.MultiSimple;
                bool somethingCanBeSelected = selectionMode != SelectionMode.None;

                for (int index = 0; index < listBox.Items.Count; index++)
                {
                    // CollectListBoxItem is virtual, and CaptureCheckedListBox overrides it to
                    // attach a check box to each item.
                    CaptureListBoxItem listItem = CollectListBoxItem(listBox, somethingCanBeSelected, ControlID, index);

                    // Add child element to the list.  The ListBox does not internally track list items.
                    AddChildControl(listItem);
                }

                AddProperty("Number of Items", false, numItems);
                AddProperty("Multiple Selections", false, multipleSelections);

                AddProperty("Style Want Keyboard Input", true, (style & LBS_WANTKEYBOARDINPUT) == LBS_WANTKEYBOARDINPUT);
                AddProperty("Style Use Tab Stops",       true, (style & LBS_USETABSTOPS)       == LBS_USETABSTOPS);
                AddProperty("Style Standard",            true, (style & LBS_STANDARD)          == LBS_STANDARD);
                AddProperty("Style Sort",                true, (style & LBS_SORT)              == LBS_SORT);
                AddProperty("Style Owner Draw Variable", true, (style & LBS_OWNERDRAWVARIABLE) == LBS_OWNERDRAWVARIABLE);
                AddProperty("Style Owner Draw Fixed",    true, (style & LBS_OWNERDRAWFIXED)    == LBS_OWNERDRAWFIXED);
                AddProperty("Style Notify",              true, (style & LBS_NOTIFY)            == LBS_NOTIFY);
                AddProperty("Style No Sel",              true, (style & LBS_NOSEL)             == LBS_NOSEL);
                AddProperty("Style No Redraw",           true, (style & LBS_NOREDRAW)          == LBS_NOREDRAW);
                AddProperty("Style No Integral Height",  true, (style & LBS_NOINTEGRALHEIGHT)  == LBS_NOINTEGRALHEIGHT);
                AddProperty("Style No Data",             true, (style & LBS_NODATA)            == LBS_NODATA);
                AddProperty("Style Multiple Sel",        true, (style & LBS_MULTIPLESEL)       == LBS_MULTIPLESEL);
                AddProperty("Style Multi Column",        true, (style & LBS_MULTICOLUMN)       == LBS_MULTICOLUMN);
                AddProperty("Style Has Strings",         true, (style & LBS_HASSTRINGS)        == LBS_HASSTRINGS);
                AddProperty("Style Extended Sel",        true, (style & LBS_EXTENDEDSEL)       == LBS_EXTENDEDSEL);
                AddProperty("Style Disable No Scroll",   true, (style & LBS_DISABLENOSCROLL)   == LBS_DISABLENOSCROLL);
                AddProperty("Style Combo Box",           true, (style & LBS_COMBOBOX)          == LBS_COMBOBOX);
            }

            return rc;
        }

        /// <summary>
        /// Builds the child for one item from its display text (from GetItemText), its selection
        /// state, and its rectangle mapped from list-box client coordinates to the screen.
        /// canBeSelected comes from the selection mode, so it is the same for every item.
        /// </summary>
        protected virtual CaptureListBoxItem CollectListBoxItem(ListBox listBox, bool somethingCanBeSelected, String curControlID, int itemIndex)
        {
            object item = listBox.Items[itemIndex];

            string itemString = listBox.GetItemText(item);
            bool isSelected = listBox.GetSelected(itemIndex);
            bool canBeSelected = somethingCanBeSelected;
            Rectangle itemRect = listBox.GetItemRectangle(itemIndex);
            itemRect = listBox.RectangleToScreen(itemRect);

            CaptureListBoxItem listBoxItem = new CaptureListBoxItem(curControlID, itemString, itemIndex,
                itemRect, isSelected, canBeSelected, true);

            return listBoxItem;
        }
    }

    [ComVisibleAttribute(false)]
    public class CaptureCheckedListBox : CaptureListBox
    {
        /// <summary>
        /// This nested class hides the top-level CaptureCheckBox inside CaptureCheckedListBox. It
        /// builds a check-box element from the values passed in rather than wrapping a control.
        /// </summary>
        protected class CaptureCheckBox : CaptureElement
        {
            /// <summary>
            /// The ID is the owner's ID with ":checkbox" appended. Tristate is always false, Text
            /// is empty, and the same rectangle is passed for both rectangles AddBaseProperties
            /// takes.
            /// </summary>
            public CaptureCheckBox(String ownerControlId, Rectangle rect, bool isChecked, bool isIndeterminate, bool requiresActivation)
                : base(ownerControlId + ":checkbox", "CheckButton")
            {
                // RequiresActivation is only ever added as true; when it is not needed, the
                // property is absent.
                if (requiresActivation)
                {
                    AddProperty("RequiresActivation", true, true);
                }

                AddProperty("Tristate", false, false);
                AddProperty("Text", false, "");

                AddProperty("Checked", false, isChecked);
                AddProperty("Indeterminate", false, isIndeterminate);

                AddBaseProperties(true, true, false, false, rect, rect, false, false);
            }
        }

        public CaptureCheckedListBox(Control listBox) : base(listBox)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Collect base class's properties
            int rc = base.CollectInformation(captureConfigHandle);

            if (rc == Errors.SUCCESS)
            {
                // The wrapped control must be a CheckedListBox, or this cast throws.
                CheckedListBox checkedListBox = (CheckedListBox) control;

                AddProperty("Check On Click", false, checkedListBox.CheckOnClick);
            }

            return rc;
        }

        protected override CaptureListBoxItem CollectListBoxItem(ListBox listBox, bool somethingCanBeSelected, String curControlID, int itemIndex)
        {
            CaptureListBoxItem listBoxItem = base.CollectListBoxItem(listBox, somethingCanBeSelected, curControlID, itemIndex);
    
            // A fixed 10x10 box inset 2 pixels from the item's top-left corner. Example: an item
            // at screen (100, 50) gets a check box at (102, 52, 10, 10).
            Rectangle checkBoxRect = new Rectangle(listBoxItem.ItemRect.X + 2, listBoxItem.ItemRect.Y + 2, 10, 10);
            CheckedListBox checkedListBox = (CheckedListBox) listBox;
            CheckState checkState = checkedListBox.GetItemCheckState(itemIndex);
            bool isChecked = checkState == CheckState.Checked;
            bool isIndeterminate = checkState == CheckState.Indeterminate;
            // The check box requires activation exactly when its item is not selected.
            CaptureCheckBox captureCheckBox = new CaptureCheckBox(listBoxItem.ControlID, checkBoxRect, 
                isChecked, isIndeterminate, !listBoxItem.IsSelected);

            // The check box becomes a child of the item, not of the list box.
            listBoxItem.AddChildControl(captureCheckBox);

            return listBoxItem;
        }
    }
}
