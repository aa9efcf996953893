using System;

namespace Onvif
{
    public static class UriUtils
    {
        /// <summary>
        /// Returns the absolute path (with query) of a service address, without the scheme and
        /// device address the camera reported: requests reach the camera through the server by the
        /// camera's configured address, so only the path is kept. A path is returned as it is.
        /// </summary>
        public static string GetAbsoluteUri(string xAddr)
        {
            Uri uri;
            if (Uri.TryCreate(xAddr, UriKind.Absolute, out uri) && !uri.IsFile)
                return uri.PathAndQuery;
            return xAddr;
        }
    }
}
