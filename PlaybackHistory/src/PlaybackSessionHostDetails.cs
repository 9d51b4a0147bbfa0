/*
 * Immutable pairing of a host name with its integer id; both are set once by the constructor.
 */
#pragma warning disable 665

namespace PlaybackHistory
{
	public class PlaybackSessionHostDetails
	{
		#region Fields

		public readonly string Name;
		public readonly int Id;

		#endregion Fields

		#region Methods

		public PlaybackSessionHostDetails(string name, int id)
		{
			this.Name = name;
			this.Id = id;
		}

		#endregion Methods
	}
}
#pragma warning restore 665
