/*
 * Command-line options bound by dotnetCampus.Cli under the given names. Each is nullable, so an
 * omitted option stays null; Program checks this for the port and the two names.
 */
using dotnetCampus.Cli;

namespace FourSidesInfraredBlackboardSDK
{
    class StartOptions
    {
        [Option("WebsocketPort")]
        public int? WebsocketPort { get; set; }

        [Option("ShareMemoryName")]
        public string? ShareMemoryName { get; set; }

        [Option("DataSyncMutexName")]
        public string? DataSyncMutexName { get; set; }

        [Option("Fps")]
        public int? Fps { get; set; }
    } 
}
