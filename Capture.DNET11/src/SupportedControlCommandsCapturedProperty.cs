using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// The "Supported Control Commands" property: the commands an element supports, written as a semicolon-delimited list.
	/// </summary>
	[ComVisible(false)] //not com-visible
	public class SupportedControlCommandsCapturedProperty : CapturedProperty
	{
		// List of control commands supported by the control
		System.Collections.Hashtable supportedControlCommands = new System.Collections.Hashtable();

		/// <summary>
		/// Class constructor
		/// </summary>
		public SupportedControlCommandsCapturedProperty()
			: base("Supported Control Commands", true, "", false)
		{	
		}

		/// <summary>
		/// The value written for this property is the joined command list.
		/// </summary>
		protected override object GetPropertyValue()
		{
			return GetSupportedControlCommands();
		}

		/// <summary>
		/// Adds a method information to the list of supported control commands
		/// </summary>
		/// <param name="controlCommand">Method name, first letter capitalized</param>
		public void AddSupportedControlCommand(string controlCommand)
		{
			// Set through the indexer, so adding the same command twice keeps a single entry.
			supportedControlCommands[controlCommand] = true;
		}

		/// <summary>
		/// Builds a semicolon-delimited string with all the supported control commands
		/// </summary>
		private string GetSupportedControlCommands()
		{
			// With no commands added, the result is the empty string.
			string returnValue = string.Empty;
			// Hashtable key order is not insertion order, so the order of commands in the output
			// can vary.
			foreach (string key in supportedControlCommands.Keys)
			{
				// Every name gets a trailing semicolon, so two commands give "A;B;".
				returnValue += key + ";";
			}
			return returnValue;
		}
	}
}
