/*
 * Routes the audio device's context menu commands. Removal and output go to the main form's
 * command handlers, with the device as sender and empty event arguments, and renaming goes to the
 * callback given at construction.
 */
using System;
using CommonControls.Dialogs;

namespace ВидеоКлиент.Imp
{
    public class SoundContextMenuCommander
    {
        private главнаяФорма главнаяФорма;
        private Action<IОбъектВДереве> renameAction;

        public SoundContextMenuCommander(главнаяФорма главнаяФорма, Action<IОбъектВДереве> renameAction)
        {
            this.главнаяФорма = главнаяФорма;
            this.renameAction = renameAction;
        }

        public void Убрать(IАудиоустройство аудиовход)
        {
            главнаяФорма.комманда_Звук_Убрать(аудиовход, EventArgs.Empty);
        }

        public void Выводить(IАудиоустройство аудиовход)
        {
            главнаяФорма.комманда_Звук_Выводить(аудиовход, EventArgs.Empty);
        }

        public void Переименовать(IОбъектВДереве аудиовход)
        {
            renameAction(аудиовход);
        }
    }
}
