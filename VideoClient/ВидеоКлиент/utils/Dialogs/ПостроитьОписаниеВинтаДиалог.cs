using CommonControls.Dialogs;
using commonUtils;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика.ПодключениеВинта;
using Domination.Net;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Класс для работы с диалогом построения описания винта.
	/// </summary>
	public class ПостроитьОписаниеВинтаДиалог : ПостроитьОписаниеДиалог
	{
		/// <summary>
		/// Конструктор-инициализатор.
		/// </summary>
        public ПостроитьОписаниеВинтаДиалог(Хранилище хранилище, vi.ILogSystem logSystem, IДиалогManager диалогManager)
			: base(хранилище, logSystem, диалогManager)
		{
		}

		/// <summary>
		/// Метод для создания механизма для отображения данных в 3Д-окне.
		/// Логика выделена в отдельный класс и может меняться в зависимости от задачи.
		/// </summary>
		/// <param name="диалог">Родительский диалог.</param>
		/// <param name="logSystem">Лог системы.</param>
		/// <param name="path">Путь к каталогу с конфигурациями моделей.</param>
		/// <returns>Класс для работы с 3Д-окном.</returns>
		protected override МеханизмПостроенияОписания new_МеханизмПостроенияОписания(ПостроитьОписаниеДиалог диалог, vi.ILogSystem logSystem, PathString path)
		{
			// The screw-specific mechanism is built from this dialog's storage, so the 3D preview
			// works on the same data the dialog exchanges with its caller.
			return new МеханизмПостроенияОписанияВинта(диалог, logSystem, хранилище);
		}

		/// <summary>
		/// Статическая функция-обертка для запуска диалога
		/// </summary>
        /// <param name="хранилище">Хранилище для обмена данными.</param>
        /// <param name="logSystem">System логгирования.</param>
		/// <param name="диалогManager">Менеджер диалогов для помещения диалога в какое-нибудь окно для создания модальности.</param>
		public static void Вызвать(Хранилище хранилище, vi.ILogSystem logSystem, IДиалогManager диалогManager)
		{
			var diag = new ПостроитьОписаниеВинтаДиалог(хранилище, logSystem, диалогManager);
			// The manager is also kept in Tag, so code that holds only the dialog can reach the
			// manager that shows it.
			diag.Tag = диалогManager;
			// The dialog is shown in the side panel rather than a separate window.
			диалогManager.показатьДиалогСбоку(diag, (s, m) =>
			{
				// When the dialog finishes, the side panel is closed through the manager passed to
				// the callback.
				m.закрытьДиалогСбоку();
			});
		}
	}
}
