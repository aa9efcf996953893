using System;
using Clients;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI;

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Gives each object that appears in the tree the commands of its context menu (servers,
    /// unconnected servers, cameras, sounds, journals, storages): the objects build their menus from them.
    /// </summary>
    public class ContextMenuCommandersPresenter : IPresenter
    {
        private readonly главнаяФорма форма;
        private readonly Func<ДиспетчерСерверов> диспетчерСерверов;
        private readonly Func<TProject> проект;
        private readonly СистемныеОбъекты системныеОбъекты;
        private readonly Action<IОбъектВДереве> переименовать;
        private readonly Func<IUDPClient> udpClient;
        private ServerContextMenuCommander сервер;
        private НеподключённыйСерверContextMenuCommander неподключённыйСервер;
        private VideoContextMenuCommander видео;
        private SoundContextMenuCommander звук;
        private JournalContextMenuCommander журнал;
        private StorageContextMenuCommander хранилище;

        /// <param name="диспетчерСерверов">the dispatcher, made after the presenters</param>
        public ContextMenuCommandersPresenter(главнаяФорма форма, Func<ДиспетчерСерверов> диспетчерСерверов, Func<TProject> проект,
            СистемныеОбъекты системныеОбъекты, Action<IОбъектВДереве> переименовать, Func<IUDPClient> udpClient)
        {
            this.форма = форма;
            this.диспетчерСерверов = диспетчерСерверов;
            this.проект = проект;
            this.системныеОбъекты = системныеОбъекты;
            this.переименовать = переименовать;
            this.udpClient = udpClient;
        }

        /// <summary>The commanders are made when the first object shows (the dispatcher exists then).</summary>
        private void создатьКоммандеры()
        {
            if (сервер != null)
                return;
            сервер = new ServerContextMenuCommander(диспетчерСерверов(), проект(), переименовать, форма);
            неподключённыйСервер = new НеподключённыйСерверContextMenuCommander(диспетчерСерверов(), системныеОбъекты, форма, udpClient);
            видео = new VideoContextMenuCommander(форма, переименовать);
            звук = new SoundContextMenuCommander(форма, переименовать);
            журнал = new JournalContextMenuCommander(форма);
            хранилище = new StorageContextMenuCommander(форма);
        }

        public void создатьОтображение(IОбъектВДереве объект)
        {
            назначитьКоммандер(объект);
        }

        /// <summary>
        /// Also called when an object is added or refreshed: a connected server takes over the node of
        /// the unconnected entry (забратьОтображение) without a создатьОтображение of its own.
        /// </summary>
        private void назначитьКоммандер(IОбъектВДереве объект)
        {
            if (объект == null)
                return;
            создатьКоммандеры();
            if (объект is Сервер с && с.ContextMenuCommander == null)
                с.ContextMenuCommander = сервер;
            else if (объект is НеподключённыйСервер н && н.ContextMenuCommander == null)
                н.ContextMenuCommander = неподключённыйСервер;
            else if (объект is IВидеовход камера && камера.ContextMenuCommander == null)
                камера.ContextMenuCommander = видео;
            else if (объект is IАудиоустройство аудио && аудио.ContextMenuCommander == null)
                аудио.ContextMenuCommander = звук;
            else if (объект is IЖурнал ж && ж.ContextMenuCommander == null)
                ж.ContextMenuCommander = журнал;
            else if (объект is Хранилище х && х.ContextMenuCommander == null)
                х.ContextMenuCommander = хранилище;
        }

        public void ИзменениеСвойствОбъекта(IОбъектВДереве sender, string свойство)
        {
            назначитьКоммандер(sender);
        }

        public void убратьОтображение(IОбъектВДереве объект)
        {
        }

        public void EnsureVisible(IОбъектВДереве объект)
        {
        }

        public void добавитьОбъектВДерево(IОбъектВДереве parent, IОбъектВДереве объект)
        {
            назначитьКоммандер(объект);
        }
    }
}
