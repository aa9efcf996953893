using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Requests;

namespace Alrelin.AutoClient.Options.Config
{
    /// <summary>
    /// Stored through XmlSerializer, which uses the public properties and the default constructor;
    /// the SerializationInfo constructor and GetObjectData apply only to formatter serialization.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlRootAttribute("Configuration")]
    public class ClientConfig
    {
        /// <summary>
        /// Column names are shared by the internal table and the display table made by CreateTable,
        /// so renaming one affects both.
        /// </summary>
        private const string TEXT_TABLE_NAME = "соответствие_канал_вид";
        private const string TEXT_CHANNEL = "канал";
        private const string TEXT_VIEW = "вид";
        private const string TEXT_USER = "пользователь";
        /// <summary>
        /// Lock table
        /// </summary>
        private object _syncTable = new object();
        /// <summary>
        /// Соответствие канал-вид
        /// </summary>
        private DataTable _viewsTable;

        /// <summary>
        /// Вид для отображения в пассивном режиме
        /// </summary>
        private string realtimeViewName;
        public string RealtimeViewName
        {
            get
            {
                return realtimeViewName;
            }
            set
            {
                realtimeViewName = value;
            }
        }

        /// <summary>
        /// Папка сохранения снимков об операциях над ТС
        /// </summary>
        private string _imageFolder;
        public string ImageFolder
        {
            get
            {
                // Computed the first time it is read when no folder is set: the Pictures folder,
                // or Documents if Pictures cannot be resolved, and then kept.
                if (_imageFolder == null)
                {
                    _imageFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                    if (String.IsNullOrEmpty(_imageFolder))
                    {
                        _imageFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    }                     
                }

                return _imageFolder;
            }
            set
            {
                _imageFolder = value;
            }
        }

        /// <summary>
        /// Read-only and excluded from XML, so it is always 3307 whatever the stored file holds.
        /// </summary>
        private uint _portByDatault = 3307;

        /// <summary>
        /// Порт по умолчанию для подключения к серверу СУБД
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint PortByDefault
        {
            get { return _portByDatault;}
        }


        /// <summary>
        /// Список серверов для ОРД
        /// </summary>
        private List<RecognitionServer> _recognitionServers;

        public List<RecognitionServer> RecognitionServers
        {
            get { return _recognitionServers; }
            set { _recognitionServers = value; }
        }

        /// <summary>
        /// Gets or the viewsTable
        /// </summary>
        public DataTable ViewTable
        {
            get
            {
                return _viewsTable;
            }
            set
            {
                _viewsTable = value;
            }
        }


        private bool _showOnAlert;

