/*
 * Sends trace output to the Core given at construction: Write and WriteLine both pass the message
 * to WriteInfo, so neither adds a line break of its own.
 */
using System.Diagnostics;

namespace Jallero.Components.Wix.Core
{
    public class SetupTraceListener : TraceListener
    {
        private readonly Core core;

        public SetupTraceListener(Core core)
        {
            this.core = core;
        }

        public override void Write(string message)
        {
            this.core.WriteInfo(message);
        }

        public override void WriteLine(string message)
        {
            this.core.WriteInfo(message);
        }
    }
}
