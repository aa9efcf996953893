/*
 * Declares contracts for hardware objects and how they nest: an IГруппаКонтроллёров maps an int
 * адрес to an IКонтроллёр, and the IВэрс kind of controller hands out IШлейф items both through
 * its own int indexer and through an array of IГруппаШлейфов collections, each of which again maps
 * an int index to an IШлейф while every IШлейф refers back to its group. IАдам controllers expose
 * input and output IPins instead, and IГруппаКонтактов gathers IКонтакт items beside a UInt32
 * mask. Every property here is read-only except the three IЗаглушка properties.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using HWControllers;

namespace ВидеоКлиент.Imp.Hardware
{
    public interface IВэрс : IКонтроллёр
    {
        IШлейф this[int index] { get; }
        IГруппаШлейфов[] ГруппаШлейфов { get; }
    }

    public interface IРасширеннаяЗаглушка : IЗаглушка
    {
        int Адрес { get; }
    }

    public interface IГруппаШлейфовИлиPins
    {
        int defaultNumPins { get; }
    }

    public interface IШлейф : IРасширенныйИсточникСигнала, IОбъектСОповещением, IОбъектСУровенемТревоги, IОбъектВДереве, System.IDisposable
    {
        IIODevices IODevices { get; }
        /// <summary>
        /// Returns the concrete ШлейфЗаглушка class rather than an interface, so every
        /// implementation is tied to that type; IКонтроллёр.создатьЗаглушку does the same with
        /// КонтролёрЗаглушка.
        /// </summary>
        ШлейфЗаглушка создатьЗаглушку();
        IГруппаШлейфов ГруппаШлейфов { get; }
        SVersShlafe Состояние { get; }
    }

    public interface IГруппаШлейфов : System.Collections.ICollection, System.IDisposable, IРасширенныйИсточникСигнала, IОбъектВДереве
    {
        IШлейф this[int index] { get; }
        string Название { get; }
    }

    public interface IГруппаКонтактов : System.Collections.ICollection, System.IDisposable
    {
        IКонтакт this[int index] { get; }

        UInt32 МаскаКонтактов { get; }
    }

    public delegate void СменаИнверсииHandler(IPins pins);

    public interface IЛюбойКонтакт : IОбъектСОповещением, IИсточникСигнала, IОбъектСУровенемТревоги
    {
        string Сообщение1 { get; }

        string Сообщение2 { get; }

        /// <summary>
        /// Takes the new state, its time and an int stateHash in one call, while the matching
        /// Состояние getter exposes only the bool.
        /// </summary>
        void изменитьСостояние(bool новоеСостояние, DateTime time, int stateHash);

        bool Состояние { get; }
    }

    public interface IКонтроллёр : IИсточникСигнала, IОбъектССостоянием, IОбъектВДереве, System.IDisposable, System.Collections.IEnumerable
    {
        IГруппаКонтроллёров ГруппаКонтроллёров { get; }
        КонтролёрЗаглушка создатьЗаглушку();
        bool IsLost { get; }
        bool УдалятьУстройстваПриЗакрытииВида { get; }
    }

    public interface IЗаглушка
    {
        int ПорядковыйНомер { get; set; }
        string Имя { get; set; }
        Domination.Net.Host Host { get; set; }
    }

    public interface IГруппаКонтроллёров : System.Collections.ICollection, IDisposable
    {
        IКонтроллёр this[int адрес] { get; }
        IIODevices IODevices { get; }
    }

    public interface IАдам : IКонтроллёр
    {
        IPins InPins { get; }
        IPins OutPins { get; }
    }

    public interface IКонтакт : IЛюбойКонтакт, IИсточникСигнала, IОбъектВДереве
    {
        IIODevices IODevices { get; }
        bool isActiv { get; }
    }
}
