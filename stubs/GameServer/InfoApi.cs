// The game-server stand-in's /info (NetworkAdapter.GetServerInfo): the clock difference and the building,
// airplane and seaplane tables, which come from info.json beside the program.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class InfoApi
    {
        readonly JObject tables;

        public InfoApi(string file)
        {
            tables = GameServer.ParseJson(File.ReadAllText(file));
        }

        public JObject Handle(ApiCall call)
        {
            long clientTicks;
            if (!long.TryParse(call.Param("datetime"), NumberStyles.Integer, CultureInfo.InvariantCulture, out clientTicks))
                throw new ApiError("No datetime given");

            JObject reply = (JObject)tables.DeepClone();
            reply["error"] = false;
            // Seconds that the server's clock is ahead of the device's (DateTime.UtcNow.Ticks).
            reply["timediff"] = (int)Math.Round((DateTime.UtcNow.Ticks - clientTicks) / (double)TimeSpan.TicksPerSecond);
            return reply;
        }
    }
}
