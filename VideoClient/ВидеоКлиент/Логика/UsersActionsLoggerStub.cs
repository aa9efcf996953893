/*
 * Implements the user-actions logger contract with empty bodies. Every login, logout, camera,
 * sound, view, player and export notification passed to it is discarded, and Dispose releases
 * nothing, so it can stand wherever an IUsersActionsLogger is required without recording anything.
 */
using System;
using System.Collections.Generic;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using vi;
namespace ВидеоКлиент.Логика
{
    public class UsersActionsLoggerStub : IUsersActionsLogger, IDisposable
    {
        #region IUsersActionsLogger members

        public void Login(string name)
        {
        }

        #endregion // IUsersActionsLogger members

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region Debug logger methods

        public void Logout()
        {
        }

        public void AddCam(IИсточникВидеоСигнала cam)
        {
        }

        public void RemoveCam(IИсточникВидеоСигнала cam)
        {
        }

        public void AddSound(IИсточникАудиоСигнала sound)
        {
        }

        public void RemoveSound(IИсточникАудиоСигнала sound)
        {
        }

        /// <summary>
        /// The camera list arrives as a delegate, and this empty body never invokes it, so callers
        /// incur no enumeration of cameras here.
        /// </summary>
        public void OpenView(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams)
        {
        }

        public void CloseView(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams)
        {
        }

        public void PlayerStart(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams, DateTime startTime,
            int direction)
        {
        }

        public void PlayerStop(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams, DateTime stopTime)
        {
        }

        public void PlayerExport(IEnumerable<IИсточникВидеоСигнала> cams,
            IEnumerable<IИсточникАудиоСигнала> sounds, DateTime begin, DateTime end,
            IEnumerable<Domination.Net.PathString> destinations)
        {
        }

        #endregion Debug logger methods
    }
}
