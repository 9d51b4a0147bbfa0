using System;
using System.Globalization;
using System.Xml;

namespace Capture.DNET11
{
    /// <summary>
    /// Information regarding a control command.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ControlCommandInfo
    {
        private string commandType = String.Empty;
        private string commandName = String.Empty;
        /// <summary>
        /// Readonly, so the control id is fixed for the life of the command once the constructor
        /// sets it.
        /// </summary>
        public readonly string ControlId = String.Empty;
        private object commandValue = null;
        /// <summary>
        /// Minus one marks a command whose processing order has not been given.
        /// </summary>
        private int index = -1;

        #region Constructors
        public ControlCommandInfo(string commandName, string commandType, string commandValueStr, int index, string controlId)
        {
            this.Name = commandName;
            this.Index = index;
            this.ControlId = controlId;
            // The type field is set directly because Type has no setter, and it must be set before
            // SetValue reads the same type.
            this.commandType = commandType;
            // SetValue always assigns Value, so every constructed command has a non-absent value
            // or null only for the NULL type.
            SetValue(commandType, commandValueStr);
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Returns the control command type.
        /// </summary>
        public string Type
        {
            get
            {
                return this.commandType;
            }
        }

        /// <summary>
        /// Returns the control command name.
        /// </summary>
        public string Name
        {
            set
            {
                this.commandName = value;
            }
            get
            {
                return this.commandName;
            }
        }

        // return the control command value.
        public object Value
        {
            set
            {
                this.commandValue = value;
            }
            get
            {
                return commandValue;
            }
        }      

        /// <summary>
        /// The index of the control command, indicating the order in which it should be processed.
        /// </summary>
        public int Index
        {
            set
            {
                index = value;
            }
            get
            {
                return index;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Sets the value, parsing the control command value string to derive the value, if it is of a simple type.
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandValueStr"></param>
        public void SetValue(string commandType, string commandValueStr)
        {
            // Empty string is the result for a null type, a null value or an empty value, and it
            // stays the result if a parse below throws FormatException.
            object commandVal = string.Empty;
            
            if (commandType != null && commandValueStr != null)
            {
                if (commandValueStr.Length > 0)
                {
                    try
                    {
                        if (commandType == "INT")
                        {
                            commandVal = int.Parse(commandValueStr);
                        }
                        else if (commandType == "BOOL")
                        {
                            commandVal = bool.Parse(commandValueStr);
                        }
                        else if (commandType == "DOUBLE")
                        {
                            commandVal = double.Parse(commandValueStr);
                        }
                        else if (commandType == "NULL")
                        {
                            // NULL yields a real null, which the date parsers then reject because
                            // they require Value to be non-null.
                            commandVal = null;
                        }
                        else if (commandType == "DOTNETOBJECT")
                        {
                            // The string is treated as a symbol id, and the stored object comes
                            // back from the captured-info registry rather than from parsing.
                            commandVal = CapturedInfo.Instance.GetDotNETInvocationResult(commandValueStr);
                        }
                        else if (commandType == "ARRAY")
                        {
                            // Array types will be passed in as an xml-ized string,
                            // for example the input string value will be:
                            //
                            //"<TYPE>STRING</TYPE><LENGTH>3</LENGTH><VALUE>left</VALUE><VALUE>middle</VALUE><VALUE>right</VALUE>"
                            //
                            // We take that string and use it to create the appropriate
                            // array type object and fill it.
                            bool parsedArray = false;
                            object array = null;

                            try
                            {
                                using (System.IO.TextReader valueReader = new System.IO.StringReader(commandValueStr))
                                {
                                    System.Xml.XmlReader xmlReader = null;
                                    
                                    try
                                    {
                                        // The value holds several top-level elements, so it is
                                        // read as a fragment. No resolver, so external entities or
                                        // DTD references in the value string are not fetched.
                                        System.Xml.XmlReaderSettings readerSettings = new System.Xml.XmlReaderSettings();
                                        readerSettings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                                        readerSettings.XmlResolver = null;
                                        xmlReader = System.Xml.XmlReader.Create(valueReader, readerSettings);

                                        bool readType = false;
                                        bool readLength = false;
                                        int arrayLength = 0;
                                        string arrayType = string.Empty;
                                        int valueCount = 0;

                                        // load the xml in the string into an xml reader
                                        // and read it in sequence.
                                        // We expect this form:
                                        //
                                        // <TYPE>STRING</TYPE><LENGTH>3</LENGTH><VALUE>left</VALUE><VALUE>middle</VALUE><VALUE>right</VALUE>
                                        while (xmlReader.Read())
                                        {
                                            // Only element nodes matter; each handler reads one
                                            // node ahead to take the text child, so empty elements
                                            // such as <VALUE/> leave no value.
                                            if (xmlReader.NodeType == XmlNodeType.Element)
                                            {
                                                if (xmlReader.Name.Equals("TYPE"))
                                                {
                                                    if (xmlReader.Read() && xmlReader.NodeType == XmlNodeType.Text)
                                                    {
                                                        arrayType = xmlReader.Value;
                                                        readType = true;
                                                    }
                                                }
                                                else if (xmlReader.Name.Equals("LENGTH"))
                                                {
                                                    if (xmlReader.Read() && xmlReader.NodeType == XmlNodeType.Text)
                                                    {
                                                        // A non-numeric length throws here and is caught
                                                        // below, which sends the command back to the raw
                                                        // string.
                                                        arrayLength = int.Parse(xmlReader.Value);
                                                        readLength = true;
                                                    }
                                                }
                                                else if (xmlReader.Name.Equals("VALUE"))
                                                {
                                                    if (xmlReader.Read() && xmlReader.NodeType == XmlNodeType.Text)
                                                    {
                                                        // VALUE elements that arrive before both TYPE and
                                                        // LENGTH are dropped, because the array does not
                                                        // exist yet.
                                                        if (array != null)
                                                        {
                                                            if (array is string[])
                                                            {
                                                                (array as string[])[valueCount++] = xmlReader.Value;
                                                            }
                                                            else if (array is int[])
                                                            {
                                                                (array as int[])[valueCount++] = int.Parse(xmlReader.Value);
                                                            }
                                                            else if (array is bool[])
                                                            {
                                                                (array as bool[])[valueCount++] = bool.Parse(xmlReader.Value);
                                                            }
                                                        } 
                                                    }
                                                }

                                                // check to see we can initialize the array type
                                                // object.
                                                if (readType)
                                                {
                                                    // The array is created once, after the first element
                                                    // at which both TYPE and LENGTH have been seen, so
                                                    // their order relative to each other does not
                                                    // matter.
                                                    if (readLength && array == null)
                                                    {
                                                        // Only STRING, INT and BOOL are built; any other
                                                        // TYPE leaves the array null and the value falls
                                                        // back to the raw string.
                                                        if (arrayType == "STRING")
                                                        {
                                                            array = new string[arrayLength];
                                                        }
                                                        else if (arrayType == "INT")
                                                        {
                                                            array = new int[arrayLength];
                                                        }
                                                        else if (arrayType == "BOOL")
                                                        {
                                                            array = new bool[arrayLength];
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The parse counts only when the number of values equals
                                        // LENGTH; for example a LENGTH of 3 with two VALUE
                                        // elements fails, while a fourth VALUE overflows the array
                                        // and is caught.
                                        if (array != null && valueCount == arrayLength)
                                        {
                                            // we were able to parse the array.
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
                                }
                            }
                            catch (Exception)
                            {
                                // Any failure, including bad XML, an overflowing index or a bad
                                // item parse, makes the whole value fall back to the raw string.
                                parsedArray = false;
                            }

                            // set the array value if parse was successful,
                            // otherwise fall through to default behavior.
                            if (parsedArray)
                            {
                                commandVal = array;
                            }
                            else
                            {
                                // default value when unknown type...just pass it as a string
                                commandVal = commandValueStr;
                            }
                        }                       
                        else
                        {
                            // default value when unknown type...just pass it as a string
                            commandVal = commandValueStr;
                        }
                    }
                    catch (FormatException)
                    {
                        // Should never happen since Capture command has 
                        // determined/specified the control command type.
                    }
                }
                else
                {
                    // An empty value string is kept as empty regardless of the type.
                    commandVal = string.Empty;
                }
            }
            else
            {
                commandVal = string.Empty;
            }

            // The value of the property
            Value = commandVal;
        }
                
        /// <summary>
        /// Returns the date to which to set the control.
        /// </summary>
        /// <param name="date">Out parameter for the date on which to set the control.</param>
        /// <returns>The return code indicating whether the date value is valid or not.</returns>
        public int ParseSetDateArgs(ref System.DateTime date)
        {
            // ERROR_CCMD_SETDATE_ARGS is returned unless the command is named SetDate and its value parses.
            return ParseSingleDateTimeArgument(ErrorCodes.ERROR_CCMD_SETDATE_ARGS, "SetDate", ref date);
        }

        /// <summary>
        /// Returns the date range to which to set the control.
        /// </summary>
        /// <param name="startDate">Out parameter for the start date.</param>
        /// <param name="endDate">Out parameter for the end date.</param>
        /// <returns>The return code indicating whether the date values are valid or not.</returns>
        public int ParseSetDateRangeArgs(ref System.DateTime startDate, ref System.DateTime endDate)
        {
            // ERROR_CCMD_SETDATERANGE_ARGS is returned unless the command is SetDateRange with exactly two parsable
            // entries, meaning an ARRAY value of STRING type.
            int returnVal = ErrorCodes.ERROR_CCMD_SETDATERANGE_ARGS;

            if (Name == "SetDateRange" &&
                Value != null &&
                Value is string[])
            {
                // A start date may already be written to the ref argument even when the end date
                // then fails to parse.
                string[] commandValues = (string[])Value;
             
                if (commandValues.Length == 2 &&
                    ParseDateTimeString(commandValues[0], ref startDate) &&
                    ParseDateTimeString(commandValues[1], ref endDate))
                {
                    returnVal = 0;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Returns the time to which to set the control.
        /// </summary>
        /// <param name="time">Out parameter for the time on which to set the control.</param>
        /// <returns>The return code indicating whether the time value is valid or not.</returns>
        public int ParseSetTimeArgs(ref System.DateTime time)
        {
            return ParseSingleDateTimeArgument(ErrorCodes.ERROR_CCMD_SETTIME_ARGS, "SetTime", ref time);
        }   

        /// <summary>
        /// Returns the date and time to which to set the control.
        /// </summary>
        /// <param name="dateTime">Out parameter for the date and time on which to set the control.</param>
        /// <returns>The return code indicating whether the date and time value is valid or not.</returns>
        public int ParseSetDateTimeArgs(ref System.DateTime dateTime)
        {
            return ParseSingleDateTimeArgument(ErrorCodes.ERROR_CCMD_SETDATETIME_ARGS, "SetDateTime", ref dateTime);
        }

        private int ParseSingleDateTimeArgument(int badArgsErrorCode, string controlCommandName, ref System.DateTime dateTime)
        {
            int returnVal = badArgsErrorCode;

            // The value is used through ToString, so a non-string value such as a number is parsed
            // from its text form.
            if (Name == controlCommandName && Value != null)
            {
                string commandValue = Value.ToString();

                if (commandValue != null && commandValue != string.Empty)
                {
                    try
                    {
                        if (ParseDateTimeString(commandValue, ref dateTime))
                        {
                            returnVal = 0;
                        }
                    }
                    catch (Exception)
                    {
                        // unable to parse because invalid format
                    }
                }
            }

            return returnVal;
        }

        private bool ParseDateTimeString(string dateTimeString, ref System.DateTime dateTime)
        {
            bool returnVal = false;

            // The first character picks the format: F for a fixed universal form, R for a
            // culture-dependent form; any other prefix, or an empty string, returns false.
            if (dateTimeString.StartsWith("F"))
            {
                string formattedDateTimeString = dateTimeString.Substring("F".Length);

                returnVal = ParseFormattedDateTimeString(formattedDateTimeString, ref dateTime);

            }
            else if (dateTimeString.StartsWith("R"))
            {
                string rawDateTimeString = dateTimeString.Substring("R".Length);

                returnVal = ParseRawDateTimeString(rawDateTimeString, ref dateTime);
            }

            return returnVal;
        }

        private bool ParseRawDateTimeString(string rawDateTimeString, ref System.DateTime dateTime)
        {
            bool returnVal = true;

            try
            {
                // Raw values follow the current thread culture, so the same text can give
                // different dates under different regional settings.
                dateTime = System.DateTime.Parse(rawDateTimeString, System.Threading.Thread.CurrentThread.CurrentCulture);
            }
            catch (Exception)
            {
                // invalid format 
                returnVal = false;
            }

            return returnVal;
        }

        private bool ParseFormattedDateTimeString(string formattedDateTimeString, ref System.DateTime dateTime)
        {
            bool returnVal = true;

            try
            {
                // The u pattern is the sortable universal form, for example F2020-01-31 13:45:00Z
                // after the prefix is removed.
                dateTime = System.DateTime.ParseExact(formattedDateTimeString, "u", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeUniversal);

                // parsed as universal time so convert to local time
                dateTime = dateTime.ToLocalTime();
            }
            catch (Exception)
            {
                // invalid format 
                returnVal = false;
            }

            return returnVal;
        }
        #endregion
    }
}
