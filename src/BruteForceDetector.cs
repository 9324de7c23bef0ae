/*
 * Counts failed logins per IP address and blocks an address after five failures. The state sits in
 * a static map that every instance shares, guarded by one lock. RegisterFailedAttempt opens or
 * restarts an entry and counts. IsBlocked reports the block and drops entries that have gone
 * stale. ResetAttempts forgets an address.
 */
using System;
using System.Collections.Generic;

namespace AdminPanelAPI
{
    public class BruteForceDetector
    {
        private const int MaxFailedAttempts = 5;
        private static readonly TimeSpan AttemptWindow = TimeSpan.FromMinutes(15);
        private static readonly TimeSpan BlockDuration = TimeSpan.FromMinutes(15);

        /// <summary>
        /// The map is static, so it outlives each detector and each request. An entry stays until
        /// it is read as stale, reset or replaced.
        /// </summary>
        private static readonly Dictionary<string, FailedLogin> Attempts = new Dictionary<string, FailedLogin>();
        private static readonly object SyncLock = new object();

        private class FailedLogin
        {
            public int Count { get; set; }
            public DateTime FirstAttempt { get; set; }
            public DateTime BlockedUntil { get; set; }
        }

        public bool IsBlocked(string ipAddress)
        {
            lock (SyncLock)
            {
                FailedLogin entry;
                if (!Attempts.TryGetValue(ipAddress, out entry))
                    return false;
                if (IsStale(entry))
                {
                    Attempts.Remove(ipAddress);
                    return false;
                }
                return entry.Count >= MaxFailedAttempts;
            }
        }

        public void RegisterFailedAttempt(string ipAddress)
        {
            lock (SyncLock)
            {
                FailedLogin entry;
                if (!Attempts.TryGetValue(ipAddress, out entry) || IsStale(entry))
                {
                    entry = new FailedLogin();
                    entry.FirstAttempt = DateTime.Now;
                    Attempts[ipAddress] = entry;
                }
                entry.Count++;
                // Example: five failures within 15 minutes block the address for 15 minutes from
                // the fifth. Each further failure during the block counts as the sixth, seventh
                // and so on, and pushes BlockedUntil out again. Four failures lapse 15 minutes
                // after the first one.
                if (entry.Count >= MaxFailedAttempts)
                    entry.BlockedUntil = DateTime.Now.Add(BlockDuration);
            }
        }

        public void ResetAttempts(string ipAddress)
        {
            lock (SyncLock)
            {
                Attempts.Remove(ipAddress);
            }
        }

        // A blocked address is stale once its block ends; otherwise once its counting window ends.
        private static bool IsStale(FailedLogin entry)
        {
            if (entry.Count >= MaxFailedAttempts)
                return entry.BlockedUntil <= DateTime.Now;
            return entry.FirstAttempt.Add(AttemptWindow) <= DateTime.Now;
        }
    }
}
