/*
 * A WinForms dialog that formats a chosen fixed, non-system hard disk to EXT2 through the DiskPart
 * and DiskFormat helpers, which share the консоль control. The constructor lists disk devices and
 * keeps those whose every logical partition passes the fixed, non-C: filter. A click checks that
 * any FAT or NTFS partitions are empty and that the process has admin rights, then starts
 * partition creation. DiskPart's EndProcess handler mounts partition 1 under a free letter and
 * starts the EXT2 format, and DiskFormat's EndFormat handler unmounts it. Each handler is attached
 * just before its step starts and detached when it fires or the step throws, and each outcome
 * after partition creation ends by refreshing the matching storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using commonUtils;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.Логика.ПодключениеВинта;
using ВидеоКлиент.installers;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
	public class ФорматированиеДиалог : CommonControls.Dialogs.ДиалогBase
	{
		private Panel panel_Подложка;
		private Button button_X;
		private Label label_Text;
		private GroupBox groupBox;
		private Button button_Форматирование;
		private Консоль консоль;
		private ToolTip toolTip;
		private ComboBox comboBox_винты;
		/// <summary>
		/// Built once in the parameterless constructor around консоль; its EndProcess handler is
		/// attached for each format attempt.
		/// </summary>
		private DiskPart diskPart;
		/// <summary>
		/// Built alongside diskPart with the same консоль; its EndFormat handler is attached only
		/// while a format runs.
		/// </summary>
		private DiskFormat diskFormat;
		protected CommonControls.Dialogs.IMessageBoxManager messageBoxManager;
		protected ILogSystem logSystem;
		private ДиспетчерХранилищ диспетчерХранилищ;

		/// <summary>
		/// Builds the controls and helpers; the public constructor chains here first, so консоль
		/// exists before devices are listed.
		/// </summary>
		protected ФорматированиеДиалог ()
		{
			InitializeComponent ();
			try
			{
				// Decodes console text with the current culture's OEM code page; if that code page
				// cannot be obtained, the exception is swallowed and консоль keeps its default
				// encoding.
				консоль.Encoding = System.Text.Encoding.GetEncoding (System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
			}
			catch
			{
				// Unsupported
			}
			// Created after the encoding is set, so both helpers hold the configured консоль.
			diskPart = new DiskPart (консоль);
			diskFormat = new DiskFormat (консоль);
		}

		/// <summary>
		/// If device enumeration throws, the error is logged and the constructor returns early,
		/// leaving the list empty and the format button disabled as the designer set it.
		/// </summary>
		public ФорматированиеДиалог (ILogSystem logSystem, ДиспетчерХранилищ диспетчерХранилищ,
			CommonControls.Dialogs.IMessageBoxManager messageBoxManager): this ()
		{
			this.logSystem = logSystem;
			this.messageBoxManager = messageBoxManager;
			this.диспетчерХранилищ = диспетчерХранилищ;
			IEnumerable<СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle>
				списокДисковыхУстройств;
			try
			{
				// Select is deferred, so only the call to получитьОписания sits inside this try;
				// each item is projected later, inside the foreach below.
				списокДисковыхУстройств = ДисковыеУстройства.получитьОписания ().Select (
					item => new СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle () {
						Index = item.Item1,
						Title = item.Item2
					});
			}
			catch (Exception ex)
			{
				logSystem.logException (ex, "Получение сведений о дисковых устройствах в системе");
				string сообщение = "Ошибка получения сведений о дисковых устройствах в системе : " + ex.Message;
				logSystem.log_добавитьСобытие (new Событие (сообщение, ТипСобытияEnum.Сообщение_Об_Ошибке));
				return;
			}
			// A device is listed only if every logical partition passes the filter; a device with
			// no partitions passes, and one whose partitions cannot be read is logged and dropped.
			foreach (var описание in списокДисковыхУстройств)
			{
				if (проверкаУстройства (описание, проверкаЧтоДискНеСистемныйИНеСъёмный))
				{
					comboBox_винты.Items.Add (описание);
				}
			}
			if (comboBox_винты.Items.Count > 0)
			{
				comboBox_винты.SelectedIndex = 0;
			}
			// The button is usable only when at least one device was listed.
			button_Форматирование.Enabled = comboBox_винты.Items.Count > 0;
		}

		/// <summary>
		/// Per-partition filter: the name must not start with "C:" in any letter case and the drive
		/// type must be Fixed, so a fixed "d:" passes while "C:" or a removable drive fails.
		/// </summary>
		private bool проверкаЧтоДискНеСистемныйИНеСъёмный (ДисковыеУстройства.LogicalDiskInfo diskInfo)
		{
			return (!diskInfo.Name.ToUpper ().StartsWith ("C:") &&
				(diskInfo.DriveType == ДисковыеУстройства.DriveTypeEnum.Fixed));
		}

		private void button_Форматирование_Click (object sender, EventArgs e)
		{
			СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle устройство = (СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle) comboBox_винты.SelectedItem;
			if (устройство == null)
			{
				return;
			}
			// Re-checks the device at click time: every FAT or NTFS partition on it must have an
			// empty root.
			if (!проверкаУстройства (устройство, проверкаНаНаличиеДанных))
			{
				return;
			}
			// Admin rights are required only on Vista or later; answering Yes starts an elevated
			// copy with no arguments and exits this one, and either answer stops the format.
			if (!СистемныеСервисы.IsUserAnAdmin () && ДроваExt3Installer.isVistaOrHigher (Environment.OSVersion.Version))
			{
				string сообщениеОНеобходимостиAdmin = "Недостаточно прав, для выполнения форматирования. Необходимо запустить " + StringConsts.DominationTitle + " от имени администратора. Перезапустить сейчас ?";
				if (messageBoxManager.Question (сообщениеОНеобходимостиAdmin, "Форматирование носителя", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					СистемныеСервисы.ЗапуститьОтИмениАдмина (Application.ExecutablePath, string.Empty, Handle);
					Application.Exit ();
				}
				return;
			}
			// Subscribed before the call so completion cannot be missed; detached again if the
			// call throws, so a later click does not attach it twice.
			diskPart.EndProcess += diskPart_EndProcess;
			try
			{
				diskPart.createPartition (устройство.Index);
			}
			catch (Exception ex)
			{
				diskPart.EndProcess -= diskPart_EndProcess;
				logSystem.logException (ex, "Создание раздела на устройстве " + устройство);
				string сообщение = "Ошибка создания раздела на устройстве " + устройство + " : " + ex.Message;
				if (ex is Win32Exception)
				{
					// For Win32Exception the native error code is appended to the logged message.
					сообщение += " errorCode = " + ((Win32Exception) ex).NativeErrorCode;
				}
				logSystem.log_добавитьСобытие (new Событие (сообщение, ТипСобытияEnum.Сообщение_Об_Ошибке));
				return;
			}
			// Disabled only once partition creation has started without throwing; the later
			// handlers re-enable it when mounting or formatting fails or formatting ends.
			button_Форматирование.Enabled = false;
		}

		/// <summary>
		/// Per-partition test passed to проверкаУстройства; the filter above and the empty-data
		/// check below both fit it.
		/// </summary>
		private delegate bool проверкаДискаHandler (ДисковыеУстройства.LogicalDiskInfo diskInfo);

		/// <summary>
		/// May be raised off the UI thread, so the call is re-posted through BeginInvoke and the
		/// body runs only on the control's thread.
		/// </summary>
		private void diskPart_EndProcess (object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke (new EventHandler (diskPart_EndProcess), new object[]
				{sender, e});
				return;
			}
			// Detached first, so every path below leaves the handler unsubscribed.
			diskPart.EndProcess -= diskPart_EndProcess;
			// If no partition was created, formatting is skipped and only the storage is
			// refreshed.
			if (!diskPart.РазделСоздан)
			{
				обновитьХранилище ();
				return;
			}
			char букваДиска = '\0';
			try
			{
				// Mounts partition number 1 of diskPart.Disk under a free letter; on any failure
				// the message also goes to консоль, the button is re-enabled and the storage
				// refreshed.
				букваДиска = ДисковыеУстройства.найтиСвободнуюБукву ();
				ДисковыеУстройства.mount (diskPart.Disk, 1, букваДиска, Handle);
			}
			catch (Exception ex)
			{
				logSystem.logException (ex, "Подключение диска " + diskPart.Disk);
				string сообщение = "Ошибка при подключении диска " + diskPart.Disk + " : " + ex.Message;
				консоль.print (сообщение + Environment.NewLine);
				logSystem.log_добавитьСобытие (new Событие (сообщение, ТипСобытияEnum.Сообщение_Об_Ошибке));
				button_Форматирование.Enabled = comboBox_винты.Items.Count > 0;
				обновитьХранилище ();
				return;
			}
			// Subscribed before FormatExt2 starts; if it throws, the handler is detached, the
			// just-mounted letter is unmounted and the storage refreshed.
			diskFormat.EndFormat += diskFormat_EndFormat;
			try
			{
				diskFormat.FormatExt2 (букваДиска);
			}
			catch (Exception ex)
			{
				logSystem.logException (ex, "Форматирование диска " + diskPart.Disk);
				string сообщение = "Ошибка форматирования диска " + diskPart.Disk + " : " + ex.Message;
				logSystem.log_добавитьСобытие (new Событие (сообщение, ТипСобытияEnum.Сообщение_Об_Ошибке));
				button_Форматирование.Enabled = comboBox_винты.Items.Count > 0;
				diskFormat.EndFormat -= diskFormat_EndFormat;
				unmount (букваДиска);
				обновитьХранилище ();
			}
		}

		/// <summary>
		/// Completion handler for the EXT2 format, marshalled to the UI thread the same way as
		/// diskPart_EndProcess.
		/// </summary>
		private void diskFormat_EndFormat (object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke (new EventHandler (diskFormat_EndFormat), new object[]
				{sender, e});
				return;
			}
			diskFormat.EndFormat -= diskFormat_EndFormat;
			button_Форматирование.Enabled = comboBox_винты.Items.Count > 0;
			// Unmounts the letter held in diskFormat.Disk, then refreshes the storage.
			unmount (diskFormat.Disk);
			обновитьХранилище ();
		}

		/// <summary>
		/// Looks up storage by the combo box's current selection, not by the disk handed to
		/// DiskPart; it does nothing when nothing is selected or no storage matches the index.
		/// </summary>
		private void обновитьХранилище ()
		{
			СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle устройство = (СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle) comboBox_винты.SelectedItem;
			if (устройство == null)
			{
				return;
			}
			Хранилище удалённоеХранилище = диспетчерХранилищ.найтиВинт (устройство.Index);
			if (удалённоеХранилище != null)
			{
				удалённоеХранилище.Обновить ();
			}
		}

		/// <summary>
		/// Unmount failures are logged and swallowed, so the cleanup paths still go on to refresh
		/// the storage.
		/// </summary>
		private void unmount (char диск)
		{
			try
			{
				ДисковыеУстройства.unmount (диск, Handle);
			}
			catch (Exception ex)
			{
				logSystem.logException (ex, "Отключение диска \"" + диск.ToString () + ":\"");
				string сообщение = "Ошибка при отключении диска \"" + диск.ToString () + ":\" : " + ex.Message;
				logSystem.log_добавитьСобытие (new Событие (сообщение, ТипСобытияEnum.Сообщение_Об_Ошибке));
			}
		}

		/// <summary>
		/// Lists the device's logical partitions and applies the test to each, stopping at the
		/// first failure; a listing error gives false, and an empty list gives true.
		/// </summary>
		private bool проверкаУстройства (СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle описание, проверкаДискаHandler проверкаДиска)
		{
			ICollection списокДиск;
			try
			{
				списокДиск = ДисковыеУстройства.получитьLogicalDisks (описание.Index);
			}
			catch (Exception ex)
			{
				logSystem.logException (ex, "Получение информации о носителе " + описание);
				string сообщение = "Ошибка получения информации о носителе " + описание + " : " + ex.Message;
				logSystem.log_добавитьСобытие (new Событие (сообщение, ТипСобытияEnum.Сообщение_Об_Ошибке));
				return false;
			}
			foreach (ДисковыеУстройства.LogicalDiskInfo разделДиска in списокДиск)
			{
				if (!проверкаДиска (разделДиска))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only FAT* and NTFS* partitions are inspected; any other file system string, such as an
		/// EXT2 or unformatted one, passes at once.
		/// </summary>
		private bool проверкаНаНаличиеДанных (ДисковыеУстройства.LogicalDiskInfo diskInfo)
		{
			if (!diskInfo.FileSystem.ToUpper ().StartsWith ("FAT") &&
				!diskInfo.FileSystem.ToUpper ().StartsWith ("NTFS"))
			{
				return true;
			}
			bool содержитДанные = false;
			// The name plus the separator gives the root folder, for example "D:" becomes "D:\".
			string папка = diskInfo.Name + Path.DirectorySeparatorChar;
			try
			{
				// Any entry in the root, file or folder, counts as data.
				содержитДанные = (new DirectoryInfo (папка).GetFileSystemInfos ().Length != 0);
			}
			catch (Exception ex)
			{
				logSystem.logException (ex, "Обращение к папке \"" + папка + "\"");
				string сообщение2 = "Ошибка обращения к папке \"" + папка + "\" : " + ex.Message;
				logSystem.log_добавитьСобытие (new Событие (сообщение2, ТипСобытияEnum.Сообщение_Об_Ошибке));
				// If the root cannot be read, the error is logged and the partition is treated
				// as possibly holding data, so formatting does not go ahead.
				return false;
			}
			// A non-empty partition blocks formatting and is reported through the event log with a
			// warning about data loss.
			if (содержитДанные)
			{
				string сообщение = "Диск \"" + diskInfo.Name + "\" содержит записи! Во избежание потери данных в результате ошибочного форматирования, допускается форматирование только пустых дисков.";
				logSystem.log_добавитьСобытие (new Событие (сообщение, ТипСобытияEnum.Сообщение_Об_Ошибке));
				return false;
			}
			return true;
		}

		#region Visual Studio Designer

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			components = new System.ComponentModel.Container();
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.консоль = new ВидеоКлиент.Логика.Консоль();
			this.button_X = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.comboBox_винты = new System.Windows.Forms.ComboBox();
			this.button_Форматирование = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panel_Подложка.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.консоль);
			this.panel_Подложка.Controls.Add(this.button_X);
			this.panel_Подложка.Controls.Add(this.label_Text);
			this.panel_Подложка.Controls.Add(this.groupBox);
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(288, 224);
			this.panel_Подложка.TabIndex = 15;
			// 
			// консоль
			// 
			this.консоль.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.консоль.Location = new System.Drawing.Point(6, 80);
			this.консоль.Multiline = true;
			this.консоль.Name = "консоль";
			this.консоль.ReadOnly = true;
			this.консоль.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.консоль.Size = new System.Drawing.Size(272, 136);
			this.консоль.TabIndex = 15;
			this.консоль.Text = "";
			// 
			// button_X
			// 
			this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			// Besides closing via its click handler, this button carries the Cancel dialog result.
			this.button_X.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_X.Location = new System.Drawing.Point(268, 0);
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size(16, 16);
			this.button_X.TabIndex = 14;
			this.button_X.Text = "X";
			this.button_X.Click += new System.EventHandler(this.button_X_Click);
			// 
			// label_Text
			// 
			this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_Text.Location = new System.Drawing.Point(8, 8);
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size(248, 16);
			this.label_Text.TabIndex = 13;
			this.label_Text.Text = "Форматирование носителя в EXT2";
			// 
			// groupBox
			// 
			this.groupBox.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox.Controls.Add(this.comboBox_винты);
			this.groupBox.Controls.Add(this.button_Форматирование);
			this.groupBox.Location = new System.Drawing.Point(5, 32);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(274, 42);
			this.groupBox.TabIndex = 10;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Устройство";
			// 
			// comboBox_винты
			// 
			this.comboBox_винты.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			// DropDownList allows only listed items, so SelectedItem is either a
			// HddDescriptionWithTitle or null, which the casts rely on.
			this.comboBox_винты.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_винты.Location = new System.Drawing.Point(8, 16);
			this.comboBox_винты.Name = "comboBox_винты";
			this.comboBox_винты.Size = new System.Drawing.Size(128, 21);
			this.comboBox_винты.TabIndex = 0;
			// 
			// button_Форматирование
			// 
			this.button_Форматирование.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			// Starts disabled; the constructor enables it once a device is listed.
			this.button_Форматирование.Enabled = false;
			this.button_Форматирование.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_Форматирование.Location = new System.Drawing.Point(144, 14);
			this.button_Форматирование.Name = "button_Форматирование";
			this.button_Форматирование.Size = new System.Drawing.Size(120, 23);
			this.button_Форматирование.TabIndex = 12;
			this.button_Форматирование.Text = "Форматирование";
			// The tooltip repeats the rule enforced by проверкаНаНаличиеДанных: only empty disks
			// are formatted.
			this.toolTip.SetToolTip(this.button_Форматирование, "Внимание! Во избежание потери данных в результате ошибочного форматирования, доп" +
					"ускается форматирование только пустых дисков.");
			this.button_Форматирование.Click += new System.EventHandler(this.button_Форматирование_Click);
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 5000;
			this.toolTip.InitialDelay = 1;
			this.toolTip.ReshowDelay = 100;
			// 
			// ФорматированиеДиалог
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ФорматированиеДиалог";
			this.Size = new System.Drawing.Size(288, 224);
			this.panel_Подложка.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Closes the dialog through the base class's Закрыть.
		/// </summary>
		private void button_X_Click (object sender, EventArgs e)
		{
			Закрыть ();
		}
	}
}
