/*
 * A command string paired with a delay in milliseconds. Json.NET builds it through the marked
 * constructor, and the delay defaults to 0.
 */
using Newtonsoft.Json;

namespace Torratra.DataTypes
{
    [JsonObject]
    public class Command
    {
        public string CommandStr;
        public float DelayMs;

        [JsonConstructor]
        public Command(string command, float delay = 0)
        {
            CommandStr = command;
            DelayMs = delay;
        }
    }
}
