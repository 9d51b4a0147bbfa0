/*
 * Gives UI Automation control pattern ids as the integers UIAutomationCore.dll uses, so a member
 * can be passed wherever that API takes a pattern id.
 */
namespace Capture.Interop.UIAutomationCore
{
    /// <summary>
    /// UI Automation control pattern identifiers, with the values UIAutomationCore.dll expects.
    /// </summary>
    public enum PatternIds
    {
        InvokePatternId = 10000,
        SelectionPatternId = 10001,
        ValuePatternId = 10002,
        RangeValuePatternId = 10003,
        ScrollPatternId = 10004,
        ExpandCollapsePatternId = 10005,
        GridPatternId = 10006,
        GridItemPatternId = 10007,
        MultipleViewPatternId = 10008,
        WindowPatternId = 10009,
        SelectionItemPatternId = 10010,
        /// <summary>
        /// The values belong to UI Automation and are not consecutive. A new member takes its UIA
        /// id, never the next free number.
        /// </summary>
        TablePatternId = 10012,
        TogglePatternId = 10015,
        TransformPatternId = 10016,
        ScrollItemPatternId = 10017,
    }
}
