using System.Collections.Generic;

namespace Torratra.DataTypes
{
    /// <summary>
    /// An instrument console command with its help text.
    /// </summary>
    public class TerminalCommand
    {
        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public TerminalCommand()
        {
        }

        /// <summary>
        /// ApplicableInstruments is left null here, so a command built this way applies to every
        /// instrument.
        /// </summary>
        public TerminalCommand(string command, string explanation, string usage)
        {
            Command = command;
            Explanation = explanation;
            Usage = usage;
        }

        public string Command { get; set; }

        public string Explanation { get; set; }

        public string Usage { get; set; }

        /// <summary>
        /// Gets or sets the instruments the command is limited to; null when it applies to all.
        /// </summary>
        public List<SpectrometerType> ApplicableInstruments { get; set; }
    }
}
