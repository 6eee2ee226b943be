namespace WeldeTor
{
    /// <summary>
    /// What the CMS said about the account, for every source of the process: once a login was refused for the password
    /// (ServerLoginError) or the account is locked (ServerLocked), sources stop asking the CMS and tell the user to
    /// enter the verification code in the channel settings.
    /// </summary>
    public static class BlzGlobal
    {
        public static volatile bool ServerLocked;
        public static volatile bool ServerLoginError;
    }
}
