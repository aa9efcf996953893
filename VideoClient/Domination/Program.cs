/*
 * Hosts the video client as an ActiveX control. DominationControl builds the internal main form
 * and creates wrappers around it for log, playback, toolbar, views, inspector, utilities, project,
 * PTZ and security. It exposes these through its COM interfaces, forwarding most calls and events
 * straight to the form. An assembly resolve handler is installed first, so referenced assemblies
 * can load from this assembly's folder. RegisterClass and UnregisterClass add and remove the
 * registry marks of an ActiveX control, and a small resolver creates Axis camera connections,
 * direct or through a proxy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Codecs;
using Buffers;
using packetParser;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using Domination.View;
using Cells;
using Connections;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Axis;
using AxisService;
using ВидеоКлиент;
using ВидеоКлиент.utils.Convertors;
using vi;

namespace Domination
{
   /// <summary>
   /// Both methods pass their arguments straight to AxisCameraConnection.Create. The proxy variant
   /// adds the proxy address and port.
   /// </summary>
   public class PoorManAxisDependencyResolver : IAxisDependencyResolver
   {
      public AxisCommon.IAxisConnection CreateConnection(string camHost, string username, string password)
      {
         return AxisCameraConnection.Create(camHost, username, password);
      }
      public AxisCommon.IAxisConnection CreateProxyConnection(string camHost, string username, string password, string proxyIp, int proxyPort)
      {
         return AxisCameraConnection.Create(camHost, username, password, proxyIp, proxyPort);
      }
   }

   public class AssemblyResolver
   {
      /// <summary>
      /// The static instance makes only the first addResolveHadler call subscribe the handler, so
      /// building the control several times does not stack handlers.
      /// </summary>
      static AssemblyResolver resolver = null;
      public static void addResolveHadler()
      {
         if (resolver == null)
         {
            resolver = new AssemblyResolver();
         }
      }

      /// <summary>
      /// Each new instance subscribes again, so addResolveHadler is the way to get exactly one
      /// subscription.
      /// </summary>
      public AssemblyResolver()
      {
         AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
      }

      /// <summary>
      /// A loaded assembly whose full name starts with the requested name is returned first. So a
      /// request for just a simple name matches whatever version is already loaded. Otherwise only
      /// this assembly's direct references are searched, by exact full name. Returning null lets
      /// the runtime report the load failure.
      /// </summary>
      static private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
      {
         foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
         {
            if (ass.FullName.StartsWith(args.Name))
            {
               return ass;
            }
         }

         Assembly myassembly = Assembly.GetExecutingAssembly();
         foreach (AssemblyName res in myassembly.GetReferencedAssemblies())
         {
            if (res.ToString() == args.Name)
            {
               // Points the load at this assembly's own folder. The file name is the assembly
               // name with the .dll extension added.
               res.CodeBase = System.IO.Path.GetDirectoryName(myassembly.Location) + System.IO.Path.DirectorySeparatorChar + res.Name + ".dll";
               return System.AppDomain.CurrentDomain.Load(res);
            }
         }

         return null;
      }
   }

   #region Управляющий элемент Domination

   /// <summary>
   /// Given as a string, ComSourceInterfaces takes the event source interface names separated by
   /// null characters.
   /// </summary>
   [ComVisible(true),
   Guid("8B23655B-719E-428a-B76C-E1715B14A1BC"),
   ProgId("Domination.client"),
   ClassInterface(ClassInterfaceType.None),
   ComSourceInterfaces("Domination.IViewManagerEvents\0Domination.IViewManagerEvents2\0Domination.IServersManagerEvents\0Domination.IDominationControlEvents\0Domination.IDominationControlEvents2\0")]
   public sealed class DominationControl : UserControl, IDominationControl5, IDominationControl4, IDominationControl3, IDominationControl2, IDominationControl, IViewManager3, IViewManager, IServersManager2, IServersManager, ILoginManager
   {
      /// <summary>
      /// Like most members below, this casts the internal control to its form type and forwards to
      /// it.
      /// </summary>
      public Domination.VideoOutput.IVideoPanelsManager VideoPanelsManager { get { return ((главнаяФорма) dominationControlInternal).VideoPanelsManager; } }

      #region Приватные поля
      CurrentViewManager currentViewManager;
      LogWrapper logControl;
      PlayController playController;
      ToolBar toolBar;
      ObjectInspector objectInspector;
      MiscUtils miscUtils;
      ProjectWrapper project;
      PTZCommandDispatcher ptzCommandDispatcher;
      LocalSecurityManager localSecurityManager;
      DominationControlInternal dominationControlInternal;

      vi.NamedObject startEventSync = new vi.NamedObject("DominationControl.startEventSync");
      #endregion

      public delegate void LogShowDelegateType(bool show);

      /// <summary>
      /// Builds the client form the control wraps and the wrappers it hands out to the host.
      /// </summary>
      public DominationControl()
      {
         // Registered before the form and wrappers are built, so loads triggered from here on can
         // fall back to the handler.
         AssemblyResolver.addResolveHadler();
         dominationControlInternal = new DominationControlInternal();
         главнаяФорма форма = dominationControlInternal;

         logControl = new LogWrapper(dominationControlInternal);
         playController = new PlayController(форма);
         toolBar = new ToolBar();
         currentViewManager = new CurrentViewManager(dominationControlInternal);
         // The wrappers are assigned back onto the form, so the form and the control share the
         // same instances.
         dominationControlInternal.LogWrapper = logControl;
         dominationControlInternal.PlayController = playController;
         dominationControlInternal.ToolBar = toolBar;
         dominationControlInternal.CurrentViewManager = currentViewManager;

         objectInspector = new ObjectInspector(dominationControlInternal);
         // Lazy defers reading the primary video panel until GetStretcher is first called. With
         // the default Lazy mode, the stretcher is built at most once even under concurrent calls.
         var strechTest = new StrechTest { stretcher = new Lazy<Stretcher>(CreateStretcher) };
         miscUtils = new MiscUtils(форма, strechTest.GetStretcher, ApplyTitles);
         project = new ProjectWrapper(форма);
         ptzCommandDispatcher = new PTZCommandDispatcher(форма);
         localSecurityManager = new LocalSecurityManager(форма);
         // The dispatcher is looked up on each use rather than captured now. The connect callback
         // casts whatever the dispatcher's connect returns to Сервер.
         OneSHelper = new Imp.OneSHelper(GetServersDispatcher, форма, playController, address => (Сервер)GetServersDispatcher().подключить(address));

         // The form fills the whole control area and resizes with it.
         dominationControlInternal.Dock = DockStyle.Fill;
         Controls.Add(dominationControlInternal);
      }


      /// <summary>
      /// The accessors ignore handlers, so a subscriber is never called. The Name setter below
      /// likewise discards its value.
      /// </summary>
      public event UserActionHandler UserAction { add { } remove { } }
      public event StartServiceThreadsHandler StartServiceThreads { add { dominationControlInternal.StartServiceThreads += value; } remove { dominationControlInternal.StartServiceThreads -= value; } }
      public string Name { set { } }
      public System.Windows.Forms.Form УправляемаяФорма { set { ((главнаяФорма) dominationControlInternal).УправляемаяФорма = value; } }
      public ДиспетчерСерверов ДиспетчерСерверов { get { return ((главнаяФорма) dominationControlInternal).ДиспетчерСерверов; } }
      public IOneSHelper OneSHelper { get; private set; }

      public void setOEMmode() { ((главнаяФорма) dominationControlInternal).setOEMmode(); }

      /// <summary>
      /// Init receives the decoders manager read from the form's system objects after the form has
      /// started, so start must run first.
      /// </summary>
      public void start(string login, string password)
      {
         ((главнаяФорма) dominationControlInternal).start(login, password);
         miscUtils.Init(((главнаяФорма) dominationControlInternal).СистемныеОбъекты.DecodersManager);
      }

      public void stop() { ((главнаяФорма) dominationControlInternal).stop(); }
      public void relogin(string login, string password) { ((главнаяФорма) dominationControlInternal).relogin(login, password); }

      public void onMove()
      {
         dominationControlInternal.onMove();
      }
      public IViewManager ViewManager => this;
      public ILogControl LogControl => logControl;
      public IServersManager ServersManager => this;
      public IPlayController PlayController => playController;
      public IToolBar ToolBar => toolBar;
      public IObjectInspector ObjectInspector => objectInspector;
      public IMiscUtils MiscUtils => miscUtils;
      public IProject Project => project;

      public bool AutoLogin {
         get { return dominationControlInternal.AutoLogin; }
         // Any exception from the form's setter is swallowed, so the caller gets no error.
         set { try { dominationControlInternal.AutoLogin = value; } catch {} }
      }

      public ILoginManager LoginManager { get { return this; } }

      public IImageDispatcher ImageDispatcher { get { return miscUtils; } }
      public IPTZCommandDispatcher PTZCommandDispatcher { get { return ptzCommandDispatcher; } }

      /// <summary>
      /// Called at COM registration with a key under HKEY_CLASSES_ROOT. The prefix is stripped
      /// because the key is then opened relative to ClassesRoot.
      /// </summary>
      [ComRegisterFunction()]
      public static void RegisterClass(string key)
      {
         // Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
         StringBuilder sb = new StringBuilder(key);
         sb.Replace(@"HKEY_CLASSES_ROOT\", "");

         // Open the CLSID\{guid} key for write access
         Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

         // And create the 'Control' key - this allows it to show up in 
         // the ActiveX control container 
         k.CreateSubKey("Control").Close();

         // Next create the CodeBase entry - needed if not string named and GACced.
         Microsoft.Win32.RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);
         // The path written is the executing assembly's CodeBase.
         inprocServer32.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
         inprocServer32.Close();

         // Finally close the main key
         k.Close();
      }

      /// <summary>
      /// Undoes the Control mark set by RegisterClass, again opening the key relative to
      /// ClassesRoot.
      /// </summary>
      [ComUnregisterFunction()]
      public static void UnregisterClass(string key)
      {
         // Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
         StringBuilder sb = new StringBuilder(key);
         sb.Replace(@"HKEY_CLASSES_ROOT\", "");

         // Open HKCR\CLSID\{guid} for write access
         Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

         // Delete the 'Control' key, but don't throw an exception if it does not exist
         k.DeleteSubKey("Control", false);

         // Next open up InprocServer32
         Microsoft.Win32.RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);

         // And delete the CodeBase key, again not throwing if missing 
         k.DeleteSubKey("CodeBase", false);

         // Finally close the main key
         k.Close();
      }

      /// <summary>
      /// The view list, view switching, virtual views and output suspension all forward to the
      /// internal control unchanged.
      /// </summary>
      public ViewType[] ViewsDescription { get { return dominationControlInternal.ViewsDescription; } }
      public string[] Views { get { return dominationControlInternal.Views; } }
      public void changeView(string view) { dominationControlInternal.changeView(view); }
      public IView CurrentView => currentViewManager;
      public event ViewChangedHandler CurrentViewChanged { add { dominationControlInternal.CurrentViewChanged += value; } remove { dominationControlInternal.CurrentViewChanged -= value; } }
      public event CamAddedHandler CamAdded { add { dominationControlInternal.CamAdded += value; } remove { dominationControlInternal.CamAdded -= value; } }

      private delegate void openVirtualViewInvoke(ViewType view);

      public void openVirtualView(ViewType view) { dominationControlInternal.openVirtualView(view); }
      public void SuspendVideoOutput() { dominationControlInternal.SuspendVideoOutput(); }
      public void ResumeVideoOutput() { dominationControlInternal.ResumeVideoOutput(); }

      #region IServersManager implementation

      public bool addServer(HOST host) { return dominationControlInternal.addServer(host); }
      public bool removeServer(HOST host) { return dominationControlInternal.removeServer(host); }
      public System.Collections.IEnumerator Servers { get { return dominationControlInternal.Servers; } }
      public void removeAllServers() { dominationControlInternal.removeAllServers(); }
      /// <summary>
      /// AutoSearch maps onto the form's automatic server search setting.
      /// </summary>
      public bool AutoSearch { get { return dominationControlInternal.АвтопоискСерверов; } set { dominationControlInternal.АвтопоискСерверов = value; } }

      public IServer addServer2(HOST host) { return dominationControlInternal.addServer2(host); }

      public System.Collections.IEnumerator ConnectedServers { get { return dominationControlInternal.ConnectedServers; } }
      public event ServerStateChangedHandler ServerStateChanged { add { dominationControlInternal.ServerStateChanged += value; } remove { dominationControlInternal.ServerStateChanged -= value; } }

      #endregion

      public ILocalSecurityManager LocalSecurityManager { get { return localSecurityManager; } }

      public void impersonateSettings(string programName) { ((главнаяФорма) dominationControlInternal).impersonateSettings(programName); }

      #region ILoginManager

      /// <summary>
      /// The explicit Name getter returns the form's login name, separate from the public Name
      /// setter that discards its value.
      /// </summary>
      string ILoginManager.Name => ((ВидеоКлиент.ILoginManager) dominationControlInternal).Name;

      #endregion

      #region StretchTest

      /// <summary>
      /// Holds the Lazy, so the method group handed to MiscUtils always returns the same stretcher.
      /// </summary>
      private sealed class StrechTest
      {
         public Lazy<Stretcher> stretcher;

         internal IStretcher GetStretcher()
         {
            return stretcher.Value;
         }
      }


      #endregion

      private Stretcher CreateStretcher()
      {
         // The cast throws InvalidCastException if the primary panel is not a TVideoPanel.
         return new Stretcher((Cells.TVideoPanel) dominationControlInternal.videoPanel.PrimaryVideoPanel);
      }

      /// <summary>
      /// A null title only reads the current settings. Otherwise a new settings object takes the
      /// three flags from title and copies color, back color and scale from the panel, then is
      /// assigned back. The result is the panel's flags after that, or all false when there is no
      /// panel. For example, title (true,false,true) on a panel yields the flags the panel then
      /// reports.
      /// </summary>
      private Tuple<bool, bool, bool> ApplyTitles(Tuple<bool, bool, bool> title)
      {
         var panel = dominationControlInternal.videoPanel.PrimaryVideoPanel;

         if (title != null && panel != null)
         {
            var titleSettings = new vi.VideoPanel.TitlesSettings
            {
               NeedCaptionsOutput = title.Item1,
               NeedTimeCaptionsOutput = title.Item2,
               NeedDateCaptionsOutput = title.Item3,
               TitleColor = panel.TitlesSettings.TitleColor,
               TitleBackColor = panel.TitlesSettings.TitleBackColor,
               UserScaleFactor = panel.TitlesSettings.UserScaleFactor
            };

            panel.TitlesSettings = titleSettings;
         }

         return Tuple.Create(panel?.TitlesSettings.NeedCaptionsOutput ?? false, panel?.TitlesSettings.NeedTimeCaptionsOutput ?? false, panel?.TitlesSettings.NeedDateCaptionsOutput ?? false);
      }

      /// <summary>
      /// Passed as a delegate, so callers always reach the form's current server dispatcher.
      /// </summary>
      private ДиспетчерСерверов GetServersDispatcher()
      {
         return ((главнаяФорма) dominationControlInternal).ДиспетчерСерверов;
      }
   }

   #endregion
}
