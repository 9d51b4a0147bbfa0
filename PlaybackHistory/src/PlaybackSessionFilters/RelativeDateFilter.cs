using System;
using System.Xml.Serialization;
using System.Data.Common;

namespace PlaybackHistory.PlaybackSessionFilters
{
    ///<summary>
    /// Defines a custom, relative, date range that can be used for filtering PlaybackSession rows.
    ///</summary>
    [Serializable()]
    public class RelativeDateFilter : DateFilter
    {
        ///<summary>
        /// Creates an uninitialized RelativeDateFilter. Used for Xml Serialization purposes only.
        ///</summary>
        public RelativeDateFilter()
        {
            // The defaults give "for today": 1 day, not older than.
            this.UnitOfTime = UnitOfTime.Day;
            this.Quantity = 1;
            this.OlderThan = false;
        }

        ///<summary>
        /// Creates a RelativeDateFilter, initialized with quantity and unit of time.
        ///</summary>
        /// <param name="quantity">The number of specified unit of time.</param>
        /// <param name="unit">The unit of time.</param>
        public RelativeDateFilter(int quantity, UnitOfTime unit)
        {
            this.UnitOfTime = unit;
            this.Quantity = quantity;
        }

        ///<summary>
        /// Creates a RelativeDateFilter, initialized with quantity, unit of time, and the fact that it is older than.
        ///</summary>
        /// <param name="quantity">The number of specified unit of time.</param>
        /// <param name="unit">The unit of time.</param>
        /// <param name="olderThan">True if the defined range is older than the specified quantity and unit of time.</param>
        public RelativeDateFilter(int quantity, UnitOfTime unit, bool olderThan)
            : this(quantity, unit)
        {
            this.OlderThan = olderThan;
        }

        ///<summary>
        /// Gets/Sets the fact that the range defined is defined as starting before now.
        ///</summary>
        public bool OlderThan { get; set; }

        ///<summary>
        /// Gets/Sets the unit of time to use (days, weeks, months, or years) for defining the range of date to filter PlaybackSession rows on.
        ///</summary>
        public UnitOfTime UnitOfTime { get; set; }

        ///<summary>
        /// Gets/Sets the quantity of the unit of time (e.g., 2 for 2 days, 2 for 2 years).
        ///</summary>
        public int Quantity { get; set; }

        ///<summary>
        /// Gets a natural language description for the defined RelativeDateFilter.
        ///</summary>
        public override string GetNaturalLanguageDescription()
        {
            string dateDescription = string.Empty;

            // For days, quantities of 1, 7 and 365 have special wording. A quantity of 7 days is
            // described as "last week" but filters on a rolling 7 calendar days, which differs
            // from the Week unit.
            if (UnitOfTime == UnitOfTime.Day)
            {
                if (this.Quantity == 1)
                {
                    if (OlderThan)
                    {
                        dateDescription = "before today";
                    }
                    else
                    {
                        dateDescription = "for today";
                    }
                }
                else if (this.Quantity == 7)
                {
                    if (OlderThan)
                    {
                        dateDescription = "from more than a week ago";
                    }
                    else
                    {
                        dateDescription = "for the last week";
                    }
                }
                else if (this.Quantity == 365)
                {
                    if (OlderThan)
                    {
                        dateDescription = "from more than a year ago";
                    }
                    else
                    {
                        dateDescription = "for the last year";
                    }
                }
                else
                {
                    if (OlderThan)
                    {
                        dateDescription = string.Format("from more than {0} days ago", Quantity);
                    }
                    else
                    {
                        dateDescription = string.Format("for the last {0} days", Quantity);
                    }
                }
            }
            else
            {
                if (OlderThan)
                {
                    // The plural comes from the lowercased enum name, as in "3 weeks" or "1
                    // month". A quantity of 0 or less still gets an "s".
                    dateDescription = string.Format("from more than {0} {1}{2} ago", Quantity, this.UnitOfTime.ToString().ToLower(), Quantity == 1 ? string.Empty : "s");
                }
                else
                {
                    dateDescription = string.Format("for the last {0} {1}{2}", Quantity, this.UnitOfTime.ToString().ToLower(), Quantity == 1 ? string.Empty : "s");
                }
            }

            return dateDescription;
        }

        ///<summary>
        /// Returns the SQL WHERE clause as determined by the custom date range in this filter.
        ///</summary>
        /// <param name="tableAlias">The database table alias for the table for which the WHERE clause is being generated.</param>
        public override string GetWhereClauseAndBindParameters(PlaybackHistoryDatabase db, DbCommand command, string tableAlias)
        {
            DateTime date;

            switch (this.UnitOfTime)
            {
                case UnitOfTime.Hour:
                    {
                        date = DateTime.UtcNow.AddHours(-Quantity);
                        break;
                    }
                case UnitOfTime.Week:
                    {
                        // Weeks start on Sunday. For example, with Quantity 2 on a Wednesday, this
                        // gives 3 + 7 = 10 days back, to last week's Sunday.
                        int quantityInDays = (int)DateTime.UtcNow.DayOfWeek + ((Quantity - 1) * 7);
                        date = DateTime.UtcNow.Date.AddDays(-1 * quantityInDays);
                        break;
                    }
                case UnitOfTime.Month:
                    {
                        // AddMonths clamps to the last valid day, so from Mar 31, one month back
                        // is Feb 28 or Feb 29.
                        date = DateTime.UtcNow.Date.AddMonths(-Quantity);
                        break;
                    }
                case UnitOfTime.Year:
                    {
                        date = DateTime.UtcNow.Date.AddYears(-Quantity);
                        break;
                    }
                default:
                    {
                        // Day is the default. A quantity of 1 means today from 00:00 UTC, and a
                        // quantity of N covers today and the N−1 days before it.
                        date = DateTime.UtcNow.Date.AddDays(-(Quantity - 1));
                        break;
                    }
            }

            string whereClauseFragment = tableAlias + ".START_TIME ";
            // OlderThan uses a strict "<" on the same boundary, so the two modes split sessions
            // without overlap.
            if (OlderThan)
            {
                whereClauseFragment += "<";
            }
            else
            {
                whereClauseFragment += ">=";
            }

            whereClauseFragment += " @relativeDate ";
            db.BindDateTimeParamToCommand(command,  "@relativeDate", date);

            return whereClauseFragment;
        }
    }
}
