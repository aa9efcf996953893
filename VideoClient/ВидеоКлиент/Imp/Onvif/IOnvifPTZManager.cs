using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Domination.PTZ;

namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// PTZ control; check ReadyToExecutePTZCommand before sending commands.
    /// </summary>
    public interface IOnvifPTZManager
    {
        bool ReadyToExecutePTZCommand { get; }
        Task FillPTZNodesAsync();
        Task ExecuteAsync(PTZCommand cmd);
        /// <summary>
        /// Выполняет позицианирование камеры по ранее сохраненным координатам
        /// </summary>
        /// <param name="presetToken">Токен предустановки</param>
        /// <returns></returns>
        Task GoToPresetAsync(string presetToken);
        /// <summary>
        /// Выполняет позиционирование камеры по координатам, установленным по умолчанию
        /// </summary>
        /// <returns></returns>
        Task GoToHomePositionAsync();

        /// <summary>
        /// Устанавливает домашнюю позицию - текущее положение камеры
        /// </summary>
        /// <returns></returns>
        Task SetHomePositionAsync();
        /// <summary>
        /// presetToken must be a token returned by GetPresetsAsync or AddPresetAsync.
        /// </summary>
        Task RemovePresetAsync(string presetToken);
        /// <summary>
        /// Добавляет текущую позицию камеры в набор предустойновок
        /// </summary>
        /// <param name="presetName">Имя предустановки</param>
        /// <returns></returns>
        Task<string> AddPresetAsync(string presetName);
        /// <summary>
        /// Переопределение предустановки
        /// </summary>
        /// <param name="presetToken"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        Task<string> OverridePresetAsync(string presetToken, string name);

        /// <summary>
        /// Возвращает текущую коллекцию векторов предустановок камеры
        /// </summary>
        /// <param name="useCache">Использовать кеширование</param>
        /// <param name="cancellationToken">Отмена получения</param>
        /// <returns></returns>
        Task<ICollection<OnvifPTZPreset>> GetPresetsAsync(bool useCache, CancellationToken cancellationToken);
    }
}
