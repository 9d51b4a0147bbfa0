using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
    /// <summary>
    /// One named property of a captured element. The value is classified when it is set, and
    /// CapturedInfoController writes it as a PROP node of that type.
    /// </summary>
    [ComVisible(false)]
    public class CapturedProperty
    {
        /// <summary>
        /// The value types a property is written as. The later names are aliases of the first
        /// eight.
        /// </summary>
        public enum ValueType
        {
            String = 0,
            Url,
            Bool,
            Int,
            Rect,
            TextList,
            Point,
            Array,
            Rectangle = Rect,
            TypeRectangle = Rect,
            Point2Array = Array,
            TypeString = String,
            SingleValued = String
        }

        private string name;
        private bool hidden;
        private bool isUrl;
        private object propertyValue;
        private ValueType propertyValueType = ValueType.String;

        public CapturedProperty(string name, bool hidden, object value)
            : this(name, hidden, value, false)
        {
        }

        public CapturedProperty(string name, bool hidden, object value, bool isUrl)
        {
            this.name = name;
            this.hidden = hidden;
            this.isUrl = isUrl;
            this.PropertyValue = value;
        }

        public string Name
        {
            get { return this.name; }
        }

        public bool Hidden
        {
            get { return this.hidden; }
        }

        /// <summary>
        /// Integers are kept as their decimal text, since the INT node is written from a string.
        /// Values of no other known type are kept as their ToString text.
        /// </summary>
        public object PropertyValue
        {
            get { return GetPropertyValue(); }
            set
            {
                object newValue = value;
                ValueType newValueType = ValueType.String;

                if (newValue is IComplexProperty)
                {
                    newValueType = ((IComplexProperty)newValue).PropertyType;
                }
                else if (this.isUrl)
                {
                    newValueType = ValueType.Url;
                    newValue = (newValue == null) ? null : newValue.ToString();
                }
                else if (newValue == null || newValue is string)
                {
                    newValueType = ValueType.String;
                }
                else if (newValue is bool)
                {
                    newValueType = ValueType.Bool;
                }
                else if (newValue is int || newValue is uint || newValue is long || newValue is ulong ||
                    newValue is short || newValue is ushort || newValue is byte || newValue is sbyte)
                {
                    newValueType = ValueType.Int;
                    newValue = Convert.ToString(newValue, CultureInfo.InvariantCulture);
                }
                else if (newValue is Rectangle)
                {
                    newValueType = ValueType.Rect;
                }
                else if (newValue is Point)
                {
                    newValueType = ValueType.Point;
                }
                else if (newValue is Point[])
                {
                    newValueType = ValueType.Array;
                }
                else if (newValue is IList)
                {
                    newValueType = ValueType.TextList;
                }
                else
                {
                    newValueType = ValueType.String;
                    newValue = newValue.ToString();
                }

                this.propertyValue = newValue;
                this.propertyValueType = newValueType;
            }
        }

        public ValueType PropertyValueType
        {
            get { return this.propertyValueType; }
        }

        /// <summary>
        /// Reads an Int property, or any value whose text is a whole number, as an Int32.
        /// </summary>
        public int GetPropertyValueAsInt32()
        {
            return Convert.ToInt32(this.PropertyValue, CultureInfo.InvariantCulture);
        }

        protected virtual object GetPropertyValue()
        {
            return this.propertyValue;
        }
    }
}
