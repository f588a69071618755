// Stand-in for Toad's command channel (Toad for SQL Server is another program, not rebuilt):
// a command goes as one line over the pipe that the Toad program serves.
using System;
using System.IO;
using System.IO.Pipes;
using Torritix.Common.Communication;
using Torritix.Common.Map;
using Torritix.Toad.Interprocess;

namespace Torritix.Toad.Communication
{
    /// <summary>
    /// The commands that Toad takes from the add-in.
    /// </summary>
    public interface IToadExtCommandContract
    {
        /// <summary>
        /// Runs a database command in Toad.
        /// </summary>
        /// <param name="enumToadExtCommands">The command.</param>
        /// <param name="sConnectionString">The connection of the database's server.</param>
        /// <param name="sDbName">The database.</param>
        void StartDBCommand(EnumToadExtCommands enumToadExtCommands, string sConnectionString, string sDbName);
    }

    /// <summary>
    /// Opens the channel to a Toad, starting it where none answers.
    /// </summary>
    public static class ToadExtCommandChannelManager
    {
        #region Fields - constant
        private const int ConnectMillisecondsRunning = 1000;
        private const int ConnectMillisecondsStarting = 20000;
        #endregion

        #region Methods
        /// <summary>
        /// Runs an operation on the channel to the Toad of an app id.
        /// </summary>
        /// <param name="funcOperation">The operation.</param>
        /// <param name="toadAppId">Which Toad.</param>
        /// <returns>The operation's result.</returns>
        public static bool RunOperation(Func<IToadExtCommandContract, bool> funcOperation, ToadAppId toadAppId)
        {
            using (NamedPipeClientStream namedPipeClientStream = new NamedPipeClientStream(".", toadAppId.ToString(), PipeDirection.Out))
            {
                try
                {
                    namedPipeClientStream.Connect(ConnectMillisecondsRunning);
                }
                catch (TimeoutException)
                {
                    ToadProcess.StartToadProcess(toadAppId);
                    namedPipeClientStream.Connect(ConnectMillisecondsStarting);
                }

                using (StreamWriter streamWriter = new StreamWriter(namedPipeClientStream))
                {
                    return funcOperation(new PipeContract(streamWriter));
                }
            }
        }
        #endregion

        #region Nested types
        private sealed class PipeContract : IToadExtCommandContract
        {
            private readonly StreamWriter _streamWriter;

            public PipeContract(StreamWriter streamWriter)
            {
                _streamWriter = streamWriter;
            }

            public void StartDBCommand(EnumToadExtCommands enumToadExtCommands, string sConnectionString, string sDbName)
            {
                _streamWriter.WriteLine(string.Join("\t", enumToadExtCommands, sDbName, sConnectionString));
                _streamWriter.Flush();
            }
        }
        #endregion
    }
}
