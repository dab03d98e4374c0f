/*
 * Calls the library's public helpers directly. These are the installer configuration parser with
 * role and package resolution, engine variable helpers, InstallerInfo change notification, the
 * firewall COM interface layouts, user name parsing, network information and trace forwarding.
 * Started runs the bootstrapper with /help, so it stops before detection, and supplies the
 * Core.Current and engine that logging and variable lookups need. Tests that need neither build
 * their objects directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Burn;
using Jallero.Components.Wix.Core;
using Jallero.Components.Wix.Core.InstallerConfig;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Jallero.Components.Wix.Tests
{
    /// <summary>
    /// The library's public calls. Those that log do so through Core.Current, so the bootstrapper is
    /// started first.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// Server inherits Base, Common names every role through 'all', and Docs names a role that
        /// does not exist and has no installer; the assertions below check each of these cases.
        /// </summary>
        private const string ConfigXml = @"<Prm30Installer product_name='Example'>
  <Roles>
    <Role name='Base' />
    <Role name='Server' parent_roles='Base' />
  </Roles>
  <Packages>
    <Package name='Runtime' installer='runtime.msi' roles='Base' />
    <Package name='Common' installer='common.msi' roles='all' />
    <Package name='Docs' roles='docs' />
  </Packages>
</Prm30Installer>";

        /// <summary>
        /// The bootstrapper as /help leaves it: Core.Current and the engine exist, nothing detected.
        /// </summary>
        internal static BurnEngine Started(params string[] args)
        {
            // /help goes first so Run stops before detection whatever switches follow; its exit
            // code is ignored because only the started objects are wanted.
            var burn = new BurnEngine(new[] { "/help" }.Concat(args).ToArray());
            burn.Run();
            return burn;
        }

        [Fact]
        public void InstallerConfigResolvesParentRolesPatchesAndRoundTrips()
        {
            Started();
            // The temporary file is both the parser's input and the target of SaveToFile, so the
            // second parse reads back what was written.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, ConfigXml);
            var config = Helpers.ParseXml<InstallerConfig>(path);

            // Parent roles are resolved before patching; Server's expected packages are Runtime,
            // inherited from Base, and Common, matched through 'all'.
            config.ResolveParentRoles();
            config.Patch();
            config.SaveToFile(path);

            var server = config.Roles.Single(r => r.Name == "Server");
            Assert.Equal(new[] { "Runtime", "Common" }, server.Packages.Select(p => p.Name));
            Assert.All(config.Roles, r => Assert.Contains(config.Packages[1], r.Packages));
            // For runtime.msi the expected installer variable is runtime.
            Assert.Equal("runtime", config.Packages[0].InstallerVariable);
            // Docs keeps AppliedRoles null because 'docs' matches no role, and with no display
            // name given it is expected to show its name.
            Assert.Null(config.Packages[2].AppliedRoles);
            Assert.Equal("Docs", config.Packages[2].DisplayName);
            var saved = Helpers.ParseXml<InstallerConfig>(path);
            // The saved file keeps Server's parent as Base and the same installer for each
            // package.
            Assert.Equal("Base", saved.Roles[1].ParentRoles);
            Assert.Equal(config.Packages.Select(p => p.Installer), saved.Packages.Select(p => p.Installer));
            File.Delete(path);
        }

        [Fact]
        public void EngineHelpersReadDefaultsAndStoredConditions()
        {
            // The two name=value arguments set variables that the stored-condition helper reads.
            var engine = ((BootstrapperApplication)Started("cond=NOT flag", "empty=").Application).Engine;
            // WixBundleName is read from the engine; a missing numeric variable returns the
            // supplied default, 7.
            Assert.Equal("Example Bundle", engine.StringVariables.GetValueOrDefault("WixBundleName"));
            Assert.Equal(7, engine.NumericVariables.GetValueOrDefault("missing", 7));
            // cond holds NOT flag and flag is unset, so it is expected to evaluate true; empty and
            // missing are both expected to give false.
            Assert.True(engine.EvaluateStoredCondition("cond"));
            Assert.False(engine.EvaluateStoredCondition("empty"));
            Assert.False(engine.EvaluateStoredCondition("missing"));
        }

        [Fact]
        public void InstallerInfoNotifiesDerivedStatesAndFinishingOverridesThem()
        {
            // InstallerInfo needs no engine, so no bootstrapper is started.
            var info = new InstallerInfo();
            var changed = new List<string>();
            info.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            info.HasInstalledMSIPackages = true;
            info.IsUpgradable = true;
            // Each setter raises its own name and then the derived properties it affects, so
            // CanUninstall appears once per setter, and the exact order is checked.
            Assert.Equal(new[] { "HasInstalledMSIPackages", "CanUninstall", "IsUpgradable", "CanInstall", "CanUninstall" }, changed);
            changed.Clear();

            // Finishing forces the derived states false, even though IsUpgradable was set, and
            // raises each derived property after IsFinished.
            info.IsFinished = true;

            Assert.False(info.IsUpgradable);
            Assert.False(info.CanInstall);
            Assert.False(info.CanUninstall);
            Assert.Equal(new[] { "IsFinished", "CanInstall", "CanUninstall", "IsUpgradable", "IsDowngradable", "IsVisibleUninstall" }, changed);
        }

        [Fact]
        public void FirewallInterfacesKeepTheTypeLibraryVtableSlots()
        {
            // Embedded interop types are not imported by other assemblies, so they are looked up.
            // IDispatch's seven slots come first; each property accessor takes one more.
            Func<string, Type> firewall = name => typeof(InstallerInfo).Assembly.GetType("NetFwTypeLib." + name);
            // After the seven inherited slots, Add at slot 8 has exactly one member ahead of it.
            Assert.Equal(8, Marshal.GetComSlotForMethodInfo(firewall("INetFwAuthorizedApplications").GetMethod("Add")));
            Assert.Equal(17, Marshal.GetComSlotForMethodInfo(firewall("INetFwAuthorizedApplication").GetProperty("Enabled").GetMethod));
            Assert.Equal(20, Marshal.GetComSlotForMethodInfo(firewall("INetFwProfile").GetProperty("AuthorizedApplications").GetMethod));
        }

        [Fact]
        public void ParseUserNameSplitsBothFormsAndMapsTheDotToThisComputer()
        {
            string domain, user;
            // The user@domain form yields domain corp and user admin.
            Util.ParseUserName("admin@corp", out domain, out user);
            Assert.Equal(new[] { "corp", "admin" }, new[] { domain, user });
            // A dot before the backslash stands for this computer, so the domain becomes
            // Environment.MachineName.
            Util.ParseUserName(@".\admin", out domain, out user);
            Assert.Equal(new[] { Environment.MachineName, "admin" }, new[] { domain, user });
            // A bare name yields an empty domain and the whole string as the user.
            Util.ParseUserName("admin", out domain, out user);
            Assert.Equal(new[] { "", "admin" }, new[] { domain, user });
        }

        [Fact]
        public void NetworkInformationComesThroughTheMarshalling()
        {
            // The expected domain comes from the Linux kernel's domainname, which reads (none)
            // when unset; that value or an empty one means the name WORKGROUP is expected instead.
            var domainName = File.ReadAllText("/proc/sys/kernel/domainname").Trim();
            var information = NativeMethods.GetNetworkInformation();
            Assert.Equal(JoinStatus.Workgroup, information.Status);
            Assert.Equal(domainName == "(none)" || domainName == "" ? "WORKGROUP" : domainName, information.DomainName);
        }

        [Fact]
        public void TraceOutputReachesTheEngineLog()
        {
            // The line is written through the static Trace class, not the engine, so finding it in
            // LogLines shows that startup routed Trace output to the engine log.
            var burn = Started();
            Trace.WriteLine("traced line");
            Assert.Contains("traced line", burn.LogLines);
        }
    }
}
