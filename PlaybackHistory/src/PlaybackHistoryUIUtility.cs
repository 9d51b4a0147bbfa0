/*
 * Delegate shapes that turn PlaybackHistoryEntry arrays into a description string or a
 * PlaybackEvent.
 */
namespace PlaybackHistory {
	public delegate string PlaybackEventDescriptionFunction( PlaybackHistoryEntry[] associatedEntries );
	public delegate PlaybackEvent PlaybackEventFunction( PlaybackHistoryEntry[] associatedEntries );

}
