/*
 * Runs the bootstrapper end to end through BurnEngine, built from command-line style switches, and
 * checks the exit code from Run, package states, the engine's log lines and what Core.Current
 * holds afterwards. Each test builds a fresh engine and runs it to completion before reading
 * Core.Current. Core.Current is a static shared by every test, which is why test parallelization
 * is switched off for the whole assembly. The tests treat "Name=present" as a package already
 * installed, and -related as the version of a bundle already on the machine.
 */
using System.ComponentModel;
using System.Linq;
using Burn;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jallero.Components.Wix.Tests
{
    using Core = Jallero.Components.Wix.Core.Core;
    using SR = Jallero.Components.Wix.Core.SR;

    /// <summary>
    /// The Light bootstrapper run silently inside the Burn stand-in, as a user starts it.
    /// </summary>
    public class BootstrapperTests
    {
        [Fact]
        public void QuietInstallInstallsEveryPackage()
        {
            // Plain package names start absent, so success means every declared package ends
            // Present.
            var burn = new BurnEngine("/quiet", "-package", "Core", "-package", "Tools");
            Assert.Equal(0, burn.Run());
            Assert.All(burn.Packages, p => Assert.Equal(PackageState.Present, p.State));
        }

        [Fact]
        public void QuietUninstallRemovesInstalledPackages()
        {
            // Core=present starts the package installed, so the uninstall has something to remove.
            var burn = new BurnEngine("/uninstall", "/quiet", "-package", "Core=present");
            Assert.Equal(0, burn.Run());
            Assert.Equal(PackageState.Absent, burn.Packages.Single().State);
        }

        [Fact]
        public void QuietRepairRepairsInstalledPackages()
        {
            // The package is Present both before and after a repair, so the log line is what shows
            // the repair ran.
            var burn = new BurnEngine("/repair", "/quiet", "-package", "Core=present");
            Assert.Equal(0, burn.Run());
            Assert.Contains("Burn: Repair Core", burn.LogLines);
        }

        [Fact]
        public void EmbeddedInstallOverAnOlderBundleUpgrades()
        {
            var burn = new BurnEngine("-embedded", "-package", "Core", "-related", "0.9.0.0");
            Assert.Equal(0, burn.Run());
            Assert.True(Core.Current.InstallData.IsUpgradable);
            Assert.Equal("0.9.0.0", Core.Current.InstallData.InstalledVersion.ToString());
            Assert.Equal(PackageState.Present, burn.Packages.Single().State);
        }

        [Fact]
        public void NewerInstalledBundleIsRefused()
        {
            var burn = new BurnEngine("/quiet", "-package", "Core", "-related", "2.0.0.0");
            Assert.NotEqual(0, burn.Run());
            Assert.Equal(PackageState.Absent, burn.Packages.Single().State);
            Assert.Contains(SR.CannotBeInstalledNewerInstalledText, burn.LogLines);
        }

        [Theory]
        [InlineData("/uninstall /quiet -package Core", "The product is not installed on this computer.")]
        [InlineData("/quiet", "Example Bundle has no packages for this platform.")]
        public void DetectionThatFindsNothingToDoEndsTheQuietRun(string args, string reason)
        {
            // The strings are split on single spaces, one argument per switch: the first case
            // uninstalls a package that is not installed, and "/quiet" alone declares no packages.
            var burn = new BurnEngine(args.Split(' '));
            Assert.NotEqual(0, burn.Run());
            Assert.Equal(reason, Core.Current.InstallData.ResultMessage);
            Assert.Contains(reason, burn.LogLines);
            // The absence of a planning line shows the run stopped after detection.
            Assert.DoesNotContain("Planning Install", burn.LogLines);
        }

        [Fact]
        public void FailingPackageStatusBecomesTheExitCode()
        {
            // -fail makes Tools report 1603; Core is applied first and stays Present, Tools stays
            // Absent, and the status becomes the exit code and the stored Win32Exception's
            // NativeErrorCode.
            var burn = new BurnEngine("/quiet", "-package", "Core", "-package", "Tools", "-fail", "Tools=1603");
            Assert.Equal(1603, burn.Run());
            Assert.Equal(1603, ((Win32Exception)Core.Current.InstallException).NativeErrorCode);
            Assert.Contains(burn.LogLines, l => l.StartsWith("Apply failed with status 1603"));
            Assert.Equal(new[] { PackageState.Present, PackageState.Absent }, burn.Packages.Select(p => p.State).ToArray());
        }

        [Fact]
        public void PackageThatNeedsRestartIsReported()
        {
            // -restart marks Core as needing a restart; the run still succeeds and Core.Current
            // names the package.
            var burn = new BurnEngine("/quiet", "-package", "Core", "-restart", "Core");
            Assert.Equal(0, burn.Run());
            Assert.Equal("Core", Core.Current.PackageRequiresRestart);
            Assert.Contains("Burn: a restart is required", burn.LogLines);
        }

        [Fact]
        public void HelpQuitsWithoutDetection()
        {
            // /help returns 0 before detection, so the installed flag stays false even though a
            // package is declared.
            var burn = new BurnEngine("/help", "-package", "Core");
            Assert.Equal(0, burn.Run());
            Assert.False(Core.Current.InstallData.IsInstalledDetect);
        }

        [Fact]
        public void OptionsAreOnlyThoseTheBundleDeclares()
        {
            // Both options come back in declaration order, with 1 read as checked and 0 as
            // unchecked, and the display text comes from the SR resource named after the option.
            var burn = new BurnEngine("/quiet", "-package", "Core", "createshortcut=1", "launchafterinstall=0");
            Assert.Equal(0, burn.Run());
            var options = Core.Current.OptionsList;
            Assert.Equal(new[] { "createshortcut", "launchafterinstall" }, options.Select(o => o.Name));
            Assert.Equal(new[] { true, false }, options.Select(o => o.IsChecked));
            Assert.Equal(SR.options_createshortcut, options[0].DisplayText);
        }
    }
}
