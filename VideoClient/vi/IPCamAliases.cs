/*
 * Keeps one map shared by the whole process, from an alias model type to the model type it stands
 * for (its autonym). AddAlias fills it while camera descriptions are read, and the other methods
 * query it.
 */
using System.Collections.Generic;

namespace vi
{
    public static class IPCamAliases
    {
        public static bool HasAutonym(IPCamModelType model)
        {
            return autonyms.ContainsKey(model);
        }

        public static IPCamModelType? GetAutonym(IPCamModelType model)
        {
            IPCamModelType autonym;
            if(! autonyms.TryGetValue(model, out autonym))
                return null;
            return autonym;
        }

        public static bool AliasesEqual(this IPCamModelType model1, IPCamModelType model2)
        {
            // Each model is replaced by its autonym, or by itself if it has none. So two aliases
            // of one autonym compare equal. Only one level of aliasing is resolved.
            return (GetAutonym(model1) ?? model1) == (GetAutonym(model2) ?? model2);
        }

        public static void AddAlias(IPCamModelType alias, IPCamModelType autonym)
        {
            // A repeated alias overwrites its earlier autonym.
            autonyms[alias] = autonym;
        }

        private static readonly Dictionary<IPCamModelType, IPCamModelType> autonyms = new Dictionary<IPCamModelType, IPCamModelType>();
    }
}
