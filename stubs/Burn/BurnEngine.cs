// Stand-in for Burn, WiX's native engine, which runs only on Windows: its managed host and the engine
// calls that the Light bootstrapper makes, and no more. It installs nothing; the packages and the
// installed related bundle are described on its command line, and their states live in memory.
// Conditions are evaluated plainly: a number is true when non-zero, a variable name when the variable
// is set and not 0 or empty, and NOT negates; nothing else of Burn's condition language is known.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    /// <summary>
    /// Command line as Burn's: /install (default), /uninstall, /repair, /help, /quiet, /passive and
    /// NAME=value. Stand-in switches describe this machine: -package ID[=present], -related VERSION
    /// (an installed related bundle), -restart ID, -fail ID=CODE and -embedded.
    /// </summary>
    public class BurnEngine : IBootstrapperEngine
    {
        private const int NotFound = unchecked((int)0x80070490);
        private const int MoreData = unchecked((int)0x800700EA);
        private const int TypeMismatch = unchecked((int)0x80020005);
        private const int UserCancel = unchecked((int)0x80070642);

        private readonly Dictionary<string, string> variables = new Dictionary<string, string>();
        private readonly BlockingCollection<Action> requests = new BlockingCollection<Action>();
        private readonly ManualResetEventSlim quit = new ManualResetEventSlim();
        private readonly LaunchAction action = LaunchAction.Install;
        private readonly Display display = Display.Full;
        private readonly Version relatedVersion;
        private int exitCode;

        public BurnEngine(params string[] args)
        {
            variables["WixBundleName"] = "Example Bundle";
            variables["WixBundleVersion"] = "1.0.0.0";
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i].ToLowerInvariant())
                {
                    case "/install": action = LaunchAction.Install; break;
                    case "/uninstall": action = LaunchAction.Uninstall; break;
                    case "/repair": action = LaunchAction.Repair; break;
                    case "/help": action = LaunchAction.Help; break;
                    case "/quiet": display = Display.None; break;
                    case "/passive": display = Display.Passive; break;
                    case "-embedded": display = Display.Embedded; break;
                    case "-related": relatedVersion = Version.Parse(args[++i]); break;
                    case "-restart": Find(args[++i]).Restart = true; break;
                    case "-package":
                        var package = args[++i].Split('=');
                        Packages.Add(new Package { Id = package[0], State = package.Length > 1 && package[1] == "present" ? PackageState.Present : PackageState.Absent });
                        break;
                    case "-fail":
                        var failure = args[++i].Split('=');
                        Find(failure[0]).FailCode = failure[1].StartsWith("0x") ? Convert.ToInt32(failure[1], 16) : int.Parse(failure[1]);
                        break;
                    default:
                        var separator = args[i].IndexOf('=');
                        if (separator <= 0)
                            throw new ArgumentException("Unknown switch: " + args[i]);
                        variables[args[i].Substring(0, separator)] = args[i].Substring(separator + 1);
                        break;
                }
            }
        }

        public List<Package> Packages { get; } = new List<Package>();

        public List<string> LogLines { get; } = new List<string>();

        public IBootstrapperApplication Application { get; private set; }

        /// <summary>
        /// Creates the bootstrapper application as Burn's managed host does, starts it and waits for
        /// it to quit; returns Quit's exit code.
        /// </summary>
        public int Run()
        {
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, action);
            typeof(Command).GetField("display", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, display);
            var unboxed = (Command)command;
            Application = new BootstrapperApplicationFactory().Create(this, ref unboxed);
            new Thread(() => { foreach (var request in requests.GetConsumingEnumerable()) request(); }) { IsBackground = true, Name = "Engine" }.Start();
            Application.OnStartup();
            quit.Wait();
            foreach (var package in Packages)
                Console.WriteLine("Package {0}: {1}", package.Id, package.State);
            Console.WriteLine("Exit code: {0}", exitCode);
            return exitCode;
        }

        public void Detect(IntPtr hwndParent)
        {
            requests.Add(() =>
            {
                var status = Phase(() =>
                {
                    Check(Application.OnDetectBegin(Packages.Any(p => p.State == PackageState.Present), Packages.Count));
                    if (relatedVersion != null)
                    {
                        var own = ToLong(Version.Parse(Variable("WixBundleVersion")));
                        var related = ToLong(relatedVersion);
                        var operation = related < own ? RelatedOperation.MajorUpgrade : related > own ? RelatedOperation.Downgrade : RelatedOperation.None;
                        Check(Application.OnDetectRelatedBundle("{related-bundle}", RelationType.Upgrade, string.Empty, true, related, operation));
                    }

                    foreach (var package in Packages)
                    {
                        Check(Application.OnDetectPackageBegin(package.Id));
                        Application.OnDetectPackageComplete(package.Id, 0, package.State);
                    }

                    return 0;
                });
                Application.OnDetectComplete(status);
            });
        }

        public void Plan(LaunchAction planAction)
        {
            requests.Add(() =>
            {
                var status = Phase(() =>
                {
                    Check(Application.OnPlanBegin(Packages.Count));
                    foreach (var package in Packages)
                    {
                        var requested = planAction == LaunchAction.Uninstall ? RequestState.Absent : planAction == LaunchAction.Repair ? RequestState.Repair : RequestState.Present;
                        Check(Application.OnPlanPackageBegin(package.Id, ref requested));
                        var present = package.State == PackageState.Present;
                        package.Execute = requested == RequestState.Present ? (present ? ActionState.None : ActionState.Install)
                            : requested == RequestState.Repair ? (present ? ActionState.Repair : ActionState.Install)
                            : requested == RequestState.Absent || requested == RequestState.ForceAbsent ? (present ? ActionState.Uninstall : ActionState.None)
                            : ActionState.None;
                        var rollback = package.Execute == ActionState.Install ? ActionState.Uninstall : package.Execute == ActionState.Uninstall ? ActionState.Install : ActionState.None;
                        Application.OnPlanPackageComplete(package.Id, 0, package.State, requested, package.Execute, rollback);
                    }

                    return 0;
                });
                Application.OnPlanComplete(status);
            });
        }

        public void Apply(IntPtr hwndParent)
        {
            requests.Add(() =>
            {
                var restart = ApplyRestart.None;
                var status = Phase(() =>
                {
                    Check(Application.OnApplyBegin());
                    var executing = Packages.Where(p => p.Execute != ActionState.None).ToList();
                    Check(Application.OnExecuteBegin(executing.Count));
                    var failure = 0;
                    for (var i = 0; i < executing.Count && failure == 0; i++)
                    {
                        var package = executing[i];
                        var overall = (i + 1) * 100 / executing.Count;
                        Check(Application.OnExecutePackageBegin(package.Id, true));
                        Log(LogLevel.Standard, string.Format("Burn: {0} {1}", package.Execute, package.Id));
                        Check(Application.OnExecuteProgress(package.Id, 100, overall));
                        Check(Application.OnProgress(100, overall));
                        failure = package.FailCode;
                        if (failure != 0)
                            Application.OnError(ErrorType.ExePackage, package.Id, failure, string.Format("Package {0} failed with code {1}", package.Id, failure), 0, 0, new string[0], 0);
                        var packageRestart = package.Restart ? ApplyRestart.RestartRequired : ApplyRestart.None;
                        if (package.Restart)
                            restart = packageRestart;
                        Check(Application.OnExecutePackageComplete(package.Id, failure, packageRestart, 0));
                        if (failure == 0)
                            package.State = package.Execute == ActionState.Uninstall ? PackageState.Absent : PackageState.Present;
                        Log(LogLevel.Standard, string.Format("Burn: package {0} is {1}", package.Id, package.State));
                    }

                    Application.OnExecuteComplete(failure);
                    return failure;
                });
                if (Application.OnApplyComplete(status, restart) == Result.Restart)
                    Log(LogLevel.Standard, "Burn: restart initiated");
                else if (restart != ApplyRestart.None)
                    Log(LogLevel.Standard, "Burn: a restart is required");
            });
        }

        public void Quit(int dwExitCode)
        {
            exitCode = dwExitCode;
            quit.Set();
        }

        /// <summary>
        /// Writes to the console and to LogLines, whereas Burn writes the message to the bundle's
        /// log file.
        /// </summary>
        public void Log(LogLevel level, string wzMessage)
        {
            Console.WriteLine("[{0}] {1}", level, wzMessage);
            lock (LogLines)
                LogLines.Add(wzMessage);
        }

        /// <summary>
        /// Does nothing here, whereas Burn closes its startup splash screen.
        /// </summary>
        public void CloseSplashScreen()
        {
        }

        public void EvaluateCondition(string wzCondition, out bool pf)
        {
            var condition = wzCondition.Trim();
            long number;
            if (condition.StartsWith("NOT ", StringComparison.Ordinal))
            {
                EvaluateCondition(condition.Substring(4), out pf);
                pf = !pf;
            }
            else if (long.TryParse(condition, out number))
                pf = number != 0;
            else
            {
                var value = Variable(condition);
                pf = !string.IsNullOrEmpty(value) && value != "0";
            }
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            var value = Variable(wzVariable);
            if (value == null)
                return NotFound;
            if (pcchValue <= value.Length)
            {
                pcchValue = value.Length + 1;
                return MoreData;
            }

            Marshal.Copy((value + "\0").ToCharArray(), 0, wzValue, value.Length + 1);
            pcchValue = value.Length;
            return 0;
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            pllValue = 0;
            var value = Variable(wzVariable);
            return value == null ? NotFound : long.TryParse(value, out pllValue) ? 0 : TypeMismatch;
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            pqwValue = 0;
            Version version;
            var value = Variable(wzVariable);
            if (value == null)
                return NotFound;
            if (!Version.TryParse(value.TrimStart('v', 'V'), out version))
                return TypeMismatch;
            pqwValue = ToLong(version);
            return 0;
        }

        public void SetVariableNumeric(string wzVariable, long llValue)
        {
            lock (variables)
                variables[wzVariable] = llValue.ToString();
        }

        /// <summary>
        /// This and the engine calls below throw NotSupportedException here, whereas Burn
        /// implements them. For example, FormatString expands variable references and
        /// SetVariableString sets a string variable.
        /// </summary>
        public void GetPackageCount(out int pcPackages) { throw new NotSupportedException(); }
        public int Elevate(IntPtr hwndParent) { throw new NotSupportedException(); }
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { throw new NotSupportedException(); }
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { throw new NotSupportedException(); }
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { throw new NotSupportedException(); }
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { throw new NotSupportedException(); }
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { throw new NotSupportedException(); }
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { throw new NotSupportedException(); }
        public void SetVariableString(string wzVariable, IntPtr wzValue) { throw new NotSupportedException(); }
        public void SetVariableVersion(string wzVariable, long qwValue) { throw new NotSupportedException(); }

        private string Variable(string name)
        {
            string value;
            lock (variables)
                return variables.TryGetValue(name, out value) ? value : null;
        }

        private Package Find(string id)
        {
            return Packages.Single(p => p.Id == id);
        }

        /// <summary>
        /// Burn's packed version: four 16-bit parts, major first.
        /// </summary>
        private static long ToLong(Version version)
        {
            return (long)Math.Max(version.Major, 0) << 48 | (long)Math.Max(version.Minor, 0) << 32 | (long)Math.Max(version.Build, 0) << 16 | (long)Math.Max(version.Revision, 0);
        }

        /// <summary>
        /// Runs one phase; a callback that answers Cancel ends it with the user-cancel status.
        /// </summary>
        private static int Phase(Func<int> phase)
        {
            try
            {
                return phase();
            }
            catch (OperationCanceledException)
            {
                return UserCancel;
            }
        }

        private static void Check(Result result)
        {
            if (result == Result.Cancel)
                throw new OperationCanceledException();
        }

        public class Package
        {
            public string Id;
            public PackageState State;
            public bool Restart;
            public int FailCode;
            public ActionState Execute;
        }
    }
}
