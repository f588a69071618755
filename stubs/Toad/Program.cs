// Stand-in for Toad for SQL Server, the program that the add-in starts (another program, not rebuilt):
// it says which Toad runs and prints each command that the add-in sends it.
using System;
using System.IO;
using System.IO.Pipes;
using Torritix.Common.Map;

namespace Torritix.Toad
{
    /// <summary>
    /// The Toad program.
    /// </summary>
    public static class Program
    {
        #region Fields - constant
        private const int IdleMillisecondsMax = 15000;
        #endregion

        #region Methods
        /// <summary>
        /// Serves the pipe named after the app id until no command comes for a while.
        /// </summary>
        /// <param name="asArgs">The edition and the short version.</param>
        public static void Main(string[] asArgs)
        {
            ToadAppId toadAppId = new ToadAppId(asArgs[0], Version.Parse(asArgs[1]));
            Console.WriteLine("Toad for SQL Server {0} {1} runs", toadAppId.Edition, toadAppId.ShortVersion);

            using (NamedPipeServerStream namedPipeServerStream = new NamedPipeServerStream(toadAppId.ToString(), PipeDirection.In))
            {
                while (namedPipeServerStream.WaitForConnectionAsync().Wait(IdleMillisecondsMax))
                {
                    StreamReader streamReader = new StreamReader(namedPipeServerStream);
                    string sLine;
                    while ((sLine = streamReader.ReadLine()) != null)
                    {
                        string[] asParts = sLine.Split('\t');
                        Console.WriteLine("Command {0}, database {1}, connection {2}", asParts[0], asParts[1], asParts[2]);
                    }

                    namedPipeServerStream.Disconnect();
                }
            }

            Console.WriteLine("Toad for SQL Server {0} {1} exits: no command came", toadAppId.Edition, toadAppId.ShortVersion);
        }
        #endregion
    }
}
