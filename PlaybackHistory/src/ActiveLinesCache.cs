using System;
using System.Collections.Generic;
using System.Linq;


namespace PlaybackHistory
{
    /// <summary>
    /// Cache of script lines currently being played back.
    /// </summary>
    public class ActiveLinesCache
    {
        /// <summary>
        /// Five slots per session; once full, a new line is kept only if its sequence number is
        /// above the oldest cached one, which it then displaces.
        /// </summary>
        private const int CACHE_SIZE = 5; // 1 for the most recent line, 1 for second-most recent, 1 for almost always 
                                          // being the context switch, and 2 for lines that could be hidden behind a tooltip+line number.

        /// <summary>
        /// Map from playback sessions to active script lines. Needs to be locked before accessing.
        /// </summary>
        private Dictionary<long,LinkedList<ScriptLineRunDetails>> cache = new Dictionary<long, LinkedList<ScriptLineRunDetails>>();

        /// <summary>
        /// Object used to lock access to cache.
        /// </summary>
        private Object cacheLock = new Object();

        /// <summary>
        /// Add a new playback session to the cache.
        /// </summary>
        /// <param name="sessionId">id of the playback session.</param>
        public void AddSession(long sessionId)
        {
            // Re-adding an existing session replaces its list with an empty one, dropping any
            // cached lines.
            lock (cacheLock)
                cache[sessionId] = new LinkedList<ScriptLineRunDetails>();
        }

