/*
 * Command-line options; WebsocketPort is null when absent, and Main then does nothing.
 */
using dotnetCampus.Cli;

namespace FourSidesInfraredBlackboardSDK ;

class StartOptions
{
    [Option("WebsocketPort")]
    public int? WebsocketPort { get; set; }
}
