/*
 * Loads plugin assemblies through MEF from the Plugins folder and its direct subfolders. Each
 * plugin's version is checked against a compatibility list before the plugin is initialized with
 * the shared service provider. ReadDirectory has to run before InitPlugins, because it fills both
 * the Plugin list and the checker's table. A failure at any stage goes to the onError callback
 * with a description of that stage and is not rethrown. Dispose releases plugins whose lazy value
 * was created, then the container, then the assembly-resolve hook added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Domination.Plugins
{
	public interface IClientPlugin : IDisposable
	{
        void Init(IServiceProvider serviceProvider);

        Control GetUI();
	}

	public interface IClientPluginMetadata
	{
        string Name { get; }

        string Description { get; }

        string Version { get; }
    }

	public class PluginsManager
	{
	    private readonly IServiceProvider serviceProvider;
	    private CompositionContainer container;
	    private readonly Action<string, Exception> onError;
	    private readonly PluginsVersionsChecker pluginsVersionsChecker;

	    /// <summary>
	    /// ComposeParts fills this from every IClientPlugin export it finds, and each instance is
	    /// created lazily when its Value is first read.
	    /// </summary>
	    [ImportMany(typeof(IClientPlugin))]
		public IList<Lazy<IClientPlugin, IClientPluginMetadata>> Plugin { get; set; } =
			new List<Lazy<IClientPlugin, IClientPluginMetadata>>();

        public PluginsManager(IServiceProvider serviceProvider, Action<string, Exception> onError, Version coreVersion)
        {
            this.serviceProvider = serviceProvider;
            this.onError = onError;
            pluginsVersionsChecker = new PluginsVersionsChecker(coreVersion);
            // Lets plugin assemblies bind to assemblies already loaded in the domain, as
            // ResolveAssembly does.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }

		public void ReadDirectory(string startupPath)
		{
		    var aggregateCatalog = new AggregateCatalog();
		    var pluginsDirPath = Path.Combine(startupPath, "Plugins");

		    try
		    {
		        // A missing folder leaves container null and Plugin empty, so InitPlugins,
		        // ConnectedPluginNames and Dispose then find nothing to do.
		        if (!Directory.Exists(pluginsDirPath))
		            return;
		    }
		    catch (Exception ex)
		    {
		        onError("обращении к папке плагинов", ex);
		        return;
		    }

		    try
		    {
                aggregateCatalog.Catalogs.Add(new DirectoryCatalog(pluginsDirPath));
                var dirInfo = new DirectoryInfo(pluginsDirPath);
                // Only one level of subfolders is scanned, and deeper folders are not searched.
                foreach (var subDir in dirInfo.EnumerateDirectories())
                    aggregateCatalog.Catalogs.Add(new DirectoryCatalog(subDir.FullName));
                container = new CompositionContainer(aggregateCatalog);
		    }
		    catch (Exception ex)
		    {
		        onError("чтении папки плагинов", ex);
		    }

            try
            {
                container.ComposeParts(this);
            }
            catch (Exception ex)
            {
                onError("построении списка плагинов", ex);
            }

            try
            {
                // A missing plugins.txt is reported through onError, and the checker then applies
                // its default range to every plugin.
                pluginsVersionsChecker.ReadCompatibleList(Path.Combine(pluginsDirPath, "plugins.txt"));
            }
            catch (Exception ex)
            {
                onError("построении списка совместимости версий плагинов", ex);
            }
        }

		public void InitPlugins(Action<string> onSuccesAction)
		{
		    foreach (var plugin in Plugin)
		    {
		        var pluginName = plugin.Metadata.Name;
		        Version version;
		        try
		        {
		            // Reading Value creates the plugin instance before the check runs. The version
		            // comes from the implementing assembly, while Metadata.Version is passed as
		            // the client version the plugin requires.
		            version = Assembly.GetAssembly(plugin.Value.GetType()).GetName().Version;
		            // A false result skips the plugin without a message, while an incompatibility
		            // throws and is reported by the catch below.
		            if (!pluginsVersionsChecker.CheckCompatiable(plugin.Metadata.Name, version, plugin.Metadata.Version))
		                continue;
                }
		        catch (Exception ex)
		        {
		            onError("проверке версии плагина \"" + pluginName + "\"", ex);
		            continue;
		        }

                try
		        {
		            plugin.Value.Init(serviceProvider);
		            var message = $"Подключен плагин: {pluginName}, Версия {version}";
		            onSuccesAction(message);
                }
                catch (Exception ex)
		        {
		            onError("подключении плагина \"" + pluginName + "\"", ex);
		        }
		    }
		}

	    public IEnumerable<string> ConnectedPluginNames
	    {
	        get
	        {
	            // Yields the Name metadata of every catalog part that has exports, using the first
	            // export whose Name is not null, and yields nothing when there is no container.
	            foreach (var p in container?.Catalog?.Parts ?? new ComposablePartDefinition[]{}.AsQueryable())
	                if ((p?.ExportDefinitions ?? new ExportDefinition[]{}).Any())
	                {
	                    var metadata = p.ExportDefinitions.FirstOrDefault(e => e.Metadata.ContainsKey("Name") && e.Metadata["Name"] != null);
	                    if (metadata == null)
	                        continue;
	                    var obj = metadata.Metadata["Name"];

                        yield return obj.ToString();
                    }
	        }
	    }

		public void Dispose()
		{
			foreach (var p in Plugin)
				if (p.IsValueCreated)
                    try
                    {
                        p.Value.Dispose();
                    }
                    catch (Exception ex)
                    {
                        onError("отключении плагина \"" + p.Metadata.Name + "\"", ex);
                    }
			container?.Dispose();
			AppDomain.CurrentDomain.AssemblyResolve -= ResolveAssembly;
		}

	    /// <summary>
	    /// Matches a requested assembly by simple name and public key token only, ignoring version
	    /// and culture, so a request for another version of a loaded library gets the loaded copy.
	    /// </summary>
	    private Assembly ResolveAssembly(object sender, ResolveEventArgs args)
	    {
	        var assemlyToBeFound = new AssemblyName(args.Name);
	        return AppDomain.CurrentDomain.GetAssemblies()
	                .FirstOrDefault(asm =>
                    {
                        var asmName = asm.GetName();
                        return asmName.Name == assemlyToBeFound.Name
                               && (asmName.GetPublicKeyToken() ?? new byte[] { }).SequenceEqual(assemlyToBeFound.GetPublicKeyToken() ?? new byte[] { });
                    });
        }
    }
}
