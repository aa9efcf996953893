using System;

namespace ВидеоКлиент.utils.Convertors
{
	/// <summary>
	/// Виды прав доступа
	/// </summary>
	[Flags]
	public enum ВидыПрав
	{
        /// <summary>
        /// Flags: rights combine bitwise, so new rights need unused powers of two.
        /// </summary>
        Никакие = 0, // нет дополнительных прав
		/// <summary>
		/// Возможно подключение к серверу
		/// </summary>
        Подключение = 1, 
		/// <summary>
		/// Возможна настройка объектов на сервере
		/// </summary>
        Настройка = 2, 
		/// <summary>
		/// Возможно воспроизведение архива
		/// </summary>
        Воспр_Архива = 4,
		/// <summary>
		/// Возможно управление устройствами
		/// </summary>
        Управление = 8, 
		/// <summary>
		/// Возможно открытие диалога сохранения/Изменение параметров ADMS
		/// </summary>
        Проект = 16
	}	
}
