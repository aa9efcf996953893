/*
 * Checks, before work starts, that the folder for still images exists and that its drive has
 * space, talking to the user through message boxes. When needImageFolderCheck is false it returns
 * true without looking at the disk. Otherwise it creates the folder if it is missing, failing the
 * check if creation throws. It then grades the folder against the warning and critical sizes taken
 * from StoreImagesDispatcher.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Memory = Alrelin.BL.WinApi.Memory;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.Auto.Controls;
using Alrelin.Auto.Properties;

namespace Alrelin.Auto.Core
{
  public abstract class DiskFreeSpaceHelper
  {
    static long thresholdDbSize = 20L << 20; // 20 MB

    static ulong criticalDataBaseSize = (ulong)0x20 << 24; // 512*2^20 or 512 MB

    static ulong warningDataBaseSize = (ulong)0x40 << 24; // 1024 * 2^20 or 1024 MB
    private DiskFreeSpaceHelper()
    { }


    public static bool IsDiskPlaceEnough(bool needImageFolderCheck)
    {
      if (needImageFolderCheck)
      {
        string imagePath = OptionsRequester.ImagePath;
        if (!Directory.Exists(imagePath))
        {
          try
          {
            Directory.CreateDirectory(imagePath);
          }
          catch (Exception exc)
          {
            MessageBox.Show(string.Format("Не могу создать каталог \"{0}\" для хранения стоп-кадров. {1}", imagePath, exc.Message), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
          }
        }

        // Normal passes silently; Warning only warns and still returns true; Critical returns
        // false whatever the user answers, after optionally starting the configuration tool.
        switch (Memory.GetDirStatus(imagePath, StoreImagesDispatcher.WarningImageFolderSize, StoreImagesDispatcher.CriticalImageFolderSize))
        {
          case Memory.DirSpaceStatus.Normal:
            {
              break;
            }
          case Memory.DirSpaceStatus.Warning:
            {
              MessageBox.Show("Место на диске для сохранения стоп-кадров кончается. \r\n\r\nНастройте автоматическую очистку диска в DominationAutoConfig.exe.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              break;
            }
          case Memory.DirSpaceStatus.Critical:
            {
              // Path.GetPathRoot gives the drive root, for example "D:\" for "D:\Images", which
              // names the drive in the message.
              string driveName = Path.GetPathRoot(imagePath);
              if (DialogResult.Yes == MessageBox.Show("Работа программы невозможна. Необходимо освободить место на диске " + driveName + " вручную или запустить процедуру очистки от старых стоп-кадров.\r\n\r\nРекомендуется настроить автоматическое очистку диска от старых записей. Запустить DominationAutoConfig.exe сейчас?", App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Hand))
              {
                FormMainBase.StartConfig(false);
              }
              return false;
            }
        }
      }
      return true;
    }
  }
}
