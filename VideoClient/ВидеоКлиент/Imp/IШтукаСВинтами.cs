/*
 * Declares a disk-bearing device: media, a SATA flag and a disk info list. It has an extended-info
 * request that returns nothing, alongside events for media and Areca info. It also reports write
 * speed and hot-swap count, and sends a hot-exchange command by disk index and command code.
 */
using System.Collections.Generic;
using packetParser;
using vi;

namespace ВидеоКлиент.Imp
{
	public interface IШтукаСВинтами
	{
        string ToLongNameString();
        object Носители { get; }
        bool SATA { get; }
		IEnumerable<DiskInfo> DiskInfo { get; }
        bool ПоддерживаемРасширеннуюИнформацию { get; }
        void получитьРасширеннуюИнформацию();
		event Clients.RecieveDiskInfoHandler ПолучилиИнформациюОНосителях;
        event Clients.RecieveArecaInfoHandler ПолучилиИнформациюОбAreca;
        ВерсияСервера Версия { get; }
        ОтпалВинтListener ОтпалВинтListener { get; }
        int СкоростьЗаписиНаВинт { get; }
        int HotSwappedHddCount { get; }
        int CaseId { get; }
        int Storage_mptnum { get; }
        void HddHotExchange(int hddIndex, int cmd);
	}
}
