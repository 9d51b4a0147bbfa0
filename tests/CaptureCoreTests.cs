/*
 * Tests the managed side of the capture core against its shared singletons: FilterSystem.Instance,
 * CapturedInfo.Instance, the module collection and the "QAW_DNETCM" AppDomain slot. Each test
 * writes its own input, such as a spyconfig.xml in a fresh temp folder or an override module list,
 * and then drives DNETCaptureModule or the data classes directly. CaptureCoreFakeModule is loaded
 * by name from Tests.dll through a CaptureModuleWrapper, so its claimed window and its numbered
 * load-test answers show which module handled a call. The "Capture" collection keeps these tests
 * from running in parallel with other tests that use the same singletons.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Capture.DNET11;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The managed jobs of the capture core: the spyconfig filter, the module list, command value
    /// parsing, property value types and the token and symbol registry.
    /// </summary>
    [Collection("Capture")]
    public class CaptureCoreTests
    {
        /// <summary>
        /// spyconfig.xml refers to these types by FullName, which for nested types contains a plus
        /// sign, for example Tests.CaptureCoreTests+FilterBase. FilterGrandChild is two levels
        /// below FilterBase, which lets the test show how far up the base chain the lookup goes.
        /// </summary>
        public class FilterBase { }
        public class FilterExact : FilterBase { }
        public class FilterChild : FilterBase { }
        public class FilterGrandChild : FilterChild { }

        /// <summary>
        /// A new GUID in "N" format gives each call a separate empty folder, so one test's
        /// spyconfig.xml cannot affect another test. The folder is not deleted afterwards.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// This is the folder of the test assembly. The override test loads Tests.dll from here,
        /// and the shipped spyconfig.xml is read from here.
        /// </summary>
        private static string TestsFolder()
        {
            return Path.GetDirectoryName(typeof(CaptureCoreTests).Assembly.Location);
        }

        [Fact]
        public void SetDllPathLoadsSpyconfigAndFindFilterLooksUpExactBaseThenDefault()
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "spyconfig.xml"),
                "<spyconfig>" +
                "<class name=\"default\"><property name=\"Tag\"/></class>" +
                "<class name=\"" + typeof(FilterBase).FullName + "\"><property name=\"Size\"/></class>" +
                "<class name=\"" + typeof(FilterExact).FullName + "\"><property name=\"Text\"/><property name=\"Dock\"/></class>" +
                "</spyconfig>");

            DNETCaptureModule module = new DNETCaptureModule();
            // SetDllPath reads spyconfig.xml from the folder into the shared
            // FilterSystem.Instance, so the lookups below see the classes written just above.
            Assert.Equal(0, module.SetDllPath(folder));
            // The module stores itself in the current AppDomain under "QAW_DNETCM", where other
            // code in the same domain can find it.
            Assert.Same(module, AppDomain.CurrentDomain.GetData("QAW_DNETCM"));

            ClassFilter exact = FilterSystem.Instance.FindFilter(new FilterExact());
            Assert.Equal(typeof(FilterExact).FullName, exact.ClassName);
            Assert.True(exact.PropertyFilters.ContainsKey("Text") && exact.PropertyFilters.ContainsKey("Dock"));
            // FilterChild has no entry of its own, so the lookup falls back to its direct base,
            // FilterBase, and returns the entry that names Size.
            Assert.Equal(typeof(FilterBase).FullName, FilterSystem.Instance.FindFilter(new FilterChild()).ClassName);
            // Only the direct base type is looked up.
            Assert.Equal("default", FilterSystem.Instance.FindFilter(new FilterGrandChild()).ClassName);

            // A folder without the file leaves the filter as it was and still succeeds.
            Assert.Equal(0, new DNETCaptureModule().SetDllPath(NewFolder()));
            // The filter loaded by the first SetDllPath call is still in the singleton, so the
            // exact entry for FilterExact is found again.
            Assert.Equal(typeof(FilterExact).FullName, FilterSystem.Instance.FindFilter(new FilterExact()).ClassName);

            // The shipped file loads and names no extra properties.
            FilterSystem shipped = new FilterSystem();
            // The file is loaded into a private FilterSystem so the shared instance is not
            // changed. A null result means that neither the type, its direct base nor a "default"
            // class matched anything in that file.
            new SystemFilterBuilder().LoadFilter(Path.Combine(TestsFolder(), "spyconfig.xml"), shipped);
            Assert.Null(shipped.FindFilter(new FilterGrandChild()));
        }

        [Fact]
        public void OverrideListReplacesTheModulesAndCapturesThroughTheClaimingModule()
        {
            string folder = TestsFolder();
            ArrayList overrides = new ArrayList();
            // A module for an application not loaded here is never created, so its missing file
            // does no harm.
            overrides.Add(new CaptureModuleWrapper(assembly => false, "Missing.dll", "Missing.Module"));
            // The predicate always returns true, so this wrapper claims any target. It creates the
            // fake module by type name from Tests.dll in the given folder.
            overrides.Add(new CaptureModuleWrapper(assembly => true, "Tests.dll", typeof(CaptureCoreFakeModule).FullName));

            DNETCaptureModule module = new DNETCaptureModule();
            module.SetDllPath(folder);
            // The override list replaces the built-in module list for this DNETCaptureModule until
            // a later call passes null.
            module.SetOverrideCaptureModuleWrappers(overrides);

            IntPtr claimed = new IntPtr(CaptureCoreFakeModule.ClaimedWindow);
            bool isNETControl;
            // The return value 0 is the call's status; the answer comes back in isNETControl. 4711
            // is claimed by the fake module and 77 is claimed by no module.
            Assert.Equal(0, module.IsNETControl(claimed, out isNETControl));
            Assert.True(isNETControl);
            Assert.Equal(0, module.IsNETControl(new IntPtr(77), out isNETControl));
            Assert.False(isNETControl);

            // GetInstance with the same folder and list returns the collection the module uses.
            // GetCaptureModule hands back the module the wrapper created from the folder path,
            // which shows the path reached the fake module's constructor.
            CaptureCoreFakeModule created = (CaptureCoreFakeModule)((CaptureModuleWrapper)CaptureModuleCollection.GetInstance(folder, overrides).CaptureModuleWrappers[1]).GetCaptureModule(folder);
            Assert.Equal(folder, created.DllPath);

            string token;
            bool writeSelf, writeWinAPIChildren;
            Assert.Equal(0, module.CaptureNETControl(claimed, IntPtr.Zero, out token, out writeSelf, out writeWinAPIChildren));
            // The token is the window handle written in decimal, so 4711 becomes "4711". The
            // element stored under it is the one the fake module's CreateCaptureElement returned.
            Assert.Equal(CaptureCoreFakeModule.ClaimedWindow.ToString(), token);
            Assert.Same(created.Element, CapturedInfo.Instance.GetCaptureElement(token));
            Assert.True(writeSelf && writeWinAPIChildren);
            // A window no module claims gives no element.
            Assert.Equal(-216, module.CaptureNETControl(new IntPtr(77), IntPtr.Zero, out token, out writeSelf, out writeWinAPIChildren));
            Assert.Equal(0, module.DeleteNETControl(CaptureCoreFakeModule.ClaimedWindow.ToString()));

            // Load-test calls reach the modules that record load tests.
            Assert.Equal(1, module.StartLoadTestRecord());
            Assert.Equal(4, module.StopLoadTestRecord());

            // Without the override list the built-in list is back.
            Assert.DoesNotContain(overrides[1], CaptureModuleCollection.GetInstance(folder, null).CaptureModuleWrappers.ToArray());
        }

        [Fact]
        public void CommandValuesParseByType()
        {
            // The type string picks the parser. "42" under INT becomes the int 42, and under NULL
            // the text is ignored and the value is null.
            Assert.Equal(42, new ControlCommandInfo("Parameter", "INT", "42", 0, "c").Value);
            Assert.Equal(true, new ControlCommandInfo("Parameter", "BOOL", "True", 0, "c").Value);
            Assert.Equal(2.5, new ControlCommandInfo("Parameter", "DOUBLE", "2.5", 0, "c").Value);
            Assert.Null(new ControlCommandInfo("Parameter", "NULL", "x", 0, "c").Value);
            // A value its type does not parse becomes empty; an unknown type keeps the text.
            Assert.Equal(string.Empty, new ControlCommandInfo("Parameter", "INT", "forty", 0, "c").Value);
            Assert.Equal("abc", new ControlCommandInfo("Parameter", "OTHER", "abc", 0, "c").Value);

            // ARRAY text is read by its tags, and the tags may come in any order, as the next case
            // shows. TYPE sets the element type of the result, so STRING gives string[] and INT
            // gives int[].
            Assert.Equal(new string[] { "left", "middle", "right" }, new ControlCommandInfo("Parameter", "ARRAY",
                "<TYPE>STRING</TYPE><LENGTH>3</LENGTH><VALUE>left</VALUE><VALUE>middle</VALUE><VALUE>right</VALUE>", 0, "c").Value);
            Assert.Equal(new int[] { 4, 5 }, new ControlCommandInfo("Parameter", "ARRAY",
                "<LENGTH>2</LENGTH><TYPE>INT</TYPE><VALUE>4</VALUE><VALUE>5</VALUE>", 0, "c").Value);
            // Fewer values than LENGTH keeps the raw text.
            string shortArray = "<TYPE>BOOL</TYPE><LENGTH>2</LENGTH><VALUE>true</VALUE>";
            Assert.Equal(shortArray, new ControlCommandInfo("Parameter", "ARRAY", shortArray, 0, "c").Value);
        }

        [Fact]
        public void DateCommandsParseFixedAndRawDatesAndRanges()
        {
            // Both sides convert a UTC instant to local time, so the expected value matches on any
            // machine time zone.
            DateTime expected = new DateTime(2020, 1, 31, 13, 45, 0, DateTimeKind.Utc).ToLocalTime();
            DateTime date = DateTime.MinValue;
            // An "F" prefix marks a fixed-format date whose trailing Z means UTC. An "R" prefix
            // marks text in the current culture's DateTime format, which is why
            // expected.ToString() parses back to the same value.
            Assert.Equal(0, new ControlCommandInfo("SetDate", "STRING", "F2020-01-31 13:45:00Z", 0, "c").ParseSetDateArgs(ref date));
            Assert.Equal(expected, date);
            Assert.Equal(0, new ControlCommandInfo("SetDateTime", "STRING", "R" + expected.ToString(), 0, "c").ParseSetDateTimeArgs(ref date));
            Assert.Equal(expected, date);
            // Each status is negative on failure: -303 when ParseSetDateArgs is given a SetTime
            // command, -312 for an unknown prefix such as "X", and -309 when an "F" date does not
            // parse.
            Assert.Equal(-303, new ControlCommandInfo("SetTime", "STRING", "F2020-01-31 13:45:00Z", 0, "c").ParseSetDateArgs(ref date));
            Assert.Equal(-312, new ControlCommandInfo("SetTime", "STRING", "X2020-01-31", 0, "c").ParseSetTimeArgs(ref date));
            Assert.Equal(-309, new ControlCommandInfo("SetDateTime", "STRING", "Fnot a date", 0, "c").ParseSetDateTimeArgs(ref date));

            DateTime start = DateTime.MinValue, end = DateTime.MinValue;
            ControlCommandInfo range = new ControlCommandInfo("SetDateRange", "ARRAY",
                "<TYPE>STRING</TYPE><LENGTH>2</LENGTH><VALUE>F2020-01-31 13:45:00Z</VALUE><VALUE>F2020-02-03 08:00:00Z</VALUE>", 0, "c");
            Assert.Equal(0, range.ParseSetDateRangeArgs(ref start, ref end));
            Assert.Equal(expected, start);
            Assert.Equal(new DateTime(2020, 2, 3, 8, 0, 0, DateTimeKind.Utc).ToLocalTime(), end);
            ControlCommandInfo single = new ControlCommandInfo("SetDateRange", "ARRAY",
                "<TYPE>STRING</TYPE><LENGTH>1</LENGTH><VALUE>F2020-01-31 13:45:00Z</VALUE>", 0, "c");
            // A range needs a start and an end value; an array with one value returns -306.
            Assert.Equal(-306, single.ParseSetDateRangeArgs(ref start, ref end));
        }

        [Fact]
        public void CapturedPropertyClassifiesItsValue()
        {
            // The classification follows the value's runtime type. A string is String unless the
            // fourth argument is true, in which case it is Url.
            Assert.Equal(CapturedProperty.ValueType.String, new CapturedProperty("n", false, "text").PropertyValueType);
            Assert.Equal(CapturedProperty.ValueType.Url, new CapturedProperty("URL", false, "http://localhost/", true).PropertyValueType);
            Assert.Equal(CapturedProperty.ValueType.Bool, new CapturedProperty("n", false, true).PropertyValueType);
            Assert.Equal(CapturedProperty.ValueType.Rect, new CapturedProperty("n", false, new Rectangle(1, 2, 3, 4)).PropertyValueType);
            Assert.Equal(CapturedProperty.ValueType.Point, new CapturedProperty("n", false, new Point(1, 2)).PropertyValueType);
            Assert.Equal(CapturedProperty.ValueType.Array, new CapturedProperty("n", false, new Point[] { new Point(1, 2) }).PropertyValueType);
            // An ArrayList of texts is TextList, while a typed array such as Point[] is Array.
            Assert.Equal(CapturedProperty.ValueType.TextList, new CapturedProperty("n", false, new ArrayList { "a", "b" }).PropertyValueType);

            // Integers are written from their text; other values as text.
            CapturedProperty index = new CapturedProperty("Index", false, -7);
            Assert.Equal(CapturedProperty.ValueType.Int, index.PropertyValueType);
            Assert.Equal("-7", index.PropertyValue);
            Assert.Equal(-7, index.GetPropertyValueAsInt32());
            CapturedProperty dock = new CapturedProperty("Dock", false, DayOfWeek.Monday);
            Assert.Equal(CapturedProperty.ValueType.String, dock.PropertyValueType);
            // An enum value is stored by its name, so DayOfWeek.Monday becomes the text "Monday"
            // with type String.
            Assert.Equal("Monday", dock.PropertyValue);

            // A value set later is classified again.
            CapturedProperty focused = new CapturedProperty("Focused", false, "x");
            focused.PropertyValue = false;
            Assert.Equal(CapturedProperty.ValueType.Bool, focused.PropertyValueType);

            SupportedControlCommandsCapturedProperty commands = new SupportedControlCommandsCapturedProperty();
            commands.AddSupportedControlCommand("Focus");
            commands.AddSupportedControlCommand("Focus");
            // The second "Focus" is ignored. Each command is followed by a semicolon, so one
            // command gives "Focus;".
            Assert.Equal("Focus;", commands.PropertyValue);
            Assert.True(commands.Hidden);
        }

        [Fact]
        public void CapturedInfoKeepsElementsByTokenAndOnlyReferencedSymbols()
        {
            CaptureElement element = new CaptureElement("e", "GenericControl");
            // The returned token is the handle in decimal, here "901". The same element can then
            // be looked up by token or by handle.
            string token = CapturedInfo.Instance.AddCaptureElement(element, new IntPtr(901));
            Assert.Equal("901", token);
            Assert.Same(element, CapturedInfo.Instance.GetCaptureElementFromHWND(new IntPtr(901)));
            // A null element still gets a token, but looking the token up returns null. A null
            // token also returns null rather than throwing.
            Assert.Equal("902", CapturedInfo.Instance.AddCaptureElement(null, new IntPtr(902)));
            Assert.Null(CapturedInfo.Instance.GetCaptureElement("902"));
            Assert.Null(CapturedInfo.Instance.GetCaptureElement(null));
            CapturedInfo.Instance.RemoveCaptureElement(token);
            Assert.Null(CapturedInfo.Instance.GetCaptureElement(token));

            object kept = new object();
            CapturedInfo.Instance.PersistDotNETInvocationResult("kept", kept);
            CapturedInfo.Instance.PersistDotNETInvocationResult("dropped", new object());
            // Only the listed symbol names survive, so "dropped" is removed and "kept" still
            // returns the same object.
            CapturedInfo.Instance.RemoveUnreferencedSymbols(new ArrayList { "kept" });
            Assert.Same(kept, CapturedInfo.Instance.GetDotNETInvocationResult("kept"));
            Assert.Null(CapturedInfo.Instance.GetDotNETInvocationResult("dropped"));
        }
    }

    /// <summary>
    /// A capture module created by reflection from the tests' assembly; it claims one window.
    /// </summary>
    public class CaptureCoreFakeModule : ICaptureModule, ILoadTestCaptureModule
    {
        /// <summary>
        /// The window handle value that IsNETControl accepts. Any other handle is rejected.
        /// </summary>
        public const int ClaimedWindow = 4711;

        /// <summary>
        /// Holds the folder passed to the constructor, so a test can check which path the wrapper
        /// used when it created this module.
        /// </summary>
        public readonly string DllPath;
        /// <summary>
        /// Each instance creates one element and hands the same element out on every capture. The
        /// element's name is the claimed handle's text, which matches the token the core makes for
        /// that window.
        /// </summary>
        public readonly CaptureElement Element = new CaptureElement(ClaimedWindow.ToString(), "GenericControl");

        public CaptureCoreFakeModule(string dllPath)
        {
            this.DllPath = dllPath;
        }

        public bool IsNETControl(IntPtr windowHandle)
        {
            // ToInt32 compares only the handle's numeric value against 4711.
            return windowHandle.ToInt32() == ClaimedWindow;
        }

        public int CreateCaptureElement(IntPtr windowHandle, IntPtr captureConfigHandle, ref CaptureElement capElement)
        {
            // The ref parameter is set to the shared element, so the core's registry holds the
            // very object the test later compares with Assert.Same.
            capElement = this.Element;
            return 0;
        }

        public int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId)
        {
            return 0;
        }

        /// <summary>
        /// Each load-test call returns a different number from 1 to 4, so a test can tell which
        /// call reached this module.
        /// </summary>
        public int StartLoadTestRecord() { return 1; }
        public int SuspendLoadTestRecord() { return 2; }
        public int ResumeLoadTestRecord() { return 3; }
        public int StopLoadTestRecord() { return 4; }
    }
}
