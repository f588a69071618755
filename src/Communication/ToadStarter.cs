/*
 * Launches an external process off the calling thread, using an application id that must be
 * assigned before StartToad runs. The work is queued on the thread pool, and any exception it
 * raises is sent back to the main thread for display.
 */
using System;
using System.Threading;

using Torritix.Toad.SSMSAddin.Notification;
using Torritix.Common.Threading;
using System.Windows.Threading;
using Torritix.Common.Map;

namespace Torritix.Toad.SSMSAddin.Communication
{
    public static class ToadStarter
    {
        #region Properties
        public static ToadAppId ToadAppId
        {
            get
            {
                // A value equal to the type's default marks an id that was never assigned, so
                // reading it fails at once instead of starting with an empty id.
                if (s_toadAppId == default(ToadAppId))
                    throw new InvalidOperationException("ToadStarter.ToadAppId is not initialized before using");
                return s_toadAppId;
            }
            set
            {
                s_toadAppId = value;
            }
        }
        #endregion

        #region start/stop toad parts
        public static bool StartToad()
        {
            ThreadPool.QueueUserWorkItem((oStateParam) =>
            {
                try
                {
                    // ToadAppId is read on the pool thread, so an unassigned id also surfaces
                    // through the catch below rather than at the caller.
                    ToadStarter.StartToadImpl(ToadAppId);
                }
                catch (Exception ex)
                {
                    MainThreadHelper.BeginInvoke<Exception>(new Action<Exception>(ExceptionNotifier.ShowMessage),
                                                      DispatcherPriority.Normal, ex);
                }
            });
            // Returns true once the work item is queued, whatever the launch later does.
            return true;
        }

        private static bool StartToadImpl(object oParams)
        {
            bool bToadStarted = Torritix.Toad.Interprocess.ToadProcess.StartToadProcess((ToadAppId)oParams);
            return bToadStarted;
        }
        #endregion

        #region Fields - static
        private static ToadAppId s_toadAppId = default(ToadAppId);
        #endregion
    }
}
