/*
 * Pairs an ID with any object and tags it with a type string chosen in the constructor from the
 * object's runtime type. The INT, BOOL, DOUBLE, NULL and DOTNETOBJECT tags match command types
 * that ControlCommandInfo.SetValue parses.
 */
using System;

namespace Capture.DNET11
{
    public class DotNETInvocationResult
    {
        private string id = string.Empty;
        private string type = "NULL";
        private object value = null;

        public DotNETInvocationResult(string id, object value)
        {
            this.id = id;
            this.value = value;

            // Checks run in order, and a null value fails every `is` test, so it reaches the null
            // branch. For example, a boxed 5 gives INT, while a float or a long gives
            // DOTNETOBJECT.
            if (value is Int32)
            {
                this.type = "INT";
            }
            else if (value is Boolean)
            {
                this.type = "BOOL";
            }
            else if (value is Double)
            {
                this.type = "DOUBLE";
            }
            else if (value is string)
            {
                this.type = "STRING";
            }
            else if (value == null)
            {
                this.type = "NULL";
            }
            else
            {
                this.type = "DOTNETOBJECT";
            }
        }

        /// <summary>
        /// Returns the unique ID (a_symbol_xxx) for this object
        /// </summary>
        public string ID
        {
            get
            {
                return this.id;
            }
        }

        public string Type
        {
            get
            {
                return this.type;
            }
        }

        public object Value
        {
            get
            {
                return this.value;
            }
        }
    }
}
