/*
 * Splits backslash-separated account strings into user and domain parts, and joins them back.
 * CreateAccount removes any domain already on the user name before adding the given one.
 */
namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    public static class AccountUtil
    {
        public static string GetUserName(string userAccount)
        {
            int idx = userAccount.LastIndexOf('\\') + 1;
            if (idx <= 0)
            {
                return userAccount;
            }
            return userAccount.Substring(idx, userAccount.Length - idx);
        }

        public static string GetDomainName(string userAccount)
        {
            // The split is at the last backslash, so "a\b\c" gives domain "a\b".
            int idx = userAccount.LastIndexOf('\\');

            if (idx < 0)
            {
                return string.Empty;
            }
            return userAccount.Substring(0, idx);
        }

        public static string CreateAccount(string userName, string domainName)
        {
            // Any domain already on userName is dropped. A null or empty domainName returns the
            // bare name.
            string userNameWithoutDomain = GetUserName(userName);

            if (string.IsNullOrEmpty(domainName))
            {
                return userNameWithoutDomain;
            }
            else
            {
                return domainName + @"\" + userNameWithoutDomain;
            }
        }
    }
}
