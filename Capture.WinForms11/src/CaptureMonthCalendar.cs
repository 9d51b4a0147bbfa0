#region Description
/********************************************************
* CaptureMonthCalendar                                  *
*                                                       *
* Encapsulation of the .NET winforms MonthCalendar	    *
* widget to work with Capture.                          *
*********************************************************/
#endregion
#region Using Directives

using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Capture.DNET11;


#endregion

namespace Capture.WinForms11
{
	/// <summary>
	/// Summary description for CaptureMonthCalendar.
	/// </summary>
	[ComVisible(false)]
    public class CaptureMonthCalendar : CaptureControl 
    {
		public CaptureMonthCalendar(Control calendar)
			:	base(calendar, "Calendar")
		{}

        /// <summary>
        /// Dates are written as short date strings in the current culture. "Date" repeats the start
        /// of the selection.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
			int nRetVal						= base.CollectInformation(captureConfigHandle);
			if(nRetVal == CaptureApi.kNoCaptureAgentError)
			{
				MonthCalendar calendar		= (MonthCalendar)control;

				string startDate		= calendar.SelectionStart.ToShortDateString();
				string endDate			= calendar.SelectionEnd.ToShortDateString();
				string minimumDate		= calendar.MinDate.ToShortDateString();
				string maximumDate		= calendar.MaxDate.ToShortDateString();

				this.AddProperty("Start Date", false, startDate);
				this.AddProperty("End Date", false, endDate);
				this.AddProperty("Date", false, startDate);
				this.AddProperty("Minimum Date", false, minimumDate);
				this.AddProperty("Maximum Date", false, maximumDate);
			}
			return nRetVal;
        }

		public override int PerformControlCommands(IntPtr captureConfigHandle)
		{
			int rc = base.PerformControlCommands(captureConfigHandle);
			if (rc != CaptureApi.kNoCaptureAgentError)
			{
				return rc;
			}
            MonthCalendar calendar = control as MonthCalendar;

			// first set up supported commands so the CaptureConfiguration
			// can give 'em back when we call GetControlCommandInfo
			this.AddSupportedControlCommand("SetDate");
			this.AddSupportedControlCommand("SetDateRange");

			// ask capture for the commands initiated by the configurator
			ArrayList commandList = CaptureConfiguration.GetControlCommandInfo(this.ControlID, captureConfigHandle);
			foreach (ControlCommandInfo cci in commandList)
			{
				bool acted = false;
				if (cci.Name == "SetDate")
				{
					// This default is replaced when parsing succeeds. On a parse failure the error
					// ends the loop before it is used.
					DateTime date = DateTime.Now;
					rc = cci.ParseSetDateArgs(ref date);
					if (rc == CaptureApi.kNoCaptureAgentError)
					{
						rc = SetDate(calendar, date);
						acted = (rc == CaptureApi.kNoCaptureAgentError);
					}
				} 
				else if (cci.Name == "SetDateRange")
				{
					DateTime start = DateTime.Now;
					DateTime end = DateTime.Now;
					rc = cci.ParseSetDateRangeArgs(ref start, ref end);
					if (rc == CaptureApi.kNoCaptureAgentError)
					{
						rc = SetDateRange(calendar, start, end);
						acted = (rc == CaptureApi.kNoCaptureAgentError);
					}
				}

				// modify command to ignore command, but defer updating
				if (acted)
				{
					// A command that took effect is rewritten to NoOp so it does not run again,
					// and -521 stops the loop. Any other non-zero code also stops it.
					CaptureConfiguration.UpdateControlCommand(captureConfigHandle, cci, "NoOp", cci.Name, "STRING");
					rc = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
				}
				if (rc != CaptureApi.kNoCaptureAgentError)
				{
					break;
				}
			}
			return rc;
		}

		/// <summary>
		/// Returns -301 for a date outside MinDate..MaxDate and -302 for any other failure.
		/// </summary>
		private int SetDate(MonthCalendar monthCalendar, DateTime date)
		{
			int nRetVal = CaptureApi.kNoCaptureAgentError;
			try
			{
				// Set the date
				monthCalendar.SetDate(date);
			}
			catch (System.ArgumentOutOfRangeException)
			{
				// The date is set outside the minimum or maximum allowable dates
				nRetVal = ErrorCodes.ERROR_CCMD_SETDATE_RANGE;
			}
			catch (System.Exception)
			{
				nRetVal = ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN;
			}
			return nRetVal;
		}

		/// <summary>
		/// Returns -304 when either end lies outside MinDate..MaxDate and -305 for any other
		/// failure.
		/// </summary>
		private int SetDateRange(MonthCalendar monthCalendar, DateTime startDate, DateTime endDate)
		{
			int nRetVal = CaptureApi.kNoCaptureAgentError;
			try
			{
				// Set the date range
				monthCalendar.SetSelectionRange(startDate, endDate);
			}
			catch (System.ArgumentOutOfRangeException)
			{
				// At least one of the dates was set outside the min and max dates
				nRetVal = ErrorCodes.ERROR_CCMD_SETDATERANGE_RANGE;
			}
			catch (System.Exception)
			{
				nRetVal = ErrorCodes.ERROR_CCMD_SETDATERANGE_UNKNOWN;
			}
			return nRetVal;
		}
	}
}
