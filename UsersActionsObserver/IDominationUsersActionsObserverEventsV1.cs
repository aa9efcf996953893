/*
 * Defines the COM-visible event interface, which has one callback per user action and takes the
 * acting UserInfo first in each. It also defines a matching .NET delegate type for every callback.
 * The callbacks mirror the one-way operations of IUsersActionsObserver one for one, adding an On
 * prefix, so the argument lists line up exactly with that service contract.
 */
using System;
using System.Runtime.InteropServices;

namespace UsersActionsObserver
{
    [Guid("167B3E05-605F-4FF2-BCA3-F695EB124A4E")]
    [ComVisible(true)]
    public interface IDominationUsersActionsObserverEventsV1
    {
        void OnKeepAliveSignal(UserInfo user);

        /// <summary>
        /// The interval is a UInt32, so it cannot be negative, though the type does not rule out
        /// zero.
        /// </summary>
        void OnLogin(UserInfo user, UInt32 keepAliveSignalIntervalSeconds);

        void OnLogout(UserInfo user);

        void OnAddCam(UserInfo user, CamInfo cam);

        void OnRemoveCam(UserInfo user, CamInfo cam);

        void OnAddSound(UserInfo user, SoundInfo sound);

        void OnRemoveSound(UserInfo user, SoundInfo sound);

        void OnOpenView(UserInfo user, ViewInfo view);

        void OnCloseView(UserInfo user, ViewInfo view);

        void OnPlayerStart(UserInfo user, ViewInfo view, DateTime startTime, PlayerDirection direction);

        void OnPlayerStop(UserInfo user, ViewInfo view, DateTime stopTime);

        /// <summary>
        /// destinations is marshalled to COM as a SAFEARRAY of BSTR, so a COM client sees a string
        /// array. The PlayerExportHandler delegate carries the same attribute, so its signature
        /// stays identical.
        /// </summary>
        void OnPlayerExport(UserInfo user, CamInfo[] cams, SoundInfo[] sounds, DateTime begin, DateTime end, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]string[] destinations);
    }

    public delegate void KeepAliveSignalHandler(UserInfo user);
    public delegate void LoginHandler(UserInfo user, UInt32 keepAliveSignalIntervalSeconds);
    public delegate void LogoutHandler(UserInfo user);
    public delegate void AddCamHandler(UserInfo user, CamInfo cam);
    public delegate void RemoveCamHandler(UserInfo user, CamInfo cam);
    public delegate void AddSoundHandler(UserInfo user, SoundInfo sound);
    public delegate void RemoveSoundHandler(UserInfo user, SoundInfo sound);
    public delegate void OpenViewHandler(UserInfo user, ViewInfo view);
    public delegate void CloseViewHandler(UserInfo user, ViewInfo view);
    public delegate void PlayerStartHandler(UserInfo user, ViewInfo view, DateTime startTime, PlayerDirection direction);
    public delegate void PlayerStopHandler(UserInfo user, ViewInfo view, DateTime stopTime);
    public delegate void PlayerExportHandler(UserInfo user, CamInfo[] cams, SoundInfo[] sounds, DateTime begin, DateTime end, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]string[] destinations);
}
