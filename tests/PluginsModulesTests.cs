/*
 * Checks that a module switched off through the client's ModulesManager is recorded in
 * Настройки.DisabledModules and left out at start, and that it starts again once switched back on.
 * Each module's factory adds its name to a list and returns an empty ServiceContainer, so the list
 * shows which modules Init started.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using Domination.Plugins;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    public class PluginsModulesTests
    {
        // the client's ModulesManager (internal to the program) over the given modules; each started module is listed
        static IModulesConfigurator Manager(List<string> started, params string[] names)
        {
            var modules = names.Select(n => Tuple.Create(n, (Func<IServiceProvider, IDisposable>)(s => { started.Add(n); return new ServiceContainer(); }), true)).ToArray();
            var type = typeof(PluginsManager).Assembly.GetType("Domination.Plugins.ModulesManager");
            return (IModulesConfigurator)Activator.CreateInstance(type, new object[] { modules });
        }

        static List<string> Start(params string[] names)
        {
            var started = new List<string>();
            var manager = Manager(started, names);
            // Called by reflection because the manager's type is internal, with an empty service
            // container.
            manager.GetType().GetMethod("Init").Invoke(manager, new object[] { new ServiceContainer() });
            return started;
        }

        [Fact]
        public void ModuleSwitchedOffInTheSettingsDoesNotStartAndStartsWhenSwitchedOnAgain()
        {
            var a = "A" + Guid.NewGuid().ToString("N");
            var b = "B" + Guid.NewGuid().ToString("N");
            // The disabled list lives in settings that outlast this test, so its old content is
            // kept and restored in finally. The Guid suffixes keep these names from matching
            // entries left by other tests.
            var before = Настройки.DisabledModules.ToList();
            try
            {
                var manager = Manager(new List<string>(), a, b);
                manager.SaveConfiguration(new ReadOnlyCollection<Tuple<string, bool>>(new[] { Tuple.Create(a, true), Tuple.Create(b, false) }));
                Assert.Contains(b, Настройки.DisabledModules);
                Assert.Equal(new[] { a }, Start(a, b));
                // A new manager reads back the saved flags, which shows they come from the
                // settings and not from the manager that saved them.
                Assert.Equal(new[] { Tuple.Create(a, true), Tuple.Create(b, false) }, Manager(new List<string>(), a, b).ReadConfiguration());

                manager.SaveConfiguration(new ReadOnlyCollection<Tuple<string, bool>>(new[] { Tuple.Create(a, true), Tuple.Create(b, true) }));
                Assert.Equal(new[] { a, b }, Start(a, b));
            }
            finally
            {
                Настройки.DisabledModules = before;
            }
        }
    }
}
