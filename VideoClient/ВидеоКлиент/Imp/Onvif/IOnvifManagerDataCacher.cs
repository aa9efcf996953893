namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// Keeps ONVIF manager state in the server's stored data so it does not have to be queried
    /// again.
    /// </summary>
    public interface IOnvifManagerDataCacher
    {
        IOnvifManager OnvifManager { get; set; }
        ПередатчикКомманды Transmitter { get; set; }
        /// <summary>
        /// Requires OnvifManager and Transmitter to be set before it is called.
        /// </summary>
        void InitializeOnvifCameraManagerBasedOnSavedData();

        /// <summary>
        /// Сохраняет данные о настройках Onvif-Камеры на сервере
        /// </summary>
        void SaveOnvifManagerToServer();

        void ClearOnvifCameraInfo();
    }
}
