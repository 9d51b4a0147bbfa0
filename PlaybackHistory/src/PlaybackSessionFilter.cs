/*
 * Legacy session filter whose criteria are public fields, kept for deserialization.
 * ConvertToSessionFilterCollection turns whichever criteria are set into filter objects of the
 * newer collection type. The UTC properties convert the optional date bounds for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlaybackHistory.PlaybackSessionFilters;

namespace PlaybackHistory
{
	/// <summary>
	/// Defines the Playback History session filter and provides a method to convert
	/// this filter into the newer SessionFilterCollection.
	/// </summary>
	[Serializable]
	[Obsolete("This class is deprecated, but must exist for deserialization purposes, use SessionFilterCollection instead.")]
	public class PlaybackSessionFilter
	{
		public enum ComparisonStyle
		{
			Equals,
			StartsWith,
			EndsWith,
			Contains,
			NotEquals,
			NotContains
		}

	    /// <summary>
		/// Return the corresponding SessionFilterCollection from this PlaybackSessionFilter
		/// </summary>
		public SessionFilterCollection ConvertToSessionFilterCollection()
		{
			SessionFilterCollection allFilters = new SessionFilterCollection();
			// An empty filter, where no criterion is set, converts to an empty collection.
			if (!IsEmpty)
			{
				if (this.RunState.HasValue)
				{
					allFilters.Add(new RunStateFilter(this.RunState.Value));
				}

				// PastDays takes precedence: with PastDays = 7 and a FromDate set, only a 7-day
				// relative filter is added and both dates are ignored.
				if (PastDays.HasValue)
				{
					allFilters.Add(new RelativeDateFilter(PastDays.Value, UnitOfTime.Day));
				}
				else if (FromDate.HasValue || ThroughDate.HasValue)
				{
					allFilters.Add(new DateRangeFilter(FromDate, ThroughDate));
				}

				// Hosts must be non-null when FilterByHostName is true, since it is enumerated
				// here.
				if (FilterByHostName)
				{
					HostNameFilter hostNameFilter = new HostNameFilter();
					foreach (string host in Hosts)
					{
						hostNameFilter.AddHost(host);
					}
					allFilters.Add(hostNameFilter);
				}

				if (SessionNameComparison.HasValue)
				{
					// Each legacy style maps to the style of the same name; the Equals default
					// covers any value outside the six cases.
					SessionFilter.ComparisonStyle comparisonStyle = SessionFilter.ComparisonStyle.Equals;
					switch (SessionNameComparison.Value)
					{
						case ComparisonStyle.Contains:
							comparisonStyle = SessionFilter.ComparisonStyle.Contains;
							break;
						case ComparisonStyle.EndsWith:
							comparisonStyle = SessionFilter.ComparisonStyle.EndsWith;
							break;
						case ComparisonStyle.Equals:
							comparisonStyle = SessionFilter.ComparisonStyle.Equals;
							break;
						case ComparisonStyle.NotContains:
							comparisonStyle = SessionFilter.ComparisonStyle.NotContains;
							break;
						case ComparisonStyle.NotEquals:
							comparisonStyle = SessionFilter.ComparisonStyle.NotEquals;
							break;
						case ComparisonStyle.StartsWith:
							comparisonStyle = SessionFilter.ComparisonStyle.StartsWith;
							break;
					}

					// Added only when a comparison style is set; the name and case flag are copied
					// without checks.
					SessionNameFilter sessionNameFilter = new SessionNameFilter(comparisonStyle);
					sessionNameFilter.SessionNameIgnoreCase = SessionNameIgnoreCase;
					sessionNameFilter.SessionName = SessionName;
					allFilters.Add(sessionNameFilter);
				}
			}

			return allFilters;
		}

	    public List<System.String> Hosts;

		public DateTime? FromDate;

		public bool FilterByHostName;
		public RunState? RunState;
		public ComparisonStyle? SessionNameComparison;
		public bool SessionNameIgnoreCase;
		public int? PastDays;
		public DateTime? ThroughDate;
		public string SessionName;

		public bool IsEmpty
		{
			get
			{
				// SessionName and SessionNameIgnoreCase alone do not count; without a comparison
				// style the filter is still empty.
				return !PastDays.HasValue && !FromDate.HasValue && !ThroughDate.HasValue && !RunState.HasValue && !SessionNameComparison.HasValue && !FilterByHostName;
			}
		}

		public DateTime? FromDateUTC
		{
			get
			{
				DateTime? fromDateUTC = new DateTime?();
				if (FromDate.HasValue)
				{
					// ToUniversalTime treats an Unspecified kind as local time, so a plain date is
					// shifted by the machine's offset.
					fromDateUTC = FromDate.Value.ToUniversalTime();
				}
				return fromDateUTC;
			}
		}

		public DateTime? ThroughDateUTC
		{
			get
			{
				DateTime? throughDateUTC = new DateTime?();
				if (ThroughDate.HasValue)
				{
					throughDateUTC = ThroughDate.Value.ToUniversalTime();
				}
				return throughDateUTC;
			}
		}
	}
}
