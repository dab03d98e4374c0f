/*
 * Declares a partial managed view of the Windows Firewall COM type library, enough to list, add
 * and remove authorized applications. Control runs from INetFwMgr.LocalPolicy to
 * INetFwPolicy.CurrentProfile, then to INetFwProfile.AuthorizedApplications, whose Add and Remove
 * act on the current profile. TypeIdentifier marks each type as equivalent to the type library
 * type with the same GUID or name, so these local declarations stand in for a separate interop
 * assembly. Members use InternalCall, so their calls go through the COM object and have no managed
 * bodies.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace NetFwTypeLib
{
    /// <summary>
    /// Numeric values must match the type library; the MAX member only marks the end of the range.
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_VERSION_")]
    public enum NET_FW_IP_VERSION_ : int
    {
        NET_FW_IP_VERSION_V4 = 0,
        NET_FW_IP_VERSION_V6 = 1,
        NET_FW_IP_VERSION_ANY = 2,
        NET_FW_IP_VERSION_MAX = 3,
    }

    /// <summary>
    /// Scope of an authorized application; CUSTOM relies on the application's RemoteAddresses list.
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_ : int
    {
        /// <summary>
        /// Values are passed to the COM object as plain integers, so they must keep these numbers.
        /// </summary>
        NET_FW_SCOPE_ALL = 0,
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        NET_FW_SCOPE_CUSTOM = 2,
        NET_FW_SCOPE_MAX = 3,
    }

    /// <summary>
    /// CURRENT stands apart from DOMAIN and STANDARD; MAX ends the range and is not a profile.
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_PROFILE_TYPE_")]
    public enum NET_FW_PROFILE_TYPE_ : int
    {
        NET_FW_PROFILE_DOMAIN = 0,
        NET_FW_PROFILE_STANDARD = 1,
        NET_FW_PROFILE_CURRENT = 2,
        NET_FW_PROFILE_TYPE_MAX = 3,
    }

    /// <summary>
    /// Partial COM view; every DispId must match the type library, and each member up to the last
    /// one used is declared in its order, since each takes its vtable slot.
    /// </summary>
    [ComImport]
    [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
    [TypeIdentifier]
    public interface INetFwAuthorizedApplication
    {
        /// <summary>
        /// Strings cross the COM boundary as BSTRs in both directions.
        /// </summary>
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)][param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
        /// <summary>
        /// The image path set here is the key that INetFwAuthorizedApplications.Remove takes.
        /// </summary>
        [DispId(2)]
        string ProcessImageFileName { [MethodImpl(MethodImplOptions.InternalCall)][DispId(2)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(2)][param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
        [DispId(3)]
        NetFwTypeLib.NET_FW_IP_VERSION_ IpVersion { [MethodImpl(MethodImplOptions.InternalCall)][DispId(3)]get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(3)][param: In]set; }
        /// <summary>
        /// Settings other than CUSTOM leave RemoteAddresses unused.
        /// </summary>
        [DispId(4)]
        NetFwTypeLib.NET_FW_SCOPE_ Scope { [MethodImpl(MethodImplOptions.InternalCall)][DispId(4)]get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(4)][param: In]set; }
        [DispId(5)]
        string RemoteAddresses { [MethodImpl(MethodImplOptions.InternalCall)][DispId(5)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(5)][param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
        /// <summary>
        /// An application entry can be kept in the list while disabled, without being removed.
        /// </summary>
        [DispId(6)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall)][DispId(6)]get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(6)][param: In]set; }
    }
    
    /// <summary>
    /// The collection also derives from IEnumerable, so callers can walk its entries with foreach.
    /// </summary>
    [ComImport]
    [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
    [TypeIdentifier]
    public interface INetFwAuthorizedApplications : System.Collections.IEnumerable
    {
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)]get; }
        /// <summary>
        /// Takes a filled-in application object; the collection receives it through its COM
        /// interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Add([In] [MarshalAs(UnmanagedType.Interface)] NetFwTypeLib.INetFwAuthorizedApplication app);
        /// <summary>
        /// Removes by image file path, not by display Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Remove([In] [MarshalAs(UnmanagedType.BStr)] string imageFileName);
    }
    
    [ComImport]
    [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    [TypeIdentifier]
    public interface INetFwMgr
    {
        /// <summary>
        /// The policy object is the only path to the profile from this partial view.
        /// </summary>
        [DispId(1)]
        NetFwTypeLib.INetFwPolicy LocalPolicy { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }
    
    [ComImport]
    [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    [TypeIdentifier]
    public interface INetFwPolicy
    {
        /// <summary>
        /// Returns the profile in effect now, whose Type can be read from the profile itself.
        /// </summary>
        [DispId(1)]
        NetFwTypeLib.INetFwProfile CurrentProfile { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }
    
    [ComImport]
    [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [TypeIdentifier]
    public interface INetFwProfile
    {
        /// <summary>
        /// DispIds 1 to 9 are declared so that AuthorizedApplications keeps its vtable slot; the
        /// settings objects among them are left untyped.
        /// </summary>
        [DispId(1)]
        NetFwTypeLib.NET_FW_PROFILE_TYPE_ Type { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)]get; }
        /// <summary>
        /// Has a setter as well as a getter, so the firewall can be turned on or off through this
        /// property.
        /// </summary>
        [DispId(2)]
        bool FirewallEnabled { [MethodImpl(MethodImplOptions.InternalCall)][DispId(2)]get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(2)][param: In]set; }
        [DispId(3)]
        bool ExceptionsNotAllowed { [MethodImpl(MethodImplOptions.InternalCall)][DispId(3)]get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(3)][param: In]set; }
        [DispId(4)]
        bool NotificationsDisabled { [MethodImpl(MethodImplOptions.InternalCall)][DispId(4)]get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(4)][param: In]set; }
        [DispId(5)]
        bool UnicastResponsesToMulticastBroadcastDisabled { [MethodImpl(MethodImplOptions.InternalCall)][DispId(5)]get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(5)][param: In]set; }
        [DispId(6)]
        object RemoteAdminSettings { [MethodImpl(MethodImplOptions.InternalCall)][DispId(6)][return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(7)]
        object IcmpSettings { [MethodImpl(MethodImplOptions.InternalCall)][DispId(7)][return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(8)]
        object GloballyOpenPorts { [MethodImpl(MethodImplOptions.InternalCall)][DispId(8)][return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(9)]
        object Services { [MethodImpl(MethodImplOptions.InternalCall)][DispId(9)][return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Declared last at DispId 10; any member added before it would shift its vtable slot.
        /// </summary>
        [DispId(10)]
        NetFwTypeLib.INetFwAuthorizedApplications AuthorizedApplications { [MethodImpl(MethodImplOptions.InternalCall)][DispId(10)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}

#pragma warning restore 1591