        public bool ShowOnAlert
        {
            get { return _showOnAlert; }
            set { _showOnAlert = value; }
        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ClientConfig()
        {
            RealtimeViewName = "";
            _viewsTable = CreateTable(true);
            _imageFolder = null;
            _showOnAlert = false;

            _recognitionServers = new List<RecognitionServer>();
        }

        /// <summary>
        /// Получает индекс канала по предустановкам, если не удалось, выводит на экран MessageBox
        /// </summary>
        /// <param name="eventId">Предустановка</param>
        /// <returns>-1 если не удалось</returns>
        private int GetChannelIndex(ulong eventId)
        {
            ChannelDescription channel = ChannelsRequester.GetChannel(eventId);
            if (channel == null)
            {
                ShowError("Канал не существует");
                return -1;
            }
            return channel.ch_id;
        }

        /// <summary>
        /// Получает индекс канала по названию, если не удалось, выводит на экран MessageBox
        /// </summary>
        /// <param name="channelName">Название канала</param>
        /// <returns>-1 если не удалось</returns>
        private int GetChannelIndex(string channelName)
        {
            // Takes the digits before the first dot as the channel number; for example
            // "3.Entrance" gives 3, and "Entrance" gives -1 after an error message.
            try
            {
                return Convert.ToInt32(channelName.Split('.')[0]);
            }
            catch (Exception)
            {
                ShowError("Канал не существует");
                return -1;
            }
        }

        /// <summary>
        /// Выводит сообщение об ошибке
        /// </summary>
        /// <param name="message">Сообщение</param>
        private void ShowError(string message)
        {
            MessageBox.Show(message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Соответствует коннор между каналом и видом
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public string GetCorrViewName(ulong eventId, string userName)
        {
            int channelIndex = GetChannelIndex(eventId);
            if (channelIndex == -1)
            {
                return null;
            }
            return GetCorrViewName(channelIndex, userName);
        }

        /// <summary>
        /// Соответствует коннор между каналом и видом
        /// </summary>
        /// <param name="channelIndex">Real channel index</param>
        /// <returns>Corr view name</returns>
        private string GetCorrViewName(int channelIndex, string userName)
        {
            lock (_syncTable)
            {
                // The first matching row wins; links are looked up by both channel and user.
                for (int i = 0; i < _viewsTable.Rows.Count; ++i)
                {
                    if ((int)_viewsTable.Rows[i][TEXT_CHANNEL] == channelIndex && (string)_viewsTable.Rows[i][TEXT_USER] == userName)
                    {
                        return (string)_viewsTable.Rows[i][TEXT_VIEW];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Добавить или перезаписать соответствие по названию канала
        /// </summary>
        /// <param name="channelName">Название канала</param>
        /// <param name="viewName">Название вида</param>
        /// <returns>TRUE если соответствие добавлено</returns>
        public bool AddCorrViewName(string channelName, string viewName, string userName)
        {
            int channelIndex = GetChannelIndex(channelName);
            if (channelIndex == -1)
            {
                return false;
            }

            AddCorrViewName(channelIndex, viewName, userName);
            return true;
        }

        /// <summary>
        /// Добавляет или перезаписывает соответствие 
        /// </summary>
        /// <param name="channelIndex">Индекс канала</param>
        /// <param name="viewName">Название вида</param>
        private void AddCorrViewName(int channelIndex, string viewName, string userName)
        {

            // The user's old link of this view is removed before adding the new one, so moving a
            // view to another channel leaves one row for it; other users' rows stay.
            DeleteViewCorr(viewName, userName);

            // Укажем новый вид
            lock (_syncTable)
            {
                for (int i = _viewsTable.Rows.Count - 1; i >= 0; --i)
                {
                    if ((int)_viewsTable.Rows[i][TEXT_CHANNEL] == channelIndex && (string)_viewsTable.Rows[i][TEXT_USER] == userName)
                    {
                        _viewsTable.Rows.RemoveAt(i);
                    }
                }
                // Values follow the column order channel, view, user.
                _viewsTable.Rows.Add(new object[] { channelIndex, viewName, userName });
            }
        }

        /// <summary>
        /// Removes only the first row with this view name, for any user.
        /// </summary>
        public void DeleteViewCorrByViewName(string viewName)
        {
            lock (_syncTable)
            {
                for (int i = 0; i < _viewsTable.Rows.Count; ++i)
                {
                    if ((string)_viewsTable.Rows[i][TEXT_VIEW] == viewName)  
                    {
                        _viewsTable.Rows.Remove(_viewsTable.Rows[i]);
                        // Stopping after the first removal avoids the index shift that Remove
                        // causes inside the loop.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Удаляет связь по предустановке
        /// </summary>
        /// <param name="channelIndex">Индекс канала</param>
        /// <param name="viewName">Название вида</param>
        private void DeleteViewCorr(int channelIndex, string viewName)
        {
            lock (_syncTable)
            {
                for (int i = 0; i < _viewsTable.Rows.Count; ++i)
                {
                    int ch = (int)_viewsTable.Rows[i][TEXT_CHANNEL];
                    string view = (string)_viewsTable.Rows[i][TEXT_VIEW];
                    if (ch == channelIndex && view == viewName)
                    {
                        _viewsTable.Rows.Remove(_viewsTable.Rows[i]);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first row matching both view and user.
        /// </summary>
        public void DeleteViewCorr(string view, string user)
        {
            lock (_syncTable)
            {
                for (int i = 0; i < _viewsTable.Rows.Count; ++i)
                {
                    string _view = (string)_viewsTable.Rows[i][TEXT_VIEW];
                    string _user = (string)_viewsTable.Rows[i][TEXT_USER];
                    if (_view == view && _user == user)
                    {
                        _viewsTable.Rows.Remove(_viewsTable.Rows[i]);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает таблицу соответствия канал-вид в виде читаемом человеком
        /// </summary>
        /// <returns></returns>
        public DataTable GetTable(string userName)
        {
            DataTable newTable = CreateTable(false);

            lock(_syncTable)
            {
                for (int i = 0; i < _viewsTable.Rows.Count; ++i)
                {
                    if ((string)_viewsTable.Rows[i][TEXT_USER] == userName)
                    {
                        // Channel names are looked up while the table lock is held.
                        string ch = ChannelsRequester.GetChannel((int)_viewsTable.Rows[i][TEXT_CHANNEL]).channelName;
                        string v = (string)_viewsTable.Rows[i][TEXT_VIEW];

                        newTable.Rows.Add(new object[] { ch, v, userName });
                    }
                }
            }
            return newTable;
        }

        /// <summary>
        /// Создаёт таблицу указанного формата
        /// </summary>
        /// <param name="internalTable"></param>
        /// <returns></returns>
        private static DataTable CreateTable(bool internalTable)
        {
            DataTable dataTable = new DataTable(TEXT_TABLE_NAME);
            if (internalTable)
            {
                dataTable.Columns.Add(TEXT_CHANNEL, typeof(int));
            }
            else
            {
                dataTable.Columns.Add(TEXT_CHANNEL, typeof(string));
            }
            dataTable.Columns.Add(TEXT_VIEW, typeof(string));
            dataTable.Columns.Add(TEXT_USER, typeof(string));
            
            return dataTable;
        }


        // Serialize hooks

        public ClientConfig(SerializationInfo info, StreamingContext context)
        {
            RealtimeViewName = info.GetString("realtimeViewName");
            _imageFolder = info.GetString("_imageFolder");
            _viewsTable = (DataTable)info.GetValue("viewsTable", typeof(DataTable));

            _showOnAlert = info.GetBoolean("showOnAlert");

            //Backward compatibility...
            if (typeof(string) == _viewsTable.Columns[TEXT_CHANNEL].DataType)
            {
                _viewsTable = CreateTable(true);
            }
        }

        /// <summary>
        /// The recognition server list is not written here.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("realtimeViewName", RealtimeViewName);
            info.AddValue("_imageFolder", _imageFolder);
            info.AddValue("viewsTable", _viewsTable);
            info.AddValue("showOnAlert", _showOnAlert);
        }
    }
}
