using ВидеоКлиент.utils.Dialogs;
using CommonControls.Dialogs;
using Domination;
using Domination.Net;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Passes the storage delete command to the main form; the index rebuild opens its dialog beside the video.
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

        internal void ПостроитьОписание(Хранилище хранилище)
        {
            if (хранилище is Винт)
                ПостроитьОписаниеВинтаДиалог.Вызвать(хранилище, главнаяФорма, главнаяФорма);
            else
                ПостроитьОписаниеХранилищаДиалог.Вызвать(хранилище, главнаяФорма, главнаяФорма);
        }
    }
}
