using System;

namespace Plans.Infrastructure
{
    /// <summary>
    /// Reads the parts of a plan object's address: domination://host:port/channels/{camera}/
    /// inputs|outputs/{pin}.
    /// </summary>
    public static class PlanUriParser
    {
        private static string GetRawHost(Uri uri)
        {
            return uri.OriginalString.Split(new[] { "://" }, StringSplitOptions.None)[1];
        }

        /// <summary>The server as "host:port", the form the provider lists connected servers in.</summary>
        public static string GetHost(Uri uri)
        {
            return GetRawHost(uri).Split('/')[0];
        }

        public static int GetCameraId(Uri uri)
        {
            return Convert.ToInt32(GetRawHost(uri).Split('/')[2]);
        }
    }
}
