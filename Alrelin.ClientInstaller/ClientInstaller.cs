/*
 * Runs as a setup installer action. On install it warns when a required component is outdated or
 * missing, records the install directory and client version, and copies an existing client profile
 * into the common application data area. On uninstall it clears the recorded entries. The warnings
 * never stop the install.
 */
using System;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Installation;
using System.IO;
using System.Collections;
using System.Configuration.Install;
using System.Windows.Forms;
using Alrelin.BL.BD;
using System.ComponentModel;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.ClientInstaller
{
	/// <summary>
	/// RunInstaller(true) lets InstallUtil and setup custom actions find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class ClientInstaller : System.Configuration.Install.Installer
	{
		const string ClientProfile = "client_options";
		public const string AppName = "Domination АВТО Клиент Setup";

		public override void Install(IDictionary stateSaver)
		{
			// Only the outdated and missing states show a message. Any other state passes
			// silently, and the install continues.
			switch (DominationWatcher.DominationInstalledState)
			{
				case ActiveXInstallState.DominationOutdated:
					{
						string message = "Для работы программы Domination АВТО Клиент необходима более новая версия клиента Domination." +
										 "\r\nНе забудьте установить новую версию Domination после завершения текущей установки.\r\nДата сборки указана в окне \"О программе\" ( " +
										 "Помощь -> О программе-> Дата сборки ).\r\nDomination должен быть собран не ранее {0}.";
							MessageBox.Show(string.Format(message, App.DominationControlBuildDate.ToShortDateString()), AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						break;
					}

				case ActiveXInstallState.DominationNotExist:
					{
						MessageBox.Show("ПО \"Domination\", необходимое для работы программы Domination АВТО Клиент, не обнаружено. Не забудьте установить новую версию Domination" +
										" после завершения текущей установки.", AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						break;
					}
            }

			// The assemblypath parameter is the full path of this installer assembly, so its
			// directory is the install target.
			var targetDir = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
			Config config = ConfigManager.Instance.Current;
			Registry.Client.InstallPath = targetDir;
			Registry.Client.Version = ((IInstallConfig)config).ClientVersion;
			PathHelper.CopyOldProfileToCommonAppDataDir(targetDir, ApplicationType.Client, new[] { ClientProfile });
		}

		public override void Uninstall(IDictionary savedState)
		{
			Registry.Client.ClearInstallEntrys();
		}
	}
}
