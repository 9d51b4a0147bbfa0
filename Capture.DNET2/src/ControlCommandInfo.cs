/*
 * Turns one control command's type tag and raw text into a typed Value, then reads date and time
 * arguments back out of it. The constructor hands the tag and text to SetValue, which maps INT,
 * BOOL, DOUBLE, NULL, DOTNETOBJECT and ARRAY to typed values and keeps any other tag's text as a
 * plain string. The Parse…Args methods check Name against the expected command, read Value, and
 * return 0 on success or a per-command negative code. Date strings carry a one-letter prefix that
 * picks a fixed UTC format or culture-dependent parsing.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Threading;

namespace Capture.DNET2
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ControlCommandInfo
	{
		private string commandType = String.Empty;
		private object commandValue;
		private string commandName = String.Empty;
		private int index = -1;
		public readonly string ControlId = String.Empty;

		public ControlCommandInfo(string commandName, string commandType, string commandValueStr, int index, string controlId)
		{
			Name=commandName;
			Index=index;
			ControlId = controlId;
			this.commandType = commandType;
			// SetValue uses its parameter, not the field, so a later SetValue call with another
			// tag changes Value but leaves Type unchanged.
			SetValue(commandType, commandValueStr);
		}

		public string Type
		{
			get{return commandType;}
		}

		public string Name
		{
			get{return commandName;}
			set{commandName=value;}
		}


		public object Value
		{
			get{return commandValue;}
			set{commandValue=value;}
		}

		public int Index
		{
			get{return index;}
			set{index=value;}
		}

		public void SetValue(string commandType, string commandValueStr)
		{
			// Null or empty input ends as String.Empty rather than null; only the NULL tag yields
			// a null Value.
			object commandValue = String.Empty;
			if (commandType != null && commandValueStr != null)
			{
				if (commandValueStr.Length > 0)
				{
					try
					{
						// Tags are compared case-sensitively, so "int" falls through to the
						// raw-string branch; for example, "INT" with "42" gives a boxed int 42.
						if (commandType == "INT")
						{
							// A FormatException from the INT, BOOL or DOUBLE parse is swallowed
							// and Value stays String.Empty. Other exceptions, such as an
							// OverflowException for an out-of-range int, escape SetValue and the
							// constructor. Double.Parse uses the current culture.
							commandValue = Int32.Parse(commandValueStr);
						}
						else if (commandType == "BOOL")
						{
							commandValue = Boolean.Parse(commandValueStr);
						}
						else if (commandType == "DOUBLE")
						{
							commandValue = Double.Parse(commandValueStr);
						}
						else if (commandType == "NULL")
						{
							commandValue = null;
						}
						else if (commandType == "DOTNETOBJECT")
						{
							// The text is treated as an id and looked up in CapturedInfo.Instance,
							// not parsed.
							commandValue = CapturedInfo.Instance.GetDotNETInvocationResult(commandValueStr);
						}
						else if (commandType == "ARRAY")
						{
							// ARRAY text is XML with TYPE, LENGTH and VALUE elements; for example,
							// TYPE INT, LENGTH 2 and VALUE elements 1 and 2 give int[] {1, 2}. The
							// array is only created once both TYPE and LENGTH have been seen, so
							// VALUE elements before that point are skipped and the count check
							// below then fails.
							bool parsedArray = false;
							object resultArray = null;
							try
							{
								using (StringReader sr = new StringReader(commandValueStr))
								{
									XmlTextReader xmlReader = null;
									try
									{
										xmlReader = new XmlTextReader(sr);
										// Prohibiting DTDs and clearing the resolver stop the
										// reader from processing DTDs or fetching external
										// resources named in the text.
										xmlReader.DtdProcessing = DtdProcessing.Prohibit;
										xmlReader.XmlResolver = null;
										bool bType = false;
										bool bLength = false;
										int length = 0;
										string type = String.Empty;

										int valueIndex = 0;
										while (xmlReader.Read())
										{
											if (xmlReader.NodeType == XmlNodeType.Element)
											{
												if (xmlReader.Name.Equals("TYPE"))
												{
													if (xmlReader.Read() && xmlReader.NodeType == XmlNodeType.Text)
													{
														type = xmlReader.Value;
														bType = true;
													}
												}
												else if (xmlReader.Name.Equals("LENGTH"))
												{
													if (xmlReader.Read() && xmlReader.NodeType == XmlNodeType.Text)
													{
														// A non-numeric LENGTH throws here, and a negative
														// one throws when the array is created; both are
														// caught below and the raw text is kept.
														length = Int32.Parse(xmlReader.Value);
														bLength = true;
													}
												}
												else if (xmlReader.Name.Equals("VALUE"))
												{
													if (xmlReader.Read() && xmlReader.NodeType == XmlNodeType.Text)
													{
														// Do we have an array?
														if (resultArray != null)
														{
															// A VALUE beyond LENGTH throws
															// IndexOutOfRangeException, caught below. A TYPE
															// other than STRING, INT or BOOL never creates an
															// array, so the raw text is kept.
															if (resultArray is string[])
															{
																(resultArray as string[])[valueIndex++] = xmlReader.Value;
															}
															else if (resultArray is int[])
															{
																(resultArray as int[])[valueIndex++] = Int32.Parse(xmlReader.Value);
															}
															else if (resultArray is bool[])
															{
																(resultArray as bool[])[valueIndex++] = Boolean.Parse(xmlReader.Value);
															}
														}
													}

												}

												// Have we found enough information to create the array?
												if (bType == true)
												{
													if (bLength == true && resultArray == null)
													{
														if (type == "STRING")
														{
															resultArray = new String[length];
														}
														else if (type == "INT")
														{
															resultArray = new int[length];
														}
														else if (type == "BOOL")
														{
															resultArray = new bool[length];
														}
													}
												}
											}
										}

										// The count must match exactly: LENGTH 3 with two VALUEs
										// falls back to the raw text, while LENGTH 0 with no
										// VALUEs gives an empty array.
										if (resultArray != null && valueIndex == length)
										{
											parsedArray = true;
										}
										
									}
									finally
									{
										if (xmlReader != null)
										{
											xmlReader.Close();
										}
									}
								} // end using
							}
							catch (Exception)
							{
								// Any XML or element parse failure drops back to keeping the raw
								// text.
								parsedArray = false;
							}

							if (parsedArray == true)
							{
								commandValue = resultArray;
							}
							else
							{
								commandValue = commandValueStr;
							}
						}
						else
						{
							commandValue = commandValueStr;
						}
					}
					catch (FormatException)
					{
					}
				}
				else
				{
					commandValue = String.Empty;
				}
			}
			else
			{
				commandValue = String.Empty;
			}
			Value=commandValue;
		}


		/// <summary>
		/// Returns -303 unless Name is "SetDate" and Value parses under the prefix rules below.
		/// </summary>
		public int ParseSetDateArgs(ref DateTime date)
		{
			return ParseSingleDateTimeArgument(-303, "SetDate", ref date);
		}

		/// <summary>
		/// Succeeds only when Value is a two-element string array, as an ARRAY of STRING with
		/// LENGTH 2 produces. startDate can already be overwritten when endDate then fails and -306
		/// is returned.
		/// </summary>
		public int ParseSetDateRangeArgs(ref DateTime startDate, ref DateTime endDate)
		{
			int result = -306;
			if (Name == "SetDateRange" && Value != null && Value is String[])
			{
				String[] dates = (String[]) Value;
				if (dates.Length == 2)
				{
					if (ParseDateTimeString(dates[0], ref startDate) && ParseDateTimeString(dates[1], ref endDate))
					{
						result = 0;
					}
				}
			}

			return result;
		}

		public int ParseSetTimeArgs(ref DateTime time)
		{
			return ParseSingleDateTimeArgument(-312, "SetTime", ref time);
		}

		public int ParseSetDateTimeArgs(ref DateTime dateTime)
		{
			return ParseSingleDateTimeArgument(-309, "SetDateTime", ref dateTime);
		}

		/// <summary>
		/// Value.ToString() is used, so any non-null Value is tried. An empty string, a wrong Name
		/// or a parse failure returns the caller's error code and leaves dateTime unchanged.
		/// </summary>
		private int ParseSingleDateTimeArgument(int badArgsErrorCode, String controlCommandName, ref DateTime dateTime)
		{
			int result = badArgsErrorCode;
			if (Name == controlCommandName && Value != null)
			{
				String dateTimeString = Value.ToString();
				if (dateTimeString != null && dateTimeString != String.Empty)
				{
					try
					{
						if (ParseDateTimeString(dateTimeString, ref dateTime))
						{
							result = 0;
						}
					}
					catch (Exception)
					{
					}	
				}
			}

			return result;
		}

		private bool ParseDateTimeString(String dateTimeString, ref DateTime dateTime)
		{
			bool result = false;
			// "F" selects the invariant "u" pattern (yyyy-MM-dd HH:mm:ssZ), and "R" selects free
			// parsing. Any other first character, or an empty string, returns false without
			// touching dateTime.
			if (dateTimeString.StartsWith("F"))
			{
				String formattedDateTimeString = dateTimeString.Substring("F".Length);
				result = ParseFormattedDateTimeString(formattedDateTimeString, ref dateTime);
			}
			else if (dateTimeString.StartsWith("R"))
			{
				String rawDateTimeString = dateTimeString.Substring("R".Length);
				result = ParseRawDateTimeString(rawDateTimeString, ref dateTime);
			}

			return result;
		}

		private bool ParseRawDateTimeString(String rawDateTimeString, ref DateTime dateTime)
		{
			bool result = true;
			try
			{
				// This parses with the thread's current culture, so the same raw text can give
				// different dates under different culture settings.
				dateTime = DateTime.Parse(rawDateTimeString, Thread.CurrentThread.CurrentCulture);
			}
			catch (Exception)
			{
				result = false;
			}

			return result;
		}

		private bool ParseFormattedDateTimeString(String formattedDateTimeString, ref DateTime dateTime)
		{
			bool result = true;
			try
			{
				// AdjustToUniversal yields a UTC value, which ToLocalTime converts to the
				// machine's local time zone.
				DateTime utcTime = DateTime.ParseExact(formattedDateTimeString, "u", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				dateTime = utcTime.ToLocalTime();
			}
			catch (Exception)
			{
				result = false;
			}

			return result;
		}
	}
}
