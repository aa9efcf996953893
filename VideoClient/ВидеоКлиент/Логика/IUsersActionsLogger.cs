/*
 * Records user actions: login and logout, adding and removing video and audio sources, opening and
 * closing views, starting and stopping the player, and exporting footage with its time range and
 * destinations.
 */
using System;
using System.Collections.Generic;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	public interface IUsersActionsLogger
	{
		void Login(string name);

		void Logout();

		void AddCam(IИсточникВидеоСигнала cam);

		void RemoveCam(IИсточникВидеоСигнала cam);

		void AddSound(IИсточникАудиоСигнала sound);

		void RemoveSound(IИсточникАудиоСигнала sound);

		/// <summary>
		/// Cameras arrive as a factory, so the list is built only if and when the implementation
		/// invokes it.
		/// </summary>
		void OpenView(vi.ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams);

		void CloseView(vi.ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams);

		void PlayerStart(vi.ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams, DateTime startTime, int direction);

		void PlayerStop(vi.ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams, DateTime stopTime);

		void PlayerExport(IEnumerable<IИсточникВидеоСигнала> cams, IEnumerable<IИсточникАудиоСигнала> sounds, DateTime begin, DateTime end, IEnumerable<Domination.Net.PathString> destinations);
	}
}
