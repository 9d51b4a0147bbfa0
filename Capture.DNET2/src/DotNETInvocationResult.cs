/*
 * Stores an id and a value, tagging the value by runtime type with the strings that
 * ControlCommandInfo.SetValue reads.
 */
using System;

namespace Capture.DNET2
{
	public class DotNETInvocationResult
	{
		private string id = String.Empty;
		private object value;
		private string type = "NULL";

		public DotNETInvocationResult(string id, object value)
		{
			this.id = id;
			this.value = value;

			if (value is int)
			{
				type = "INT";
			}
			else if (value is bool)
			{
				type = "BOOL";
			}
			else if (value is double)
			{
				type = "DOUBLE";
			}
			else if (value is string)
			{
				type = "STRING";
			}
			else if (value == null)
			{
				type = "NULL";
			}
			else
			{
				type = "DOTNETOBJECT";
			}
		}

		public string ID
		{
			get{return id;}
		}

		public string Type
		{
			get{return type;}
		}

		public object Value
		{
			get{return value;}
		}
	}
}
