using System;

namespace Jallero.Components.Wix.Core
{
    /// <summary>
    /// Splits account names into domain and user parts.
    /// </summary>
    public static class Util
    {
        private const char LegacyDomainDelimiter = (char)92;
        private const char DomainDelimiter = (char)64;
        private static readonly char[] LegacyDomainDelimiterChars = new char[1]
        {
            Jallero.Components.Wix.Core.Util.LegacyDomainDelimiter
        };
        private static readonly char[] DomainDelimiterChars = new char[1]
        {
            Jallero.Components.Wix.Core.Util.DomainDelimiter
        };

        /// <summary>
        /// Both outputs become empty for null or empty input. A value with neither delimiter is all
        /// user, and domain stays empty. DomainDelimiter is tested first, so it wins when both
        /// delimiters appear.
        /// </summary>
        public static void ParseUserName(string value, out string domain, out string user)
        {
            domain = user = string.Empty;
            if (string.IsNullOrEmpty(value))
                return;
            if (value.IndexOf(Jallero.Components.Wix.Core.Util.DomainDelimiter) != -1)
            {
                string[] strArray = value.Split(Jallero.Components.Wix.Core.Util.DomainDelimiterChars);
                // In this form the user comes first and the domain second. A domain of "." means
                // this computer: "admin" + DomainDelimiter + "." gives domain
                // Environment.MachineName and user "admin". Parts after the second are dropped.
                domain = strArray[1] != "." ? strArray[1] : Environment.MachineName;
                user = strArray[0];
            }
            else if (value.IndexOf(Jallero.Components.Wix.Core.Util.LegacyDomainDelimiter) != -1)
            {
                string[] strArray = value.Split(Jallero.Components.Wix.Core.Util.LegacyDomainDelimiterChars);
                // In this form the domain comes first and the user second, with "." mapped to
                // Environment.MachineName as above. A trailing delimiter gives an empty user.
                domain = strArray[0] != "." ? strArray[0] : Environment.MachineName;
                user = strArray[1];
            }
            else
                user = value;
        }
    }
}
