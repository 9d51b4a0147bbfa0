using System;
using System.Data.Common;

namespace PlaybackHistory
{
    /// <summary>
    /// Base class for PlaybackEvents that support and provide Ids.
    /// </summary>
    /// <remarks>
    /// This is necessary in order to bind IDs to the correct PlSE.
    /// Every such class must implement RetrieveId and return an object
    /// that inherits from IdStorageResult.
    /// </remarks>
    [Serializable]
    public abstract class IdProvidingPlaybackEvent : PlaybackEvent
    {
        /// <summary>
        /// Tells the storage pipeline that this event's result is an IdStorageResult whose id must
        /// be handed back to its entry.
        /// </summary>
        public override bool StorageProvidesIds
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Creator subclass for IdProvidingPlayback events.
    /// </summary>
    /// <remarks>
    /// It's necessary to hold on to the target of the PlaybackEvent so that we can retrieve
    /// and set the Id. This information was previously stored in SPlaybackEvent, but that was
    /// too heavyweight because the ids weren't necessary and consumed values that the historydb
    /// doesn't track or provide.
    /// </remarks>
    public class IdProvidingPlaybackEventCreator : PlaybackEventCreator
    {
        /// <summary>
        /// Should be the Id target.
        /// </summary>
        private PlaybackHistoryEntry idTarget;

        // see super
        public IdProvidingPlaybackEventCreator(PlaybackHistoryEntry idTarget,
			                                   PlaybackEventFunction playbackEventFunction,
			                                   PlaybackEventDescriptionFunction playbackEventDescriptionFunction,
			                                   PlaybackHistoryEntry[] associatedEntries, bool requiresSequenceNumber) :
            base(playbackEventFunction, playbackEventDescriptionFunction, associatedEntries, requiresSequenceNumber)
		{
            // The entry that receives the database id once the event has been stored.
            this.idTarget = idTarget;
        }

        /// <summary>
        /// Used by PlaybackHistory.CompletePlaybackEventProcessing to retrieve the ID.
        /// </summary>
        public void RetrieveId(IdStorageResult storageResult) 
		{
			// this method has to provide some way to get the id back to this, and set it in the targetEntry
            idTarget.SetDatabaseId(storageResult);			
		}
    }

    /// <summary>
    /// Special type of storage result that also provides an Id.
    /// </summary>
    /// <remarks>
    /// Subclassed by all IdProviding PlaybackEvents.
    /// </remarks>
    [Serializable]
    public abstract class IdStorageResult : StorageResult
    {
        /// <summary>
        /// Provided Id, to bind this result to a PlSE
        /// </summary>
        public readonly long? Id = null;

        /// <summary>
        /// Construct with an Id (cloned from output of PlaybackEvent.Store)
        /// </summary>
        public IdStorageResult(long? id)
            : base(id != null)
        {
            // A null id means storage failed; the success flag passed to the base derives from it.
            Id = id;
        }
    }

    /// <summary>
    /// PlaybackEvent to update the load test table when a load test has completed.
    /// </summary>
    [Serializable]
    public class LoadTestEndedEvent : PlaybackEvent
    {
	    private readonly int totalVirtualUsers;
	    private readonly int peakConcurrentVirtualUsers;
	    private readonly int numPageHits;
	    private readonly long numBytesSent;
	    private readonly long numBytesReceived;
	    private readonly long minResponseTimeMs;
	    private readonly long maxResponseTimeMs;
	    private readonly long avgResponseTimeMs;
	    private readonly long numWarnings;
	    private readonly long numErrors; 
	
	    /// <summary>
	    /// The -1 default is always overwritten by the constructor.
	    /// </summary>
	    private readonly long playbackSessionId = -1;

        /// <summary>
        /// Constructor for the PlaybackEvent. All counts passed to the constructor are from the associated LoadTestView.
        /// </summary>
        public LoadTestEndedEvent(long playbackSessionId, int totalVirtualUsers, int peakConcurrentVirtualUsers, int numPageHits,
	                              long numBytesSent, long numBytesReceived, long minResponseTimeMs, long maxResponseTimeMs, 
                                  long avgResponseTimeMs, long numWarnings, long numErrors) 
	    {
		    this.playbackSessionId = playbackSessionId;
		    this.totalVirtualUsers = totalVirtualUsers;
		    this.peakConcurrentVirtualUsers = peakConcurrentVirtualUsers;
		    this.numPageHits = numPageHits;
		    this.numBytesSent = numBytesSent;
		    this.numBytesReceived = numBytesReceived;
		    this.minResponseTimeMs = minResponseTimeMs;
		    this.maxResponseTimeMs = maxResponseTimeMs;
		    this.avgResponseTimeMs = avgResponseTimeMs;
		    this.numWarnings = numWarnings;
		    this.numErrors = numErrors;
	    }

        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool result = false;
            // The id is reserved before the insert; if the insert fails, that id is not reused
            // here.
            long loadTestId = db.GetNextLoadTestId();

            using (DbCommand cmd = transaction.Connection.CreateCommand())
            {
                // The INSERT lists no columns, so the twelve parameters must match QAW_LOAD_TEST's
                // column order exactly.
                cmd.CommandText = db.FormatSql("INSERT INTO QAW_LOAD_TEST VALUES (@loadTestId, @playbackSessionId, @totalVirtualUsers, "
                    + "@peakConcurrentVirtualUsers, @numPageHits, @numBytesSent, @numBytesReceived, "
                    + "@minResponseTimeMs, @maxResponseTimeMs, @avgResponseTimeMs, @numWarnings, @numErrors)");
                cmd.Transaction = transaction;

                db.BindInt64ParamToCommand(cmd, "@loadTestId", loadTestId);
                db.BindInt64ParamToCommand(cmd, "@playbackSessionId", playbackSessionId);
                db.BindInt32ParamToCommand(cmd, "@totalVirtualUsers", totalVirtualUsers);
                db.BindInt32ParamToCommand(cmd, "@peakConcurrentVirtualUsers", peakConcurrentVirtualUsers);
                db.BindInt32ParamToCommand(cmd, "@numPageHits", numPageHits);
                db.BindInt64ParamToCommand(cmd, "@numBytesSent", numBytesSent);
                db.BindInt64ParamToCommand(cmd, "@numBytesReceived", numBytesReceived);
                db.BindInt64ParamToCommand(cmd, "@minResponseTimeMs", minResponseTimeMs);
                db.BindInt64ParamToCommand(cmd, "@maxResponseTimeMs", maxResponseTimeMs);
                db.BindInt64ParamToCommand(cmd, "@avgResponseTimeMs", avgResponseTimeMs);
                db.BindInt64ParamToCommand(cmd, "@numWarnings", numWarnings);
                db.BindInt64ParamToCommand(cmd, "@numErrors", numErrors);

                // Success means exactly one row inserted; an exception from ExecuteNonQuery is not
                // caught here and propagates to the caller.
                if (cmd.ExecuteNonQuery() == 1)
                {
                    result = true;
                }
            }

            return new LoadTestEndedStorageResult(result);
        }
    }   

    /// <summary>
    /// Storage result subclass for LoadTestEndedEvent
    /// </summary>
    /// <remarks>
    /// Has no additional responsibility.
    /// </remarks>
    [Serializable]
    public class LoadTestEndedStorageResult : StorageResult
    {
        public LoadTestEndedStorageResult(bool succeeded) : base(succeeded)
        {
            
        }
    }
}
