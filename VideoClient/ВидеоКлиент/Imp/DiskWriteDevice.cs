using System;

namespace ВидеоКлиент.Imp
{
 /// <summary>
 /// О логическом дисковом устройстве, которое мы будем использовать для записи
 /// </summary>
 public class ОписаниеДисковогоУстройства
 {
  #region Свойства
  // The current disk number
  public uint Номер { get { return номер; } }
  // Name of disk
  public string Название { get { return название; } }

  #endregion /// Свойства

  #region Конструктор

  public ОписаниеДисковогоУстройства(uint номер, string название)
  {
   this.номер = номер;
   this.название = название;
  }

  #endregion /// Конструктор

  #region Переопределение ToString

  public override string ToString()
  {
   // With an empty name the disk shows by number, for example disk 2 shows as "HDD 2".
   return this.Название != String.Empty ? Название :
          ("HDD " + this.Номер);
  }

  #endregion /// Переопределение ToString

  #region Поля

  private uint номер;
  private string название;


  #endregion /// Поля
 }
}
