/*
 * Wraps Win32 calls from User32 and Netapi32 for the setup UI. One method removes or restores the
 * Close item on the main window's system menu. The other reports the machine's join status and
 * domain or workgroup name, returned as a NetworkInformation.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;

namespace Jallero.Components.Wix.Core
{
    public static class NativeMethods
    {
        const int MFBYPOSITION = 0x400;

        [DllImport("User32")]
        private static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);

        [DllImport("User32")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("User32")]
        private static extern int GetMenuItemCount(IntPtr hWnd);

        [DllImport("User32")]
        private static extern bool DrawMenuBar(IntPtr hWnd);

        public static void DisableCloseInTitle(bool bDisable)
        {
            IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
            // With bDisable true, bRevert is false and a modifiable copy of the system menu is
            // returned, whose last item, removed by position, is Close on a standard window menu.
            // With bDisable false, bRevert true resets the menu to its default.
            IntPtr hMenu = GetSystemMenu(hWnd, !bDisable);
            int n = GetMenuItemCount(hMenu);
            RemoveMenu(hMenu, n - 1, MFBYPOSITION);
            DrawMenuBar(hWnd);
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int NetGetJoinInformation(
            string server,
            out IntPtr domain,
            out JoinStatus status);

        [DllImport("Netapi32.dll", SetLastError = true)]
        static extern int NetApiBufferFree(IntPtr buffer);

        public static NetworkInformation GetNetworkInformation()
        {
            IntPtr domainPtr = IntPtr.Zero;
            try
            {
                JoinStatus status;
                // A null server name queries the local computer; any nonzero status becomes a
                // Win32Exception.
                int result = NetGetJoinInformation(null, out domainPtr, out status);
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }
                string domain = Marshal.PtrToStringUni(domainPtr);
                return new NetworkInformation(status, domain);
            }
            finally
            {
                // The name has already been copied into a managed string, so the system-allocated
                // buffer can be freed here on success and failure alike.
                if (!IntPtr.Zero.Equals(domainPtr))
                {
                    NetApiBufferFree(domainPtr);
                }
            }
        }
    }

    public class NetworkInformation
    {
        public JoinStatus Status;
        public string DomainName;

        public NetworkInformation(JoinStatus status, string domainName)
        {
            this.Status = status;
            this.DomainName = domainName;
        }
    }
}
