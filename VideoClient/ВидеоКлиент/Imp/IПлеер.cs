/*
 * Declares the player, which combines playback, output and time services with a player server. It
 * reports whether nothing, video or audio is subscribed and announces position changes.
 */
using Clients;
using vi;

namespace ВидеоКлиент.Imp
{
   public interface IПлеер : IPlayer, IOutputManager, ITimeService, IСерверПлеера
    {
       bool НиНаЧтоНеПодписаны();
       bool НеПодписаныНаВидео();
       bool НеПодписаныНаАудио();
       void сменаПозиции(System.DateTime time);
       event СменаПозицииHandler СменаПозиции;
        NamedObject SyncRoot { get; }
        IPlayer _Player { get; }
    }
}
