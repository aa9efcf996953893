/*
 * Decides whether a plugin may load using two checks. The client version must be at least the
 * version the plugin requires. The plugin's own version must fall in the range listed for its name
 * in a tab-separated file. Format errors and incompatibilities throw, while a range reported as
 * IsNone only returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using commonUtils;

namespace Domination.Plugins
{
    public class PluginsVersionsChecker
    {
        private readonly Version coreVersion;
        private readonly Version minCompatiableVersion = new Version(1, 3);
        private readonly Dictionary<string, VersionsRange> compatibleList = new Dictionary<string, VersionsRange>();

        public PluginsVersionsChecker(Version coreVersion)
        {
            this.coreVersion = coreVersion;
        }

        public void ReadCompatibleList(string filePath)
        {
            using (var reader = File.OpenText(filePath))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    var values = line.Split('\t');
                    // Each non-blank line holds a name, a tab and a range. A later line for the
                    // same name replaces the earlier one, and a line without a tab throws
                    // IndexOutOfRangeException.
                    compatibleList[values[0]] = VersionsRange.Parse(values[1]);
                }
            }
        }

        public bool CheckCompatiable(string pluginName, Version pluginVersion, string requiredCoreVersionsString)
        {
            if (!Version.TryParse(requiredCoreVersionsString, out var requiredCoreVersion))
                throw new Exception("Неверный формат записи необходимой версии программы-клиента: " + requiredCoreVersionsString);

            if (coreVersion < requiredCoreVersion)
                throw new Exception("Версия программы-клиента несовместима с версией плагина. Обновите программу-клиента.");

            // A plugin absent from the list gets a range that starts at minCompatiableVersion and
            // has a null second bound.
            if (!compatibleList.TryGetValue(pluginName, out var supportedParentVersions))
                supportedParentVersions = new VersionsRange(minCompatiableVersion, null);
            if (supportedParentVersions.IsNone)
                return false;

            if (!supportedParentVersions.Contains(pluginVersion))
                throw new Exception("Версия плагина несовместима с версией программы-клиента. Обновите плагин.");
            return true;
        }
    }
}
