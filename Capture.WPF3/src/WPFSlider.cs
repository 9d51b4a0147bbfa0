/*
 * Wraps a WPF Slider for capture. It adds the slider's orientation to the range values the base
 * class records, and it handles a "SetValue" control command by parsing the value as a double and
 * assigning it to the slider. After collection, it folds TickBar wrappers and the child named
 * PART_Track into the slider. Each step runs only when its base call returned success.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

using Capture.DNET11;
using Capture.WPF3;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WPF Slider
	/// </summary>
    public class WPFSlider : WPFRangeBase
	{
		/// <summary>
		/// Constructor for the WPF Slider control wrapper class.
		/// </summary>
		/// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
		/// for the slider control</param>
		public WPFSlider(WPFElementInfo elementInfo): base (elementInfo, "Slider")
		{
		}

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int rv = base.CollectInformation(captureConfigHandle);
			if (rv == (int)CaptureReturnTypes.Success)
			{
				Slider slider = elementInfo.FrameworkElement as Slider;
				AddProperty("Orientation", false, slider.Orientation.ToString());
			}

			return rv;
		}

		public override int PerformControlCommands(IntPtr captureConfigHandle)
		{
			int rv = base.PerformControlCommands(captureConfigHandle);
			if (rv == (int)CaptureReturnTypes.Success)
			{
				Slider slider = this.ElementInfo.FrameworkElement as Slider;

				AddSupportedControlCommand("SetValue");

				// Only the first "SetValue" entry is acted on, because the loop breaks after it
				// whatever the outcome.
				ArrayList cmdInfos = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
				if (cmdInfos.Count > 0)
				{
					foreach (ControlCommandInfo commandInfo in cmdInfos)
					{
						if (commandInfo.Name == "SetValue")
						{
							String value = commandInfo.Value.ToString();
							double newValue = -1;
							// Any of the three parse failures sets rv to SetValueInvalid, and the
							// check below then leaves before the slider is touched.
							try
							{
								newValue = Double.Parse(value.ToString());
							}
							catch (ArgumentNullException)
							{
								rv = (int)CaptureReturnTypes.SetValueInvalid;
							}
							catch (FormatException)
							{
								rv = (int)CaptureReturnTypes.SetValueInvalid;
							}
							catch (OverflowException)
							{
								rv = (int)CaptureReturnTypes.SetValueInvalid;
							}

							if (rv != 0)
							{
								break;
							}

							// On success the command is rewritten as a NoOp and rv becomes
							// Finished. An ArgumentException from the assignment maps to
							// SetValueOutOfRange, and any other exception maps to
							// ValueNotSettable.
							try
							{
								slider.Value = newValue;
								CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", "SetValue", "STRING");
								rv = (int)CommandReturnTypes.Finished;
							}
							catch (ArgumentException)
							{
								rv = (int)CaptureReturnTypes.SetValueOutOfRange;
							}
							catch (Exception)
							{
								rv = (int)CaptureReturnTypes.ValueNotSettable;
							}

							break;
						}
					}
				}
			}

			return rv;
		}

		protected override int DoPostCollectFiltering()
		{
			int rv = base.DoPostCollectFiltering();
			if (rv == (int)CommandReturnTypes.Success)
			{
				// Lifts the children of TickBar wrappers and of the PART_Track child up to this
				// slider's own level.
				AdoptGrandChildrenOfAllChildrenByType(typeof(WPFTickBar));
				AdoptGrandChildrenOfAllChildrenByName("PART_Track");
			}

			return rv;
		}
	}
}
