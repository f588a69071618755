using System.Collections.Generic;
using System.Threading;

namespace Torritix.Toad.SSMSAddin.Tests
{
    /// <summary>
    /// Stands for the host's UI thread: keeps the state of each call posted to it and runs none.
    /// </summary>
    public sealed class KeepingSynchronizationContext : SynchronizationContext
    {
        private readonly List<object> _lstPosted = new List<object>();

        public override void Post(SendOrPostCallback sendOrPostCallback, object oState)
        {
            lock (_lstPosted)
            {
                // The callback is never run; only its state is kept.
                _lstPosted.Add(oState);
                // Wakes any WaitForPosted caller.
                Monitor.PulseAll(_lstPosted);
            }
        }

        /// <summary>
        /// Waits up to 10 seconds for a first post, then gives the states posted so far.
        /// </summary>
        public object[] WaitForPosted()
        {
            lock (_lstPosted)
            {
                if (_lstPosted.Count == 0)
                {
                    // The lock is released while waiting. If nothing is posted within 10 seconds,
                    // an empty array is returned.
                    Monitor.Wait(_lstPosted, 10000);
                }

                return _lstPosted.ToArray();
            }
        }

        /// <summary>
        /// Gets the states posted so far.
        /// </summary>
        public object[] Posted
        {
            get
            {
                lock (_lstPosted)
                {
                    // A copy is returned so callers can read it outside the lock.
                    return _lstPosted.ToArray();
                }
            }
        }
    }
}
