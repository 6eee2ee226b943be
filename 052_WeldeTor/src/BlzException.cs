/*
 * Reads the SDK's last error code and traces either failure or success, tagged with the caller's
 * name and the managed thread id. On failure it can log out a user handle and then throw a
 * BlzException carrying the code.
 */
using System;
using System.Diagnostics;


namespace WeldeTor
{
    [Serializable]
    public class BlzException : Exception
    {
        public BlzException(string message) : base(message, null)
        {
        }
        /// <summary>
        /// Returns the raw SDK code, zero meaning success. Logout runs before any throw, so the
        /// handle is released even when is_throw is true. Handles of zero or below, including the
        /// default -1, are never logged out.
        /// </summary>
        public static int GetError(bool is_throw, string name_method, bool logout = false, int userHandle = -1)
        {
            int error = iVMS5200.CShapeSDK.GetLastError();
            if (error != 0)
            {
                // The quoted value is the thread id, not an error text.
                Trace.WriteLine(string.Format("BlzDriver: {0} Error '{1}' error={2}", name_method, System.Threading.Thread.CurrentThread.ManagedThreadId, error));
                if (logout && userHandle > 0)
                {
                    Trace.WriteLine(string.Format("BlzDriver: Logout {0}", userHandle));
                    iVMS5200.CShapeSDK.LogoutCMS(userHandle);
                }
                if (is_throw)
                    throw new BlzException(string.Format("BlzDriver: {0}\r\n Error SDK = '{1}'", name_method, error));
            }
            else
            {
                Trace.WriteLine(string.Format("BlzDriver: {0} success '{1}'", name_method, System.Threading.Thread.CurrentThread.ManagedThreadId));
            }
            return error;
        }
    }
}
