/*
 * Sets an SDK client's database account password with MySQL's PASSWORD() function, then runs FLUSH
 * PRIVILEGES. Both statements are passed to ExecuteNonQueryCommand as a single list.
 */
using System.Collections.Generic;

namespace Alrelin.BL.BD.Requests
{
    public class SdkRequester : DBRequester
    {
        public static void SetNewSDKPsw ( string psw, string sdkClientName )
        {
            ExecuteNonQueryCommand(new List<string> { string.Format("update user set password = password('{0}') where user = '{1}'", EscapeSql(psw), EscapeSql(sdkClientName)), "flush privileges" });
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added in front of
        /// each quote is not doubled again. Null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
