// Stand-in for Toad's process start (Toad for SQL Server is another program, not rebuilt).
using System.Diagnostics;
using System.Reflection;
using Torritix.Common.Map;

namespace Torritix.Toad.Interprocess
{
    /// <summary>
    /// Starts Toad.
    /// </summary>
    public static class ToadProcess
    {
        #region Methods
        /// <summary>
        /// Starts the Toad program for an app id.
        /// </summary>
        /// <param name="toadAppId">The edition and the version to start.</param>
        /// <returns>True once started.</returns>
        public static bool StartToadProcess(ToadAppId toadAppId)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo(
                Assembly.GetExecutingAssembly().Location,
                "\"" + toadAppId.Edition + "\" " + toadAppId.ShortVersion) { UseShellExecute = false };

            return Process.Start(processStartInfo) != null;
        }
        #endregion
    }
}
