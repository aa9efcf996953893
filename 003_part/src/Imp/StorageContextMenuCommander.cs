using ВидеоКлиент.utils.Dialogs;
using CommonControls.Dialogs;
using Domination;
using Domination.Net;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Passes the storage delete command to the main form.
    /// </summary>
    public class StorageContextMenuCommander
    {
        private главнаяФорма главнаяФорма;

        public StorageContextMenuCommander(главнаяФорма главнаяФорма)
        {
            this.главнаяФорма = главнаяФорма;
        }

        internal void Удалить(Хранилище хранилище)
        {
            главнаяФорма.Хранилище_Удалить(хранилище);
        }
    }
}
