using System;

namespace Jallero.Components.Wix.Core
{
    public static class Util
    {
        private const char LegacyDomainDelimiter = '\\';
        private const char DomainDelimiter = '@';
        private static readonly char[] LegacyDomainDelimiterChars = { LegacyDomainDelimiter };
        private static readonly char[] DomainDelimiterChars = { DomainDelimiter };

        public static void ParseUserName(string value, out string domain, out string user)
        {
            domain = user = string.Empty;
            if (string.IsNullOrEmpty(value))
                return;
            // '@' is tested first, so "DOM\bob@host" yields domain "host" and user "DOM\bob"; only
            // the first two split parts are used.
            if (value.IndexOf(DomainDelimiter) != -1)
            {
                string[] parts = value.Split(DomainDelimiterChars);
                domain = parts[1] != "." ? parts[1] : Environment.MachineName;
                user = parts[0];
            }
            else if (value.IndexOf(LegacyDomainDelimiter) != -1)
            {
                // Example: "CORP\alice" gives domain "CORP" and user "alice", while ".\alice"
                // gives the machine name; a value with no delimiter keeps an empty domain.
                string[] parts = value.Split(LegacyDomainDelimiterChars);
                domain = parts[0] != "." ? parts[0] : Environment.MachineName;
                user = parts[1];
            }
            else
                user = value;
        }
    }
}
