/*
 * COM interfaces for archive playback in four versions, each extending the previous one. They
 * cover play and stop, the time range, day and record listings requested per host, frame and time
 * stepping, and speed. Each version repeats its base members with new, since COM interop leaves
 * inherited members out of an exported interface; this lets a client holding only IPlayController4
 * reach every member. GetDaysList and GetDayRecordsList return only a status, and the lists are
 * delivered through DaysListRecieved and DayRecordsListRecieved, matching callbacks in
 * IPlayerEvents2 and IPlayerEvents3.
 */
using System.Runtime.InteropServices;

namespace Domination
{
    #region IPlayController

    [GuidAttribute("35335C71-502B-4252-B675-D21A82FBF037"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IPlayController
    {
        long PlayTime { get; set; }

        void play();

        void playBack();

        void stop();

        long BeginTime { get; }

        long EndTime { get; }

        long BeginDate { get; }

        long EndDate { get; }

        event PlayerStoppedHandler PlayerStopped;
    }

    /// <summary>
    /// Adds the mode, time and listing events and the two listing requests; the members above
    /// repeat IPlayController.
    /// </summary>
    [GuidAttribute("753DFCC9-50E9-436f-AF91-82F6A73F8438"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IPlayController2 : IPlayController
    {
        new long PlayTime { get; set; }

        new void play();

        new void playBack();

        new void stop();

        new long BeginTime { get; }

        new long EndTime { get; }

        new long BeginDate { get; }

        new long EndDate { get; }

        new event PlayerStoppedHandler PlayerStopped;

        event PlayModeChagedHandler PlayModeChaged;

        event PlayTimeChagedHandler PlayTimeChaged;

        event DaysListRecievedHandler DaysListRecieved;

        event DayRecordsListRecievedHandler DayRecordsListRecieved;

        ErrorCodes GetDaysList(HOST host);

        /// <summary>
        /// The day argument is a long, the same type as the entries of the daysList array delivered
        /// by DaysListRecieved.
        /// </summary>
        ErrorCodes GetDayRecordsList(HOST host, long day);
    }

    /// <summary>
    /// Adds the frame and time stepping methods, their two setters, and a ReadyToPlay event whose
    /// bool matches the callback in IPlayerEvents3.
    /// </summary>
    [GuidAttribute("2CCDB52E-9D8A-44d8-AFCC-B3359E7E15FC"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IPlayController3 : IPlayController2
    {
        new long PlayTime { get; set; }

        new void play();

        new void playBack();

        new void stop();

        new long BeginTime { get; }

        new long EndTime { get; }

        new long BeginDate { get; }

        new long EndDate { get; }

        new event PlayerStoppedHandler PlayerStopped;

        new event PlayModeChagedHandler PlayModeChaged;

        new event PlayTimeChagedHandler PlayTimeChaged;

        new event DaysListRecievedHandler DaysListRecieved;

        new event DayRecordsListRecievedHandler DayRecordsListRecieved;

        new ErrorCodes GetDaysList(HOST host);

        new ErrorCodes GetDayRecordsList(HOST host, long day);

        void setSkipFrame(int skipFrames);

        void setSkipTime(int skipTime);

        void playFrameForward();

        void playFrameBackward();

        void playTimeForward();

        void playTimeBackward();

        event ReadyToPlayHandler ReadyToPlay;
    }

    /// <summary>
    /// Only PlaySpeed is new here; every other member repeats IPlayController3, so the version-4
    /// COM interface is complete on its own.
    /// </summary>
    [GuidAttribute("D634F587-B076-46a5-9633-3E4EF303BAE1"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IPlayController4 : IPlayController3
    {
        new long PlayTime { get; set; }

        new void play();

        new void playBack();

        new void stop();

        new long BeginTime { get; }

        new long EndTime { get; }

        new long BeginDate { get; }

        new long EndDate { get; }

        new event PlayerStoppedHandler PlayerStopped;

        new event PlayModeChagedHandler PlayModeChaged;

        new event PlayTimeChagedHandler PlayTimeChaged;

        new event DaysListRecievedHandler DaysListRecieved;

        new event DayRecordsListRecievedHandler DayRecordsListRecieved;

        new ErrorCodes GetDaysList(HOST host);

        new ErrorCodes GetDayRecordsList(HOST host, long day);

        new void setSkipFrame(int skipFrames);

        new void setSkipTime(int skipTime);

        new void playFrameForward();

        new void playFrameBackward();

        new void playTimeForward();

        new void playTimeBackward();

        new event ReadyToPlayHandler ReadyToPlay;

        int PlaySpeed { get; set; }
    }

    #endregion

    #region IPlayerEvents

    /// <summary>
    /// Oldest playback callback interface; its single method matches the PlayerStopped event by
    /// name.
    /// </summary>
    [GuidAttribute("B68CEF29-3D31-45cb-9C05-23C59E823216"),
    ComVisibleAttribute(true)]
    public interface IPlayerEvents
    {
        void PlayerStopped();
    }

    /// <summary>
    /// Redeclares PlayerStopped and adds callbacks for mode, time and list changes; each list
    /// callback carries the HOST it belongs to.
    /// </summary>
    [GuidAttribute("F7B3F0AC-CC9E-46ef-9568-C21F59CF0719"),
    ComVisibleAttribute(true)]
    public interface IPlayerEvents2 : IPlayerEvents
    {
        new void PlayerStopped();

        void PlayModeChaged(PlayMode playMode);

        void PlayTimeChaged(long time);

        void DaysListRecieved(HOST host, long[] daysList);

        void DayRecordsListRecieved(HOST host, long[] dayRecordsList);
    }

    /// <summary>
    /// Derives from IPlayerEvents, not IPlayerEvents2, and repeats the version-2 callbacks before
    /// adding ReadyToPlay. A sink implementing it therefore does not implement IPlayerEvents2.
    /// </summary>
    [GuidAttribute("B54A808B-2082-4C95-ACDF-B22D399463B1"),
    ComVisibleAttribute(true)]
    public interface IPlayerEvents3 : IPlayerEvents
    {
        new void PlayerStopped();

        /// <summary>
        /// These callbacks carry no new modifier because the base IPlayerEvents does not declare
        /// them.
        /// </summary>
        void PlayModeChaged(PlayMode playMode);

        void PlayTimeChaged(long time);

        void DaysListRecieved(HOST host, long[] daysList);

        void DayRecordsListRecieved(HOST host, long[] dayRecordsList);

        void ReadyToPlay(bool ready);
    }

    #endregion
}
