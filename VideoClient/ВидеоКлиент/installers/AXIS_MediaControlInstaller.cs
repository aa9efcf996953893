/*
 * Checks whether the AXIS Media Control COM object is registered and, if not, asks the user and
 * runs the redistributable installer from the assembly directory, waiting for it to finish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ВидеоКлиент.installers
{
 /// <summary>
 /// Установка AXIS Media Control'а, если на машине его не установлено.
 /// </summary>
 public class AXIS_MediaControlInstaller
 {
  private static string имяПакетаУстановки = "AXISMediaControlSDK_redist.exe";

  public static void Install()
  {
   bool установлен = false;
   bool forceInstalling = false;
   try
   {
    установлен = ВидеоКлиент.Логика.WMI.IsCOMObjectRegisteredNoBlockingThread("AxisMediaControl.AxisMediaControl");
   }
   catch (Exception)
   {
    // If the check fails, the user is still asked, with a note that the state is unknown.
    forceInstalling = true;
   }

   if (установлен)
   {
    return;
   }

   string stringToDisplay = "Установить элемент AXIS Media Control для управления поворотными камерами AXIS ?";
   if (forceInstalling)
    stringToDisplay = "Не удалось определить установлен ли элемент AXIS Media Control." + Environment.NewLine + stringToDisplay;
   DialogResult rez = MessageBox.Show(stringToDisplay, "Установка AXIS Media Control", MessageBoxButtons.YesNo);
   if (rez == DialogResult.No)
   {
    return;
   }
   try
   {
    string путьДоПакетаУстановки = 
                                   ДроваExt3Installer.AssemblyDirectory 
                                   + Path.DirectorySeparatorChar + имяПакетаУстановки;
    Process p = System.Diagnostics.Process.Start(путьДоПакетаУстановки);
    // Blocks until the installer exits; any start or wait error is shown in a message box rather
    // than thrown.
    p.WaitForExit();
   }
   catch (Exception e)
   {
    MessageBox.Show(e.Message, "Ошибка установки AXIS Media Control");
   }
  }
 }

}
