/*
 * Registers or unregisters ActiveXControl.dll, found beside the running assembly, through
 * EnterpriseServices Publish; failures are shown in a message box rather than thrown.
 */
using System;
using System.Configuration.Install;
using System.EnterpriseServices;

namespace ВидеоКлиент.installers
{
 public class Registrator
 {
  public static void Install()
  {
   try
   {
    string assemblyName = getAssemblyName();
    System.EnterpriseServices.Internal.Publish pub = new System.EnterpriseServices.Internal.Publish();
    // RegisterAssembly and UnRegisterAssembly get the same path, so Install and Uninstall act on
    // one file.
    pub.RegisterAssembly(assemblyName);
   }
   catch (Exception e)
   {
    System.Windows.Forms.MessageBox.Show(e.Message, "Ошибка регисрации ActiveX-компонента Domination");
   }
  }

  private static string getAssemblyName()
  {
   string assemblyFullPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
   // The DLL is expected in the same directory as the executing assembly; the separator is a fixed
   // backslash.
   string myAssemblyName = System.IO.Path.GetDirectoryName(assemblyFullPath) +
                            "\\ActiveXControl.dll";
   return myAssemblyName;
  }

  public static void Uninstall()
  {
   try
   {
    string assemblyName = getAssemblyName();
    System.EnterpriseServices.Internal.Publish pub = new System.EnterpriseServices.Internal.Publish();
    pub.UnRegisterAssembly(assemblyName);
   }
   catch (Exception e)
   {
    System.Windows.Forms.MessageBox.Show(e.Message, "Ошибка отмены регисрации ActiveX-компонента Domination");
   }
  }

 }

}
