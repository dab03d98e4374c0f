/*
 * Reads an XML file into a typed object with XmlSerializer, writes an InstallerConfig back to XML,
 * and fills in the links between roles and packages that are not serialized. ResolveParentRoles
 * turns each role's delimited parent_roles text into role objects. Patch then sets each package's
 * AppliedRoles and either its InstallerVariable or its DisplayName, and finally gives each role
 * its Packages. The order matters: Patch reads ResolvedParentRoles, and its last pass reads the
 * AppliedRoles that its first pass sets. Name lists are split on Core.DefaultSplitters with empty
 * entries removed.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Jallero.Components.Wix.Core.InstallerConfig
{
    public static class Helpers
    {
        /// <summary>
        /// Opens the file read-only with FileMode.Open, so a missing file throws rather than being
        /// created; the deserialized object is cast to T.
        /// </summary>
        public static T ParseXml<T>(string xmlDocumentPath) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var fs = new FileStream(xmlDocumentPath, FileMode.Open, FileAccess.Read))
            using (var xmlReader = XmlReader.Create(fs))
            {
                return (T)serializer.Deserialize(xmlReader);
            }
        }

        public static void SaveToFile(this InstallerConfig config, string filePath)
        {
            var serializer = new XmlSerializer(typeof(InstallerConfig));
            // StreamWriter creates the file or overwrites an existing one.
            using (var sw = new StreamWriter(filePath))
            {
                serializer.Serialize(sw, config);
            }
        }


        /// <summary>
        /// Sets each role's ResolvedParentRoles to the config's roles named in its parent_roles.
        /// </summary>
        public static void ResolveParentRoles(this InstallerConfig config)
        {
            foreach (var role in config.Roles)
            {
                // A null parent_roles becomes an empty string, so the role gets an empty list
                // rather than null; adjacent separators produce no empty names.
                var parentNames = (role.ParentRoles ?? string.Empty).Split(Core.DefaultSplitters, System.StringSplitOptions.RemoveEmptyEntries);
                // Names are matched exactly against Role.Name, and names with no matching role are
                // dropped. Only direct parents are resolved, not their parents.
                role.ResolvedParentRoles = config.Roles.Where(r => parentNames.Contains(r.Name)).ToList();
            }
        }

        /// <summary>
        /// Must run after ResolveParentRoles, or parent roles are not picked
        /// up.
        /// </summary>
        public static void Patch(this InstallerConfig config)
        {
            Core.Current.WriteInfo("Patching installer config");
            if (config == null)
            {
                throw new System.ArgumentNullException("config");
            }
            foreach (var package in config.Packages)
            {
                if (!string.IsNullOrEmpty(package.Installer))
                {
                    // The word "all", in any letter case, applies every role and skips parent
                    // expansion, since every role is already included.
                    if (string.Equals(package.Roles, "all", System.StringComparison.OrdinalIgnoreCase))
                    {
                        package.AppliedRoles = config.Roles.ToList();
                    }
                    else
                    {
                        var packageRoleNames = package.Roles.Split(Core.DefaultSplitters, System.StringSplitOptions.RemoveEmptyEntries).ToList();
                        var appliedRoles = config.Roles.Where(r => packageRoleNames.Contains(r.Name)).ToList();
                        // The foreach walks the list as it was built from the names; reassigning
                        // appliedRoles inside the loop does not change what is iterated, so only
                        // one level of parents is added. Example: roles "web" with web's parents
                        // [base] gives [web, base].
                        foreach (Role packageRole in appliedRoles)
                        {
                            // ResolvedParentRoles stays null when ResolveParentRoles has not run,
                            // and then only the listed roles apply.
                            if (packageRole.ResolvedParentRoles != null)
                            {
                                appliedRoles = appliedRoles.Union(packageRole.ResolvedParentRoles).ToList();
                            }
                        }
                        package.AppliedRoles = appliedRoles;
                    }
                    // Example: installer "tools\setup.exe" gives InstallerVariable "setup".
                    if (package.OnlySave == null)
                    {
                        package.InstallerVariable = Path.GetFileNameWithoutExtension(package.Installer);
                    }
                }
                else
                {
                    // Packages without an installer keep AppliedRoles null, so the role pass below
                    // never lists them.
                    UpdateDisplayName(package);
                }
            }

            foreach (var role in config.Roles)
            {
                // A role gets each package applied to it directly, or applied to any of its parent
                // roles. Example: a package applied to base is listed under web when web's parents
                // include base.
                role.Packages = config.Packages.Where(p => p.AppliedRoles != null && 
                    (p.AppliedRoles.Contains(role) || 
                    (role != null && role.ResolvedParentRoles != null && p.AppliedRoles.Intersect(role.ResolvedParentRoles).Any()))).ToList();
            }
            Core.Current.WriteInfo("Patching installer config finished");
        }

        /// <summary>
        /// Looks up the resource key "package_" plus the raw roles text, for example "package_web",
        /// and falls back to Name when the lookup gives nothing or only whitespace.
        /// </summary>
        private static void UpdateDisplayName(Package package)
        {
            package.DisplayName = SR.ResourceManager.GetString(string.Format("package_{0}", package.Roles));
            // no package name stuff
            if (string.IsNullOrWhiteSpace(package.DisplayName))
            {
                package.DisplayName = package.Name;
            }
        }

    }
}
