/*
 * Settings are a list of camera host and credential entries, and Run opens one connection for each
 * entry in list order.
 */
using System.Collections.Generic;

namespace AxisService
{
   public class AutotourSettings : List<CamSetting>
    {

    }

    public class CamSetting
    {
        public string CamHost { get; internal set; }
        public CamSetting(string host, string name, string password)
        {
            CamHost = host;
            Username = name;
            Password = password;
        }

        public string Username { get; internal set; }
        public string Password { get; internal set; }
    }
}
