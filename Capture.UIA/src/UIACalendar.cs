/*
 * Captures a calendar control through UI Automation and drives it to a requested date or date
 * range. CollectInformation turns the element name and the cached selection into date properties.
 * PerformControlCommands reads SetDate and SetDateRange commands from the capture configuration
 * and passes them to two wrapper methods, which turn exceptions and failed checks into status
 * codes. Both wrappers go through PerformSetDateControlCommandImpl, which switches the
 * multiple-view pattern to view 2, then 1, then 0, and picks the year, the month and the day in
 * that order. The range wrapper then extends the selection one day button at a time, paging with
 * the NextButton child when the end day is not in view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

using Capture.DNET11;
using Capture.Interop;
using UIAutomationCore = Interop.UIAutomationClient;

namespace Capture.UIA
{
    class UIACalendar : UIAElement
    {
        /// <summary>
        /// Identifiers passed to CreatePropertyCondition when building the searches below;
        /// UIA_ButtonControlTypeId is the value matched against the control type property, and the
        /// others name the property being matched.
        /// </summary>
        private const int UIA_ControlTypePropertyId = 30003;
        private const int UIA_NamePropertyId = 30005;
        private const int UIA_IsEnabledPropertyId = 30010;
        private const int UIA_AutomationIdPropertyId = 30011;
        private const int UIA_ClassNamePropertyId = 30012;
        private const int UIA_ButtonControlTypeId = 50000;

        public UIACalendar(UIAElementInfo elementInfo)
            : base(elementInfo, "Calendar")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // The calendar properties are added only when the base collection returned 0; any
            // other code is passed back unchanged.
            int ret = base.CollectInformation(captureConfigHandle);
            if (ret == 0)
            {
                // Try to get the date from the name, which may not be in a parsable format
                string parsedDate = string.Empty;
                try
                {
                    // DateTime.Parse uses the current culture, so the short date string that comes
                    // out follows that culture too; on a FormatException parsedDate stays empty
                    // and is still published as the Date property.
                    DateTime date = DateTime.Parse(this.UIAName);
                    parsedDate = date.ToShortDateString();
                }
                catch (System.FormatException)
                {
                }

                // Try to get the start and end dates from the selection, which (like the name) may not
                // be in a parsable format
                string startDate = parsedDate;
                // Start and end fall back to the single date parsed from the name, so without a
                // usable multi-day selection Date, Start Date and End Date all carry the same
                // string.
                string endDate = parsedDate;
                // The pattern is requested with true and read through its Cached members. A null
                // pattern, a single-select control or a selection of fewer than two elements all
                // leave start and end at the date taken from the name.
                UIAutomationCore.IUIAutomationSelectionPattern selectionPattern = this.GetSelectionPattern(true);
                if (selectionPattern != null)
                {
                    // The COM property is an integer flag; any nonzero value means multiple
                    // selection is allowed.
                    if (selectionPattern.CachedCanSelectMultiple != 0)
                    {
                        UIAutomationCore.IUIAutomationElementArray selection = selectionPattern.GetCachedSelection();
                        if (selection != null)
                        {
                            // With two or more selected elements, the first and last elements of
                            // the selection array become the start and end of the range.
                            if (selection.Length > 1)
                            {
                                try
                                {
                                    string startDateStr = string.Empty;
                                    string endDateStr = string.Empty;
                                    try
                                    {
                                        // Element names are read live through CurrentName rather
                                        // than from the cache; an ArgumentException from either
                                        // read makes both names be read once more.
                                        startDateStr = selection.GetElement(0).CurrentName;
                                        endDateStr = selection.GetElement(selection.Length - 1).CurrentName;
                                    }
                                    catch (ArgumentException)
                                    {
                                        // This happens sometimes - read again.
                                        startDateStr = selection.GetElement(0).CurrentName;
                                        endDateStr = selection.GetElement(selection.Length - 1).CurrentName;
                                    }

                                    // Both names must parse before either result is stored, so if
                                    // one throws FormatException neither start nor end is
                                    // overwritten.
                                    DateTime startDateTime = DateTime.Parse(startDateStr);
                                    DateTime endDateTime = DateTime.Parse(endDateStr);
                                    startDate = startDateTime.ToShortDateString();
                                    endDate = endDateTime.ToShortDateString();
                                }
                                catch (System.FormatException)
                                {
                                }
                                catch (System.InvalidOperationException)
                                {
                                }
                                catch (System.Runtime.InteropServices.COMException)
                                {
                                }
                            }
                        }
                    }
                }

                // Minimum and maximum are the DateTime range limits formatted as short dates, not
                // values read from the control.
                string minDate = DateTime.MinValue.ToShortDateString();
                string maxDate = DateTime.MaxValue.ToShortDateString();
                // Every calendar reports Focused Is Unreliable as true; DoPostCollectFiltering
                // sets Focused from the adopted day buttons and text.
                bool focusedIsUnreliable = true;

                AddProperty("Date", false, parsedDate);
                AddProperty("Start Date", false, startDate);
                AddProperty("End Date", false, endDate);
                AddProperty("Minimum Date", false, minDate);
                AddProperty("Maximum Date", false, maxDate);
                AddProperty("Focused Is Unreliable", true, focusedIsUnreliable);
            }
            return ret;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            // Calendar commands run only after the base class handled its own commands with result
            // 0.
            int ret = base.PerformControlCommands(captureConfigHandle);
            if (ret == 0)
            {
                // Both commands are registered as supported before the configured list is read,
                // whether or not either one appears in that list.
                this.AddSupportedControlCommand("SetDate");
                this.AddSupportedControlCommand("SetDateRange");

                // Commands configured for this control ID are handled in list order; names other
                // than SetDate and SetDateRange leave ret as it was.
                ArrayList commands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                foreach (ControlCommandInfo commandInfo in commands)
                {
                    if (commandInfo.Name == "SetDate")
                    {
                        // DateTime.Now is only the initial value handed by ref to the argument
                        // parser; a nonzero parse result skips the command and ends the loop.
                        DateTime dateToSet = DateTime.Now;
                        ret = commandInfo.ParseSetDateArgs(ref dateToSet);
                        if (ret == 0)
                        {
                            ret = this.PerformSetDateControlCommand(dateToSet);
                        }
                    }
                    else if (commandInfo.Name == "SetDateRange")
                    {
                        DateTime startDateToSet = DateTime.Now;
                        DateTime endDateToSet = DateTime.Now;
                        ret = commandInfo.ParseSetDateRangeArgs(ref startDateToSet, ref endDateToSet);
                        if (ret == 0)
                        {
                            ret = this.PerformSetDateRangeControlCommand(startDateToSet, endDateToSet);
                        }
                    }

                    // A command that was carried out is rewritten in the capture configuration as
                    // a NoOp, with the original command name stored as a STRING argument.
                    if (ret == SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS)
                    {
                        CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", commandInfo.Name, "STRING");
                    }

                    // Any nonzero ret stops processing, so later commands in the list are not run
                    // and that value is returned to the caller.
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int ret = base.DoPostCollectFiltering(captureConfigHandle);
            if (ret == 0)
            {
                // Button-derived and text grandchildren are adopted up from the children and then
                // searched for focus; if any of them is focused, the calendar itself reports
                // Focused as true.
                List<UIAElement> descendants = new List<UIAElement>(this.AdoptGrandChildrenOfAllChildrenByType(typeof(UIAButtonBase),typeof(UIAText)));
                int index = descendants.FindIndex(ae => ae.IsFocused);
                if (index != -1)
                {
                    // Removing first replaces whatever Focused value the base class stored.
                    RemoveProperty("Focused");
                    AddProperty("Focused", false, true);
                }
            }

            return ret;
        }

        #region Helpers

        /// <summary>
        /// Returns the success marker when the validated date matches. It returns
        /// ERROR_CCMD_SETDATE_UNKNOWN when validation fails or when any of the listed UI
        /// Automation, parsing, index or null-reference exceptions escapes the shared
        /// implementation.
        /// </summary>
        private int PerformSetDateControlCommand(DateTime dateToSet)
        {
            int ret = 0;
            try
            {
                // Validation is requested, so success means the calendar's name parses back to the
                // same year, month and day.
                if (PerformSetDateControlCommandImpl(this.ElementInfo.AutomationElement, dateToSet, true))
                {
                    ret = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                }
                else
                {
                    ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
                }
            }
            catch (System.InvalidOperationException)
            {
                ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
            }
            catch (System.ArgumentException)
            {
                ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
            }
            catch (System.FormatException)
            {
                ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
            }
            catch (System.IndexOutOfRangeException)
            {
                ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
            }
            catch (System.NullReferenceException)
            {
                ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
            }            

            return ret;
        }

        /// <summary>
        /// Selects the start date through the shared implementation and then extends the selection
        /// forward to the end date. Example with start March 3 and end March 5, both in view: the
        /// scan finds the button matching the selected March 3 element, adds March 4 and then March
        /// 5, whose month and day match, so wasRangeSet becomes true. Failed checks return
        /// ERROR_CCMD_SETDATERANGE_UNKNOWN, while every caught exception returns -302.
        /// </summary>
        private int PerformSetDateRangeControlCommand(DateTime startDateToSet, DateTime endDateToSet)
        {
            int ret = 0;
            try
            {
                if (PerformSetDateControlCommandImpl(this.ElementInfo.AutomationElement, startDateToSet, true))
                {
                    bool wasRangeSet = false;
                    // Equal start and end need no extension, because the start date already
                    // selected is the whole range. The comparison is on full DateTime values, so a
                    // different time of day counts as a different range.
                    if (startDateToSet == endDateToSet)
                    {
                        wasRangeSet = true;
                    }
                    else
                    {
                        UIAutomationCore.IUIAutomationSelectionPattern selectionPattern = this.GetSelectionPattern(false);
                        // Extension is tried only when the pattern reports multiple selection and
                        // something, normally the start date just chosen, is already selected;
                        // otherwise wasRangeSet stays false and the range error is returned.
                        if (selectionPattern.CurrentCanSelectMultiple != 0)
                        {
                            UIAutomationCore.IUIAutomationElementArray selection = selectionPattern.GetCurrentSelection();
                            if (selection.Length > 0)
                            {
                                UIAutomationCore.IUIAutomation iUIAutomation = new UIAutomationCore.CUIAutomation();
                                // All three conditions must hold, so disabled day buttons are
                                // neither scanned nor added to the selection, and only direct
                                // children are searched.
                                UIAutomationCore.IUIAutomationCondition[] dayButtonConditions = new UIAutomationCore.IUIAutomationCondition[3];
                                dayButtonConditions[0] = iUIAutomation.CreatePropertyCondition(UIA_ControlTypePropertyId, UIA_ButtonControlTypeId);
                                dayButtonConditions[1] = iUIAutomation.CreatePropertyCondition(UIA_ClassNamePropertyId, "CalendarDayButton");
                                dayButtonConditions[2] = iUIAutomation.CreatePropertyCondition(UIA_IsEnabledPropertyId, true);
                                UIAutomationCore.IUIAutomationCondition dayButtonCondition = iUIAutomation.CreateAndConditionFromArray(dayButtonConditions);
                                // The button list is fetched once, before any paging; later passes
                                // walk this same array.
                                UIAutomationCore.IUIAutomationElementArray dayButtons = this.ElementInfo.AutomationElement.FindAll(UIAutomationCore.TreeScope.TreeScope_Children, dayButtonCondition);

                                // Extend the selection from the start date until the end date is reached, paging forward as needed
                                bool foundStartDay = false;
                                // foundStartDay persists across passes: once the start button has
                                // been seen, each later pass adds buttons from the first element
                                // of the array onward.
                                bool keepSearching = true;
                                while (keepSearching)
                                {
                                    for (int i = 0; i < dayButtons.Length; i++)
                                    {
                                        UIAutomationCore.IUIAutomationElement dayButton = dayButtons.GetElement(i);
                                        if (!foundStartDay)
                                        {
                                            // The start button is recognised by runtime ID against
                                            // the first selected element, not by name, and it is
                                            // not added again because it is already selected.
                                            foundStartDay = UIAElement.EqualRuntimeIds(dayButton, selection.GetElement(0));
                                        }
                                        else
                                        {
                                            UIAutomationCore.IUIAutomationSelectionItemPattern selectionItemPattern = UIAElement.GetSelectionItemPattern(dayButton, false);
                                            selectionItemPattern.AddToSelection();
                                            string dayName = dayButton.CurrentName;
                                            // Each added day's name is parsed with the current
                                            // culture. A name that does not parse throws
                                            // FormatException, which ends the command with -302
                                            // after the earlier days have already been added.
                                            DateTime dayDate = DateTime.Parse(dayName);
                                            // Only month and day are compared, so the first button
                                            // after the start whose month and day equal the end
                                            // date's ends the scan, whatever its year.
                                            if (dayDate.Month == endDateToSet.Month && dayDate.Day == endDateToSet.Day)
                                            {
                                                wasRangeSet = true;
                                                break;
                                            }
                                        }
                                    }

                                    // The loop stops when the start button did not appear in this
                                    // pass or the end day was reached; otherwise it pages forward
                                    // and scans again.
                                    if (!foundStartDay || wasRangeSet)
                                    {
                                        keepSearching = false;
                                    }
                                    else
                                    {
                                        UIAutomationCore.IUIAutomationCondition nextButtonCondition = iUIAutomation.CreatePropertyCondition(UIA_AutomationIdPropertyId, "NextButton");
                                        // Without a NextButton child there is no way to reveal
                                        // later days, so the loop ends and the range is reported
                                        // as not set.
                                        UIAutomationCore.IUIAutomationElement nextButton = this.ElementInfo.AutomationElement.FindFirst(UIAutomationCore.TreeScope.TreeScope_Children, nextButtonCondition);
                                        if (nextButton != null)
                                        {
                                            UIAutomationCore.IUIAutomationInvokePattern invokePattern = UIAElement.GetInvokePattern(nextButton, false);
                                            invokePattern.Invoke();
                                        }
                                        else
                                        {
                                            keepSearching = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (wasRangeSet)
                    {
                        ret = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                    }
                    else
                    {
                        ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATERANGE_UNKNOWN;
                    }
                }
                else
                {
                    ret = DNET11.ErrorCodes.ERROR_CCMD_SETDATERANGE_UNKNOWN;
                }
            }
            catch (System.InvalidOperationException)
            {
                ret = -302;
            }
            catch (System.ArgumentException)
            {
                ret = -302;
            }
            catch (System.IndexOutOfRangeException)
            {
                ret = -302;
            }
            catch (System.FormatException)
            {
                ret = -302;
            }
            catch (System.NullReferenceException)
            {
                ret = -302;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                ret = -302;
            }

            return ret;
        }

        /// <summary>
        /// Sets the calendar to dateToSet by choosing the year, the month and the day in turn. With
        /// performValidation false the result is true whenever no exception escapes, even if a
        /// year, month or day button was not found.
        /// </summary>
        public static bool PerformSetDateControlCommandImpl(UIAutomationCore.IUIAutomationElement calendar, DateTime dateToSet, bool performValidation)
        {
            bool wasDateSet = false;
            UIAutomationCore.IUIAutomationMultipleViewPattern multipleViewPattern = null;
            int timeElapsed = 0;

            // The multiple-view pattern is polled every 50 ms until it appears or 4000 ms have
            // been counted, which is at most 80 attempts. Sleep time is summed rather than
            // measured, so time spent in the lookups themselves is not counted.
            const int TotalTimeToWaitMilliseconds = 4 * 1000;

            // Loop until we get the view pattern or timeout
            bool wait = true;
            while (wait)
            {
                multipleViewPattern = UIAElement.GetMultipleViewPattern(calendar, false);
                if (multipleViewPattern == null)
                {
                    Thread.Sleep(50);
                    timeElapsed += 50;
                }

                if (multipleViewPattern != null)
                {
                    wait = false;
                }
                else if (timeElapsed >= TotalTimeToWaitMilliseconds)
                {
                    wait = false;
                }
            }

            // Month buttons are matched by the abbreviated month or year-month text, and day
            // buttons by the long date or the bare day number, so the year is chosen first and the
            // month second before those names are searched. If the pattern never appeared, the
            // null here makes SetYearInControl throw NullReferenceException, which both wrappers
            // catch.
            SetYearInControl(calendar, multipleViewPattern, dateToSet.Year);
            SetMonthInControl(calendar, multipleViewPattern, dateToSet);
            SetDayInControl(calendar, multipleViewPattern, dateToSet);

            // Validate the date was actually set
            if (performValidation)
            {
                // Validation re-reads the calendar's name and parses it with the current culture;
                // a name that does not parse throws FormatException to the caller instead of
                // returning false.
                string name = calendar.CurrentName;
                DateTime date = DateTime.Parse(name);
                if (date.Year == dateToSet.Year && date.Month == dateToSet.Month && date.Day == dateToSet.Day)
                {
                    wasDateSet = true;
                }
            }
            else
            {
                wasDateSet = true;
            }

            return wasDateSet;
        }

        /// <summary>
        /// Builds a condition for a button child named either with the long date string or with the
        /// bare day number. For 7 March 2015 under en-US that is "Saturday, March 7, 2015" or "7".
        /// </summary>
        static UIAutomationCore.IUIAutomationCondition DesiredDayCondition(UIAutomationCore.IUIAutomation iUIAutomation, DateTime dateToSet)
        {
            string dayViewCondition = dateToSet.ToLongDateString();
            // The day number has no leading zero.
            string monthViewCondition = dateToSet.Day.ToString();
            UIAutomationCore.IUIAutomationCondition dayViewProvider = iUIAutomation.CreatePropertyCondition(UIA_NamePropertyId, dayViewCondition);
            UIAutomationCore.IUIAutomationCondition monthViewProvider = iUIAutomation.CreatePropertyCondition(UIA_NamePropertyId, monthViewCondition);
            UIAutomationCore.IUIAutomationCondition dayOrMonthProvider = iUIAutomation.CreateOrCondition(dayViewProvider, monthViewProvider);
            UIAutomationCore.IUIAutomationCondition buttonCondition = iUIAutomation.CreatePropertyCondition(UIA_ControlTypePropertyId, UIA_ButtonControlTypeId);
            UIAutomationCore.IUIAutomationCondition allCondition = iUIAutomation.CreateAndCondition(buttonCondition, dayOrMonthProvider);

            return allCondition;
        }

        private static void SetDayInControl(UIAutomationCore.IUIAutomationElement calendar, UIAutomationCore.IUIAutomationMultipleViewPattern multipleViewPattern, DateTime dateToSet)
        {
            // View 0 is searched for day buttons and FindFirst takes the first match. When nothing
            // matches, no day is selected and no exception is raised, so a missing day shows up
            // only through validation.
            multipleViewPattern.SetCurrentView(0);

            UIAutomationCore.IUIAutomation iUIAutomation = new UIAutomationCore.CUIAutomation();
            UIAutomationCore.IUIAutomationCondition desiredDayCondition = DesiredDayCondition(iUIAutomation, dateToSet);
            UIAutomationCore.IUIAutomationElement day = calendar.FindFirst(UIAutomationCore.TreeScope.TreeScope_Children, desiredDayCondition);

            if (day != null)
            {
                UIAutomationCore.IUIAutomationSelectionItemPattern selectionItemPattern = UIAElement.GetSelectionItemPattern(day, false);
                selectionItemPattern.Select();
            }
        }

        /// <summary>
        /// Builds a condition for a button named with the year-month pattern ("Y") or the
        /// abbreviated month ("MMM"). For 7 March 2015 under en-US that is "March 2015" or "Mar";
        /// both follow the current culture.
        /// </summary>
        static UIAutomationCore.IUIAutomationCondition DesiredMonthCondition(UIAutomationCore.IUIAutomation iUIAutomation, DateTime dateToSet)
        {
            string yearViewCondition = dateToSet.ToString("Y");
            string anyViewCondition = dateToSet.ToString("MMM");
            UIAutomationCore.IUIAutomationCondition yearViewProvider = iUIAutomation.CreatePropertyCondition(UIA_NamePropertyId, yearViewCondition);
            UIAutomationCore.IUIAutomationCondition anyViewProvider = iUIAutomation.CreatePropertyCondition(UIA_NamePropertyId, anyViewCondition);
            UIAutomationCore.IUIAutomationCondition yearOrAnyProvider = iUIAutomation.CreateOrCondition(yearViewProvider, anyViewProvider);
            UIAutomationCore.IUIAutomationCondition buttonCondition = iUIAutomation.CreatePropertyCondition(UIA_ControlTypePropertyId, UIA_ButtonControlTypeId);
            UIAutomationCore.IUIAutomationCondition allCondition = iUIAutomation.CreateAndCondition(buttonCondition, yearOrAnyProvider);
            return allCondition;
        }

        private static void SetMonthInControl(UIAutomationCore.IUIAutomationElement calendar, UIAutomationCore.IUIAutomationMultipleViewPattern multipleViewPattern, DateTime dateToSet)
        {
            // View 1 holds the month buttons; the matching one is invoked rather than selected,
            // and a missing match is passed over without error.
            multipleViewPattern.SetCurrentView(1);

            UIAutomationCore.IUIAutomation iUIAutomation = new UIAutomationCore.CUIAutomation();
            UIAutomationCore.IUIAutomationCondition desiredMonthCondition = DesiredMonthCondition(iUIAutomation, dateToSet);
            UIAutomationCore.IUIAutomationElement month = calendar.FindFirst(UIAutomationCore.TreeScope.TreeScope_Children, desiredMonthCondition);

            if (month != null)
            {
                UIAutomationCore.IUIAutomationInvokePattern invokePattern = UIAElement.GetInvokePattern(month, false);
                invokePattern.Invoke();
            }
        }

        /// <summary>
        /// Pages view 2 until the header's year range covers yearToSet, then invokes the button
        /// named with that year. Example: header "2010-2019" and year 2005. PreviousButton is
        /// invoked, the next pass reads "2000-2009", which contains 2005, so the "2005" button is
        /// invoked and the loop ends.
        /// </summary>
        private static void SetYearInControl(UIAutomationCore.IUIAutomationElement calendar, UIAutomationCore.IUIAutomationMultipleViewPattern multipleViewPattern, int yearToSet)
        {
            multipleViewPattern.SetCurrentView(2);

            UIAutomationCore.IUIAutomation iUIAutomation = new UIAutomationCore.CUIAutomation();

            string condition = yearToSet.ToString();
            // Headers already seen are remembered, so a paging click that leaves the header
            // unchanged ends the loop instead of repeating it forever.
            HashSet<string> yearHeaderStrings = new HashSet<string>(StringComparer.CurrentCulture);

            // A year view can take up to four click/selects to complete, so loop until unable to or finished             
            bool clicked;
            do
            {
                clicked = false;

                // This flag is for avoiding another checking pass overhead
                bool clickedHeader = false;

                UIAutomationCore.IUIAutomationCondition headerButtonCondition = iUIAutomation.CreatePropertyCondition(UIA_AutomationIdPropertyId, "HeaderButton");

                UIAutomationCore.IUIAutomationElement yearHeader = calendar.FindFirst(UIAutomationCore.TreeScope.TreeScope_Children, headerButtonCondition);

                if (yearHeader != null)
                {
                    string yearRange = yearHeader.CurrentName;
                    bool isNewString = yearHeaderStrings.Add(yearRange);
                    // A header without exactly one '-', such as "2015", splits into a length other
                    // than 2 and ends the loop without a click.
                    string[] years = yearRange.Split(new char[] { '-' });

                    // If already handled this yearRange then drop through to the next control pass
                    if (isNewString == true && years.Length == 2)
                    {
                        try
                        {
                            // Int32.Parse accepts surrounding spaces, so "2010 - 2019" also works.
                            // Non-numeric parts throw FormatException and, like overflow, end the
                            // loop with nothing clicked.
                            int firstYearInRange = Int32.Parse(years[0]);
                            int lastYearInRange = Int32.Parse(years[1]);
                            UIAutomationCore.IUIAutomationElement child = null;
                            if (yearToSet < firstYearInRange)
                            {
                                UIAutomationCore.IUIAutomationCondition prevYearCondition = iUIAutomation.CreatePropertyCondition(UIA_AutomationIdPropertyId, "PreviousButton");

                                child = calendar.FindFirst(UIAutomationCore.TreeScope.TreeScope_Children, prevYearCondition);
                            }
                            else if (yearToSet > lastYearInRange)
                            {
                                UIAutomationCore.IUIAutomationCondition nextYearCondition = iUIAutomation.CreatePropertyCondition(UIA_AutomationIdPropertyId, "NextButton");

                                child = calendar.FindFirst(UIAutomationCore.TreeScope.TreeScope_Children, nextYearCondition);
                            }
                            else
                            {
                                clickedHeader = true;

                                // year should be within the loops and ready to select
                                UIAutomationCore.IUIAutomationCondition buttonCondition = iUIAutomation.CreatePropertyCondition(UIA_ControlTypePropertyId, UIA_ButtonControlTypeId);

                                UIAutomationCore.IUIAutomationCondition nameCondition = iUIAutomation.CreatePropertyCondition(UIA_NamePropertyId, condition);

                                UIAutomationCore.IUIAutomationCondition yearCondition = iUIAutomation.CreateAndCondition(buttonCondition, nameCondition);

                                child = calendar.FindFirst(UIAutomationCore.TreeScope.TreeScope_Children, yearCondition);
                            }

                            // A missing target button leaves clicked false, which ends the loop.
                            if (child != null)
                            {
                                UIAutomationCore.IUIAutomationInvokePattern invokePattern = UIAElement.GetInvokePattern(child, false);
                                invokePattern.Invoke();

                                clicked = true;
                            }
                        }
                        catch (ArgumentException)
                        {
                        }
                        catch (OverflowException)
                        {
                        }
                        catch (FormatException)
                        {
                        }
                    }
                }

                // Only a paging click continues the loop; clicking the year button itself
                // (clickedHeader) or clicking nothing ends it.
                if (clicked && !clickedHeader)
                {
                    clicked = true;
                }
                else
                {
                    clicked = false;
                }
            }
            while (clicked);
        }
        #endregion Helpers
    }
}
