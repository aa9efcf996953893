/*
 * Merges the user lists of several servers into one view in which users with the same name are
 * grouped into one UserComposition. The grouped dictionary is rebuilt at construction and again
 * whenever a server reports a user change or disconnects. A disconnected server is unsubscribed
 * and removed from the list. Adding and removing users fans out to every server whose
 * МожемНастраивать is true. Access level and version report the minimum across the servers, and a
 * reader-writer lock guards the server list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using vi;

namespace ВидеоКлиент.Imp
{
    public class UsersComposition : IОбъектСПользователями, IОбъектСУровнемДоступа, IОбъектСМаркером
    {
        /// <summary>
        /// Guards the servers list; the write lock is taken only when a disconnected server is
        /// removed.
        /// </summary>
        private readonly NamedReaderWriterLock servers_SyncRoot = new NamedReaderWriterLock("UsersComposition.servers_SyncRoot", false);
        private IList<IОбъектСПользователями> servers;
        private Dictionary<string, UserComposition> usersDictonary;

        public UsersComposition(IEnumerable<IОбъектСПользователями> servers)
        {
            // An argument that is already an IList is kept as the same instance rather than
            // copied, so the later Remove changes the caller's list.
            IList<IОбъектСПользователями> servers_list = servers as IList<IОбъектСПользователями> ?? servers.ToList();
            this.servers = servers_list;
            usersDictonary = buildUsersList();
            ПолитикаБезопасности = new ПолитикаБезопасностиОбъекта(this, true, true, true, true);
            Права = new ДоступЗаглушка(this);
            using (ReadLock.Lock(servers_SyncRoot))
            {
                foreach (var server_val in servers_list)
                {
                    server_val.СерверОтключён += ServerOnСерверОтключён;
                    server_val.ИзменениеПользователей += ServerOnИзменениеПользователей;
                }
            }
        }

        /// <summary>
        /// Groups users by Имя. A name whose entry count reaches the server count is marked
        /// "Совпадающие", and any other name "Различающиеся". With 3 servers, a name found on all 3
        /// is Совпадающие, and one found on 2 is Различающиеся. Entries are counted, not servers,
        /// so a name listed twice on one server counts twice.
        /// </summary>
        private Dictionary<string, UserComposition> buildUsersList()
        {
            var danglingUserComposition = new Dictionary<string, UserComposition>();
            using (ReadLock.Lock(servers_SyncRoot))
            {
                foreach (var user in servers.SelectMany(server => server.Пользователи))
                {
                    UserComposition userComposition;
                    if (!danglingUserComposition.TryGetValue(user.Имя, out userComposition))
                    {
                        userComposition = new UserComposition(user.Имя);
                        danglingUserComposition[user.Имя] = userComposition;
                    }
                    userComposition.Add(user);
                }
                foreach (UserComposition userComposition in danglingUserComposition.Values)
                {
                    if (userComposition.Count >= servers.Count)
                        userComposition.Category = "Совпадающие";
                    else
                        userComposition.Category = "Различающиеся";
                }
            }
            // Reorders the entries so that all names of one category are added one after another,
            // with categories in order of first appearance.
            return danglingUserComposition.
                GroupBy(pair => pair.Value.Category).
                SelectMany(group => group).
                ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        public void Dispose()
        {
            using (ReadLock.Lock(servers_SyncRoot))
            {
                foreach (var server_val in servers)
                {
                    server_val.СерверОтключён -= ServerOnСерверОтключён;
                    server_val.ИзменениеПользователей -= ServerOnИзменениеПользователей;
                }
            }
        }

        public int Уровень_доступа
        {
            get
            {
                using (ReadLock.Lock(servers_SyncRoot))
                {
                    // The lowest access level among the current servers.
                    return servers.Min(server => server.Уровень_доступа);
                }
            }
        }
        public IДоступ Права { get; private set; }

        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get; private set; }
        /// <summary>
        /// The composite always reports itself as connectable, configurable, playable and
        /// controllable. The fan-out methods below filter individual servers by МожемНастраивать.
        /// </summary>
        public bool МожемПодключиться
        {
            get
            {
                return true;
            }
        }
        public bool МожемНастраивать
        {
            get
            {
                return true;
            }
        }
        public bool МожемВоспроизводить
        {
            get
            {
                return true;
            }
        }
        public bool МожемУправлять
        {
            get
            {
                return true;
            }
        }
        public МаркерИсточника Маркер { get { return МаркерИсточника.Empty; } }

        public event IСерверПлеераHandler СерверОтключён;

        /// <summary>
        /// Detaches both handlers from the sender, removes it under the write lock, rebuilds the
        /// users, then forwards the event. The sender must also be an IОбъектСПользователями, or
        /// the cast throws.
        /// </summary>
        private void ServerOnСерверОтключён(IСерверПлеера sender)
        {
            sender.СерверОтключён -= ServerOnСерверОтключён;
            ((IОбъектСПользователями)sender).ИзменениеПользователей -= ServerOnИзменениеПользователей;
            using (WriteLock.Lock(servers_SyncRoot))
            {
                servers.Remove((IОбъектСПользователями)sender);
            }
            // The rebuild runs after the write lock is released; buildUsersList takes its own read
            // lock.
            usersDictonary = buildUsersList();
            if (СерверОтключён != null)
                СерверОтключён(sender);
        }


        /// <summary>
        /// Represents one user name across all servers. Every setter writes to every member,
        /// getters return the minimum value, and reading Пароль gives an empty string.
        /// </summary>
        public class UserComposition : IПользователь
        {
            public string Имя { get; private set; }
            public string Пароль { get { return string.Empty; } set { users.ForEach(user => user.Пароль = value); } }
            public int Уровень_доступа
            {
                get { return users.Min(user => user.Уровень_доступа); }
                set { users.ForEach(user => user.Уровень_доступа = value); }
            }
            public int TxLimit
            {
                get { return users.Min(user => user.TxLimit); }
                set { users.ForEach(user => user.TxLimit = value); }
            }
            public utils.NetworkAdaptersRestriction NetworkAdaptersRestriction
            {
                get { return users.Min(user => user.NetworkAdaptersRestriction); }
                set { users.ForEach(user => user.NetworkAdaptersRestriction = value); }
            }
            public string Category { get; set; }
            public bool LevelsAreEquvalent { get; private set; }
            private List<IПользователь> users;

            public int Count
            {
                get
                {
                    return users.Count;
                }
            }

            public UserComposition(string name)
            {
                Имя = name;
                users = new List<IПользователь>();
            }

            public void Add(IПользователь user)
            {
                users.Add(user);
                // Compares every entry with the newest one: levels 2 and 2 give true, and adding a
                // 3 makes it false.
                LevelsAreEquvalent = users.All(_user => _user.Уровень_доступа == user.Уровень_доступа);
            }

            public override string ToString()
            {
                return Имя;
            }
        }

        public event IОбъектСПользователямиHandler ИзменениеПользователей;

        /// <summary>
        /// The merged dictionary is not updated here; it changes only when the
        /// ИзменениеПользователей handler rebuilds it.
        /// </summary>
        public void добавитьПользователя(string Имя, string Пароль, int уровеньДоступа)
        {
            using (ReadLock.Lock(servers_SyncRoot))
            {
                foreach (var server_ in servers.Where(server => server.МожемНастраивать))
                {
                    server_.добавитьПользователя(Имя, Пароль, уровеньДоступа);
                }
            }
        }

        /// <summary>
        /// Returns the values of the dictionary current at the call. A later rebuild replaces the
        /// whole dictionary, so a caller keeps the old view.
        /// </summary>
        public IEnumerable<IПользователь> Пользователи
        {
            get
            {
                return usersDictonary.Values;
            }

        }

        public void удалитьПользователя(string userName)
        {
            using (ReadLock.Lock(servers_SyncRoot))
            {
                foreach (var server_ in servers.Where(server => server.МожемНастраивать))
                {
                    server_.удалитьПользователя(userName);
                }
            }
        }

        public void CheckForRebootToAvoidRemovedUserBug()
        {
            using (ReadLock.Lock(servers_SyncRoot))
            {
                foreach (var server_ in servers.Where(server => server.МожемНастраивать))
                {
                    server_.CheckForRebootToAvoidRemovedUserBug();
                }
            }
        }

        /// <summary>
        /// Rebuilds the merged users first, so subscribers see the new list, then forwards the
        /// original sender.
        /// </summary>
        private void ServerOnИзменениеПользователей(IОбъектСПользователями sender)
        {
            usersDictonary = buildUsersList();
            if (ИзменениеПользователей != null)
                ИзменениеПользователей(sender);
        }

        public override string ToString()
        {
            using (ReadLock.Lock(servers_SyncRoot))
            {
                // Joins the server names with ", " and trims the trailing separator, giving for
                // example "A, B". TrimEnd also strips commas or spaces that end the last server's
                // own text.
                return servers.Aggregate(new StringBuilder(), (sb, server) => sb.Append(server.ToString()).Append(", ")).ToString().TrimEnd(',',' ');
            }
        }

        public string ToLongNameString()
        {
            using (ReadLock.Lock(servers_SyncRoot))
            {
                return servers.Aggregate(new StringBuilder(), (sb, server) => sb.Append(server.ToLongNameString()).Append(", ")).ToString().TrimEnd(',', ' ');
            }
        }

        public string Login { get { return string.Empty; } }
        public ВерсияСервера Версия
        {
            get
            {
                using (ReadLock.Lock(servers_SyncRoot))
                {
                    // The lowest ВерсияСервера among the current servers.
                    return servers.Min(s => s.Версия);
                }
            }
        }
    }
}
