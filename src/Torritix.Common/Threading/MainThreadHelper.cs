using System;
using System.Threading;
using System.Windows.Threading;
using Torritix.Common.Attributes;

namespace Torritix.Common.Threading
{
    /// <summary>
    /// Runs calls on the host's main UI thread, through the SynchronizationContext that thread has.
    /// </summary>
    public static class MainThreadHelper
    {
        #region Fields - static
        private static Thread s_threadMain;
        private static SynchronizationContext s_synchronizationContextMain;
        #endregion

        #region Methods
        /// <summary>
        /// Records the calling thread, and its SynchronizationContext, as the host's main UI thread.
        /// </summary>
        [UsableFromMainThreadOnly("The host's main UI thread is the one that calls it")]
        public static void InitializeInMainThread()
        {
            s_threadMain = Thread.CurrentThread;
            s_synchronizationContextMain = SynchronizationContext.Current;
        }

        /// <summary>
        /// Queues a call on the main UI thread.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="action">The call.</param>
        /// <param name="dispatcherPriority">The priority; the host's queue keeps its own order.</param>
        /// <param name="tArgument">The argument of the call.</param>
        public static void BeginInvoke<T>(Action<T> action, DispatcherPriority dispatcherPriority, T tArgument)
        {
            s_synchronizationContextMain.Post(oStatePar => action((T)oStatePar), tArgument);
        }

        /// <summary>
        /// Calls at once when already on the main UI thread, else queues the call there.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="action">The call.</param>
        /// <param name="dispatcherPriority">The priority of a queued call.</param>
        /// <param name="tArgument">The argument of the call.</param>
        public static void BeginInvokeOrDirectly<T>(Action<T> action, DispatcherPriority dispatcherPriority, T tArgument)
        {
            if (Thread.CurrentThread == s_threadMain)
            {
                action(tArgument);
            }
            else
            {
                BeginInvoke(action, dispatcherPriority, tArgument);
            }
        }
        #endregion
    }
}
