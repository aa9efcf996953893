using System;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Passes camera context-menu commands to the main form, with the camera as the sender (the
    /// video counterpart of SoundContextMenuCommander).
    /// </summary>
    public class VideoContextMenuCommander
    {
        private главнаяФорма главнаяФорма;
        private Action<IОбъектВДереве> renameAction;

        public VideoContextMenuCommander(главнаяФорма главнаяФорма, Action<IОбъектВДереве> renameAction)
        {
            this.главнаяФорма = главнаяФорма;
            this.renameAction = renameAction;
        }

        public void Выводить(IВидеовход камера)
        {
            главнаяФорма.комманда_Видео_Выводить(камера, EventArgs.Empty);
        }

        public void Переименовать(IОбъектВДереве камера)
        {
            renameAction(камера);
        }
    }
}
