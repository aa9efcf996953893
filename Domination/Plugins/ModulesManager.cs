/*
 * Starts optional modules from a table of (name, factory, configurable) tuples and keeps what each
 * factory returns so Dispose can release it. ReadConfiguration builds an enabled flag for each
 * configurable module from the stored disabled list. SaveConfiguration writes that list back and
 * raises OnSave. Init calls the factory of each enabled module with the service provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ВидеоКлиент.Логика;

namespace Domination.Plugins
{
    class ModulesManager : IModulesConfigurator, IDisposable
    {
        private readonly List<IDisposable> toDispose = new List<IDisposable>();
        private readonly Tuple<string, Func<IServiceProvider, IDisposable>, bool>[] modules;
        private System.Collections.ObjectModel.ReadOnlyCollection<Tuple<string, bool>> config;
        public ModulesManager(Tuple<string, Func<IServiceProvider, IDisposable>, bool>[] modules) => this.modules = modules;

        public event Action OnSave;

        public System.Collections.ObjectModel.ReadOnlyCollection<Tuple<string, bool>> ReadConfiguration()
        {
            var disabledModules = ВидеоКлиент.Imp.Настройки.DisabledModules;
            // Only modules whose third item is true are listed, and a module counts as enabled
            // unless its name is in the disabled list.
            return modules.Where(m => m.Item3).Select(m => new Tuple<string, bool>(m.Item1, !disabledModules.Contains(m.Item1))).ToList().AsReadOnly();
        }

        public void SaveConfiguration(System.Collections.ObjectModel.ReadOnlyCollection<Tuple<string, bool>> newConfig)
        {
            // An unchanged list, compared item by item in order, neither writes the settings nor
            // raises OnSave.
            if (newConfig.SequenceEqual(ReadConfiguration()))
                return;

            ВидеоКлиент.Imp.Настройки.DisabledModules = newConfig.Where(item => !item.Item2).Select(_item => _item.Item1);
            OnSave?.Invoke();
        }

        public void Init(IServiceProvider services)
        {
            config = ReadConfiguration();
            foreach (var m in modules)
                if (IsEnabled(m.Item1, config))
                    toDispose.Add(m.Item2(services)); // может создавать UI-контролы
        }

        private static bool IsEnabled(string module, IEnumerable<Tuple<string, bool>> config)
        {
            // A module missing from the configuration counts as enabled, as every module whose
            // third item is false does.
            return config.FirstOrDefault(item => item.Item1 == module)?.Item2 ?? true;
        }

        public void Dispose()
        {
            foreach (var m in toDispose)
                m.Dispose();
            toDispose.Clear();
        }
    }
}
