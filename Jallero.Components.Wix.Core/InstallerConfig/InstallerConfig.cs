using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Jallero.Components.Wix.Core.InstallerConfig
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRootAttribute(ElementName = "Prm30Installer", Namespace = "", IsNullable = false)]
    public class InstallerConfig
    {

        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Role", typeof(Role), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public Role[] Roles;

        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Package", typeof(Package), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public Package[] Packages;

        [System.Xml.Serialization.XmlAttributeAttribute("product_name")]
        public string ProductName;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class Package
    {

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<Role> AppliedRoles { get; internal set; }


        [System.Xml.Serialization.XmlIgnore]
        public string InstallerVariable { get; internal set; }

        [XmlIgnore]
        public PackageState State { get; internal set; }
        [XmlIgnore]
        public bool IsRelatedMsiPackage { get; internal set; }

        [System.Xml.Serialization.XmlAttributeAttribute("roles")]
        public string Roles;

        [System.Xml.Serialization.XmlAttributeAttribute("priority")]
        public int Priority;

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name;

        [XmlAttributeAttribute("installer")]
        public string Installer;

        [System.Xml.Serialization.XmlAttributeAttribute("os")]
        public string OS;

        [System.Xml.Serialization.XmlAttributeAttribute("platform")]
        public string Platform;

        [System.Xml.Serialization.XmlAttributeAttribute("prerequisite")]
        public bool IsPrerequisite;

        [System.Xml.Serialization.XmlAttributeAttribute("only_save")]
        public string OnlySave;

        [System.Xml.Serialization.XmlAttributeAttribute("cmd_line")]
        public string CommandLineArgs;

        [System.Xml.Serialization.XmlAttributeAttribute("product_code")]
        public string ProductCode;

        [System.Xml.Serialization.XmlAttributeAttribute("configure_security")]
        public bool ConfigureSecurity;

        [XmlIgnore]
        public string DisplayName { get; internal set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class Role
    {

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name;

        [System.Xml.Serialization.XmlAttributeAttribute("prm_part")]
        public bool IsPRMPart;

        [System.Xml.Serialization.XmlAttributeAttribute("parent_roles")]
        public string ParentRoles;

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<Role> ResolvedParentRoles { get; internal set; }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<Package> Packages { get; internal set; }
    }
}
