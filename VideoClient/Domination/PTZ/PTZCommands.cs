/*
 * Numbers PTZ command kinds with fixed values; Unknow is zero, so an unset value reads as Unknow.
 */
namespace Domination.PTZ
{
  public enum PTZCommands
  {
    Unknow = 0,
    Pantilt = 1,
    Zoom = 2,
    Focus = 3,
    Preset = 4,
    AutoPan = 5,
    Home = 6,
    Menu = 7,
    SetHome = 8,
    SetHomeEnabled = 9,
    SetHomeWait = 10,
    Unsafe = 11
  }
}
