/*
 * Keeps one autoplay flag in step across the player panel, the player list and the player logic.
 * Start turns it on and subscribes to their events; Stop turns it off and unsubscribes, so the two
 * calls must be paired. While the flag is on, a new file or a ReadyToPlay event starts playback
 * through the panel's play button. If the panel is already playing, players are replayed with
 * direction 3 instead.
 */
using System;
using ВидеоКлиент.Views;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	public class AutoplayController
    {
		#region private fields
		ПанельПроигрывателя панельПроигрывателя;
		PlayerEventListener	playerList;
		ЛогикаПлеера логикаПлеера;
        bool _autoplay;
		#endregion
        #region internal properties
        bool autoplay
        {
            get { return _autoplay; }
            // Writing the property sets the same value on the list, panel, logic and local field
            // in one chained assignment.
            set { _autoplay = логикаПлеера.Autoplay = панельПроигрывателя.Autoplay = playerList.Autoplay = value; }
        }
        #endregion
        #region constructor
        public AutoplayController(ПанельПроигрывателя панельПроигрывателя, PlayerEventListener playerList, ЛогикаПлеера логикаПлеера)
		{
			this.панельПроигрывателя=панельПроигрывателя;
			this.playerList=playerList;
			this.логикаПлеера=логикаПлеера;
		}
		#endregion
		#region public members
		public void Start()
		{
			this.autoplay = true;

			playerList.ChangePlayDirection += new ChangePlayDirectionHandler(playerList_ChangePlayDirection);
			панельПроигрывателя.Stop += new ПанельПроигрывателя.StopHandler(панельПроигрывателя_Stop);
			панельПроигрывателя.Play += new EventHandler(панельПроигрывателя_Play);
			логикаПлеера.ReadyToPlay += new ЛогикаПлеера.ReadyToPlayHandler(логикаПлеера_ReadyToPlay);
		}
		public void Stop()
		{
			this.autoplay = false;
			 
			// Unsubscribing with new delegates works because delegates compare equal by target and
			// method.
			playerList.ChangePlayDirection -= new ChangePlayDirectionHandler(playerList_ChangePlayDirection);
			панельПроигрывателя.Stop -= new ПанельПроигрывателя.StopHandler(панельПроигрывателя_Stop);
			панельПроигрывателя.Play -= new EventHandler(панельПроигрывателя_Play);
			логикаПлеера.ReadyToPlay -= new ЛогикаПлеера.ReadyToPlayHandler(логикаПлеера_ReadyToPlay);
		}
		public void OnAddFile(object sender)
        {
			if (autoplay)
			{ 
				if (!панельПроигрывателя.IsPlaying)
				{
					панельПроигрывателя.PerformButtonPlayClick();
					playerList.синхронизироватьПлеера();
				}
				else if (playerList.Direction == 3)
					playerList.ReplayPlayers(3);		
			}
        }

		#endregion
		#region event handlers
		void playerList_ChangePlayDirection(int direction)
		{
		}
		void панельПроигрывателя_Play(object sender, EventArgs e)
		{
			this.autoplay = true;
		}
		/// <summary>
		/// Only a user-issued stop clears autoplay. Other stops keep it on, so the next added file
		/// or ReadyToPlay can restart playback.
		/// </summary>
		void панельПроигрывателя_Stop(object sender, bool isUserCommand)
		{
			if (isUserCommand)
				this.autoplay = false;
		}
		void логикаПлеера_ReadyToPlay(bool ready)
		{
			if (autoplay)
				if (!панельПроигрывателя.IsPlaying)
					панельПроигрывателя.PerformButtonPlayClick();
				else
					playerList.ReplayPlayers(3);		
        }
		#endregion
	}
}
