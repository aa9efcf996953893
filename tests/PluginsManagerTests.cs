/*
 * Builds a Plugins folder of freshly compiled plug-ins and a version list, then checks which
 * plug-ins PluginsManager starts, which messages it gives and which plug-ins it refuses.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using Domination.Plugins;
using Microsoft.CSharp;
using Xunit;

namespace Tests
{
    public class PluginsManagerTests
    {
        // A plug-in as a separate assembly in the Plugins folder: Init writes its name into a list the client hands in.
        static void WritePlugin(string dir, string name, string version)
        {
            // The source exports one IClientPlugin through MEF with Name metadata and the given
            // assembly version. Its Init adds the plug-in's name to the List<string> taken from
            // the service provider, which is how the test sees that it started.
            var source = "using System; using System.Collections.Generic; using System.ComponentModel.Composition; using System.Windows.Forms;\n" +
                "[assembly: System.Reflection.AssemblyVersion(\"" + version + "\")]\n" +
                "[Export(typeof(Domination.Plugins.IClientPlugin))] [ExportMetadata(\"Name\", \"" + name + "\")] [ExportMetadata(\"Description\", \"\")] [ExportMetadata(\"Version\", \"1.0\")]\n" +
                "public class " + name + "Plugin : Domination.Plugins.IClientPlugin {\n" +
                " public void Init(IServiceProvider sp) { ((List<string>)sp.GetService(typeof(List<string>))).Add(\"" + name + "\"); }\n" +
                " public Control GetUI() { return null; } public void Dispose() { } }\n";
            var options = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll", "System.ComponentModel.Composition.dll", typeof(IClientPlugin).Assembly.Location },
                Path.Combine(dir, name + ".dll"));
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            // A compile error fails the test, with the compiler's output as the message.
            Assert.False(result.Errors.HasErrors, string.Join("\n", result.Output));
        }

        [Fact]
        public void PluginsOfThePluginsFolderStartAndOneOutsideItsVersionRangeIsRefused()
        {
            var start = Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid().ToString("N"));
            var plugins = Path.Combine(start, "Plugins");
            Directory.CreateDirectory(Path.Combine(plugins, "Sub"));
            WritePlugin(plugins, "Counter", "1.4.0.0");
            // Old sits in a subfolder, and its error entry below shows that subfolders are read
            // too.
            WritePlugin(Path.Combine(plugins, "Sub"), "Old", "1.3.0.0");
            File.WriteAllText(Path.Combine(plugins, "plugins.txt"), "Counter\t1.3-*\nOld\t2.0-*\n");

            var started = new List<string>();
            var services = new ServiceContainer();
            services.AddService(typeof(List<string>), started);
            var errors = new List<string>();
            var messages = new List<string>();
            var manager = new PluginsManager(services, (where, ex) => errors.Add(where + ": " + ex.Message), new Version(2, 5));
            try
            {
                manager.ReadDirectory(start);
                manager.InitPlugins(messages.Add);
            }
            finally { manager.Dispose(); }

            Assert.Equal(new[] { "Counter" }, started);
            Assert.Equal(new[] { "Подключен плагин: Counter, Версия 1.4.0.0" }, messages);
            Assert.Equal(new[] { "проверке версии плагина \"Old\": Версия плагина несовместима с версией программы-клиента. Обновите плагин." }, errors);
        }
    }
}