        /// <summary>
        /// Add the new script line run to the session's cache.
        /// </summary>
        public bool AddScriptLineRun(long sessionId, ScriptLineRunDetails details, LastLinesCache lastLinesCache)
        {
            // Returns true only when the session was already in this cache; false is returned even
            // when the line was cached through the last-lines or placeholder path.
            LinkedList<ScriptLineRunDetails> cachedList = null;
            bool result = false;

            lock (cacheLock)
            {
                result = cache.TryGetValue(sessionId, out cachedList);

                // If the session is not in the cache, then we were not able to locate the session OR there is a summary cached 
                // in the LastLinesCache. 
                // Unfortunately it is too difficult to load the EventCache from the database because we may not know which
                // stack frame is the "active" one, so it's best to let this script line run be cached rather than
                // put directly in the database.

                // Check for it in the last lines cache; if we find it there, move it to the main cache
                if (result)
                {
                    AddLineToSortedCache(details, cachedList);
                }
                else
                {
                    ScriptLineRunDetails[] lastLines = lastLinesCache.TryGetFromCache(sessionId);
                    if (lastLines != null)
                    {
                        // The session moves out of the last-lines cache so it is never held in
                        // both caches at once.
                        cache[sessionId] = new LinkedList<ScriptLineRunDetails>(lastLines);
                        lastLinesCache.RemoveFromCache(sessionId);        // REMOVING IT FROM THE LAST LINES CACHE!!
                        AddLineToSortedCache(details, cache[sessionId]);
                    }
                    else
                    {
                        // The placeholder entry marks this list as incomplete, so RemoveFromCache
                        // later returns null instead of a partial history.
                        var dummyList = new LinkedList<ScriptLineRunDetails>();

                        // No valid data, session probably in the middle of playing back.
                        // add a message to the dummy linkedlist and arbitrarily add it to the end of the list. We should expect to 
                        // receive context switch so this should be temporary.
                        dummyList.AddFirst(new LoadingScriptLineRunDetail());
                        // Appended without ordering or size checks; later lines go through
                        // AddLineToSortedCache and may evict this one.
                        dummyList.AddLast(details);
                        cache[sessionId] = dummyList;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Used to add a script line to SESSION cache in a way that ensures the lines in it remain
        /// sorted by sequence number.
        /// 
        /// Will _only_ add a new line if there is room for more lines in the cache OR the new script
        /// line is not before any of the lines already in the cache. 
        /// </summary>
        private static bool AddLineToSortedCache(ScriptLineRunDetails details, LinkedList<ScriptLineRunDetails> cachedList)
        {
            // If the sequence number of the script line we would add is less than the lowest in the cache, we don't want it
            bool addcurrent = true;

            // Example: cache holds sequence numbers 10..14; a line numbered 9 is dropped, a line
            // numbered 12 evicts 10 and is inserted between 11 and 13.
            if (cachedList.Count == CACHE_SIZE)
            {
                if (details.SequenceNumber > cachedList.First.Value.SequenceNumber)
                {
                    cachedList.RemoveFirst(); // discard the oldest line in the cache, since we expect lines to be added at least roughly in order
                }
                else
                {
                    addcurrent = false;
                }
            }

            if (addcurrent)
            {

                // make sure the new event is after all other events
                LinkedListNode<ScriptLineRunDetails> lastEvent = cachedList.Last;

                // Walks back from the tail, so in-order arrivals cost one comparison; equal
                // sequence numbers are placed after existing ones.
                if (lastEvent != null && lastEvent.Value.SequenceNumber > details.SequenceNumber)
                {
                    // find the right spot in the cache for this new event
                    while (lastEvent.Previous != null && lastEvent.Previous.Value.SequenceNumber > details.SequenceNumber)
                    {
                        lastEvent = lastEvent.Previous;
                    }

                    cachedList.AddBefore(lastEvent, details);
                }
                else
                {
                    // if it's the latest sequence number in the cache, just stick it in the end
                    cachedList.AddLast(details);
                }
            }

            return addcurrent;
        }
        
        /// <summary>
        /// Update the new state of the active script line run.
        /// </summary>
        public void UpdateRunState(long sessionId, long scriptLineRunId, RunState newRunState)
        {
            lock (cacheLock)
            {
                LinkedListNode<ScriptLineRunDetails> oldDetails = GetScriptLineNode(sessionId, scriptLineRunId);
                if (oldDetails != null)
                {
                    ScriptLineRunDetails oldVal = oldDetails.Value;
                    // The details are rebuilt rather than mutated, so any arrays handed out
                    // earlier keep the old run state.
                    ScriptLineRunDetails newDetails = new ScriptLineRunDetails(oldVal.StackFrameId, oldVal.Id, oldVal.SequenceNumber, oldVal.LineNumber,
                                                        oldVal.Text, oldVal.StartTime, newRunState);
                    oldDetails.Value = newDetails;
                }
            }
        }

        /// <summary>
        /// Add a script line run message to a script line run in the cache
        /// </summary>
        public void AddMessage(long sessionId, long scriptLineRunId, ScriptLineRunMessageDetails message)
        {
            lock (cacheLock)
            {
                LinkedListNode<ScriptLineRunDetails> details = GetScriptLineNode(sessionId, scriptLineRunId);
                if (details == null)
                    return;

                // Unknown sessions or line runs are ignored silently, since only the most recent
                // lines are cached.
                details.Value.AddMessage(message);
            }
        }

        /// <summary>
        /// Update the message type for a given message for a line run.
        /// 
        /// This is used to fix up errors that are at first thought to be warnings.
        /// </summary>
        public void UpdateMessageType(long sessionId, long scriptLineRunId, long scriptLineRunMessageId, MessageType newMessageType)
        {
            lock (cacheLock)
            {
                var details = GetScriptLineNode(sessionId, scriptLineRunId)?.Value;
                // The message is removed and re-added with the same id, sequence number and text
                // so only its type changes; nothing happens if the line or message isn't cached.
                var oldMessage = details?.RemoveMessageById(scriptLineRunMessageId);

                if (oldMessage != null)
                {
                    details.AddMessage(new ScriptLineRunMessageDetails(oldMessage.SequenceNumber, oldMessage.Text, newMessageType, scriptLineRunMessageId));
                }
            }
        }

        /// <summary>
        /// Linear scan over at most a few nodes; callers must hold cacheLock. Returns null when the
        /// session or line run is absent.
        /// </summary>
        private LinkedListNode<ScriptLineRunDetails> GetScriptLineNode(long sessionId, long scriptLineRunId)
        {
            LinkedListNode<ScriptLineRunDetails> node = null;
            LinkedList<ScriptLineRunDetails> activeDetailsList = null;

            if (cache.TryGetValue(sessionId, out activeDetailsList))
            {
                node = activeDetailsList.First;
                while (node != null && (node.Value.Id != scriptLineRunId))
                    node = node.Next;
            }

            return node;
        }
        
        /// <summary>
        /// When a session has completed the cached ScriptLineRuns are returned to be stored in the LastLinesCache
        /// </summary>
        public ScriptLineRunDetails[] RemoveFromCache(long sessionId)
        {

            LinkedList<ScriptLineRunDetails> result = null;
            lock (cacheLock)
            {
                // A session never added, or already removed, has nothing to hand back.
                if (!cache.TryGetValue(sessionId, out result))
                    return null;
                cache.Remove(sessionId);
            }

            // if the retrieved result has a "dummy" entry, then that means the activelines cache
            // doesn't have any or all entries for the session. We don't want to bother storing the session's
            // entries in the last lines cache, so we just go ahead and mark the result as null.
            bool hasAllRealEntries = true;
            // Iterated outside the lock; the list is no longer reachable from the cache after
            // removal.
            foreach (var detail in result)
            {
                if (detail is LoadingScriptLineRunDetail)
                {
                    hasAllRealEntries = false;
                    break;
                }
            }
            if (!hasAllRealEntries)
                result = null;

            if (result == null)
                return null;
            else
                return result.ToArray<ScriptLineRunDetails>();
        }

        /// <summary>
        /// If the playback session lines are in the EventCache then return them.
        /// This is to get the session from the EventCache to store in the LastLinesCache so it may be quicker to view all the lines of the session since we already have them.
        /// </summary>
        public ScriptLineRunDetails[] TryGetFromCache(long sessionId)
        {
            LinkedList<ScriptLineRunDetails> result = null;
            lock (cacheLock)
            {
                cache.TryGetValue(sessionId, out result);

                if (result == null)
                    return null;

                // A copy is returned so callers can read it without holding the lock.
                return result.ToArray<ScriptLineRunDetails>();
            }
        }

        internal long[] GetPlaybackSessionsToMarkAsInactive(DateTime minDate)
        {
            List<long> idsToMark = new List<long>();

            lock (cacheLock)
            {
                foreach (var current in cache)
                {
                    // The LinkedList is supposed to store the LineRuns in order, thus the last LineRun's StartTime is guaranteed to be the latest.
                    var lastScriptLineRun = current.Value.Last;
                    // A session with an empty list yields a null comparison, which is false, so it
                    // is never marked inactive.
                    if (lastScriptLineRun?.Value.StartTime < minDate)
                    {
                        idsToMark.Add(current.Key);
                    }
                }
            }

            return idsToMark.ToArray();
        }
    }
}
