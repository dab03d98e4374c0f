/*
 * Join states of a machine; Unknown is zero, so it is the default value.
 */
namespace Jallero.Components.Wix.Core
{
    public enum JoinStatus
    {
        Unknown = 0,
        UnJoined = 1,
        Workgroup = 2,
        Domain = 3
    }
}
