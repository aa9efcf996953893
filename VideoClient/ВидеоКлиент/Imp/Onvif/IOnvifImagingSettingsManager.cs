/*
 * Contract for camera imaging and focus: the Fill methods load settings and move options, the move
 * methods take a float speed, and SaveCameraSettingsAsync writes settings back.
 */
using System.Threading.Tasks;
using Domination.PTZ;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IOnvifImagingSettingsManager
    {
        Task FillImagingSettingsAsync();
        Task FillImagingOptionsAsync();
        bool ReadyToMoveFocus { get; }
        Task FillMoveOptionsAsync();
        Task ContinuousMoveAsync(float скорость);
        Task RelativeMoveAsync(float скорость);
        Task StopAsync();
        Task SaveCameraSettingsAsync();
        Task ExecuteAsync(PTZCommand cmd);
        bool CanEditImagingSettings { get; set; }
    }
}
