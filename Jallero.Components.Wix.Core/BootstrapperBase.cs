using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Jallero.Components.Wix.Core
{
    /// <summary>
    /// Base of the bootstrapper applications: creates the Core that drives the engine, and quits the
    /// engine with the exit code the Core kept.
    /// </summary>
    public abstract class BootstrapperBase : BootstrapperApplication
    {
        protected Core core;

        /// <summary>
        /// Set by the UI to the dispatcher its loop runs on.
        /// </summary>
        public Dispatcher MainDispatcher { get; set; }

        public bool IsStandalone { get; set; }

        public bool HasOptions { get; set; }

        protected override void Run()
        {
            core = new Core(this);
            Trace.Listeners.Add(new SetupTraceListener(core));
            core.WriteInfo("Bootstrapper application started: {0}, action {1}, display {2}", GetType().FullName, Command.Action, Command.Display);
        }

        protected void QuitEngine()
        {
            core.WriteInfo("Quitting with exit code {0}", core.ExitCode);
            Engine.Quit(core.ExitCode);
        }
    }
}
