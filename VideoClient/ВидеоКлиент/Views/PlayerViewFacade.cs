/*
 * Presents a player panel and a player event listener to callers as one IPlayerView. Stopping,
 * rewinding and reading the current time go to the listener, with DateTime values converted to and
 * from time indexes by ВремяConverter. Date-change subscriptions are passed straight to the
 * panel's calendar.
 */
using System;

namespace ВидеоКлиент.Views
{
    class PlayerViewFacade : ViewFacadeBase, CommonControls.Interfaces.IPlayerView
    {
        #region fields
        readonly Imp.PlayerEventListener players;
        readonly ПанельПроигрывателя playerPanel;
        #endregion
        public PlayerViewFacade(Imp.PlayerEventListener players, ПанельПроигрывателя playerPanel)
        {
            this.players = players;
            this.playerPanel = playerPanel;
        }
        #region interface
        public void StopPlayer()
        {
            players.Play(0);
        }        
        public void Rewind(DateTime position)
        {
            players.Rewind(utils.Convertors.ВремяConverter.time2timeIndex(position));
        }
        public void Play()
        {
            // When the panel is not playing, playback starts through the panel's play button.
            // Otherwise the listener's Play is called with 3.
            if (!playerPanel.IsPlaying)
                playerPanel.PerformButtonPlayClick();
            else 
                players.Play(3);
        }
        public DateTime Now
        {
            get
            {
				DateTime dateTime = utils.Convertors.ВремяConverter.timeIndex2time(players.PlayTime);
				return dateTime;
            }
        }        
        /// <summary>
        /// Handlers are stored on the calendar's ВыборДня event. This facade keeps no list of its
        /// own.
        /// </summary>
        public event CommonControls.Interfaces.ВыборДняHandler DateChanged
        {
            add
            {
                playerPanel.Календарь.ВыборДня += value;
            }
            remove
            {
                playerPanel.Календарь.ВыборДня -= value;
            }
        }
        #endregion
    }
}
