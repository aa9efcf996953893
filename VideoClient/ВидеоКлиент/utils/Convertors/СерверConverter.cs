/*
 * Chooses which properties the grid shows for one or several Сервер objects. It first derives
 * visibility flags from each server's version, its counts of capture-board inputs and IP cameras,
 * and its system settings, then filters the base converter's descriptors by name, category,
 * display name or type. In a multi-selection most flags are combined so that a property stays only
 * if every server allows it. A server that is not Готов gets only two synthetic network properties
 * instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.Imp;
using System.Net;
using Domination.Net;
using IPAddress = System.Net.IPAddress;

namespace ВидеоКлиент.utils.Convertors
{
  public class СерверConverter : СложныйОбъектConverter
  {
    public override System.ComponentModel.PropertyDescriptorCollection GetProperties(
        System.ComponentModel.ITypeDescriptorContext context,
        object value,
        Attribute[] attributes)
    {
      // Flags that default to true are shown unless a server denies them. The multi-selection
      // branch never sets поддерживаетВидеомакросы, поддерживаетПолитикиБезопасности,
      // supportLastClientsList or естьКомандыОТК, so those properties appear only when one server
      // is edited; естьСтикер and ipTunnelEnabled stay true there.
      Сервер сервер = null;
      // Убираем COM-порт и видеомакросы, если он не поддерживает PTZ и предустановки
      bool comPortCategoryVisible = true;
      bool поддерживаетВидеомакросы = false;
      bool поддерживаетПолитикиБезопасности = false;
      bool поддерживаетСигналТревоги = true;
      bool поддерживаетПолевойПлеер = true;
      bool поддерживаетИзменениеПорта = true;
      bool поддерживаетIPКамеры = true;
      bool поддерживаетВторуюСетевуху = true;
      bool поддерживаетТретьюСетевуху = true;
      bool поддерживаетЧетвертуюСетевуху = true;
      bool поддерживаетSmartCardServis = true;
      bool заFirewallом = true;
      bool естьIPКамеры = true;
      bool естьСтикер = true;
      bool естьЛокальныйМонитор = true;
      bool new_client = true;
      bool supportLastClientsList = false;
      bool ipTunnelSupported = true;
      bool ipTunnelEnabled = true;
      bool snmpSupported = true;
      bool естьКомандыОТК = false;
      bool ntpSupported = true;
      bool supportMacAddr = true;
      bool archiveEncryptionSupported = true;

      if (context.Instance is System.Collections.ICollection)
      {
        System.Collections.ICollection инстанс = (System.Collections.ICollection)context.Instance;
        // Items that are not Сервер are skipped. When the loop ends, сервер holds the last Сервер
        // seen.
        foreach (object o in инстанс)
        {
          if (o is Сервер)
          {
            сервер = (Сервер)o;

            // An explicit ComPortCategoryVisible overrides the derived rule. Otherwise the COM
            // port is hidden when PTZ is unsupported, or when there are no capture-board inputs
            // and the setting to show COM on IP servers is off.
            if (сервер.ComPortCategoryVisible.HasValue)
            {
              comPortCategoryVisible &= сервер.ComPortCategoryVisible.Value;
            }
            else if (!сервер.Версия.ПоддерживаемPTZ || ((сервер.ЧислоВидеоВходовСПлатВидеоЗахвата == 0) && !сервер.СистемныеОбъекты.настройки.ПоказыватьCOMПортНаIPСерверах))
            {
              comPortCategoryVisible = false;
            }
            if (!сервер.Версия.ПоддерживаемСигналТревоги || сервер.ЧислоВидеоВходовСПлатВидеоЗахвата == 0)
            {
              поддерживаетСигналТревоги = false;
            }
            if (!сервер.Версия.ПоддерживаемПлеер)
            {
              поддерживаетПолевойПлеер = false;
            }
            if (!сервер.Версия.ПоддерживаемИзменениеПорта)
            {
              поддерживаетИзменениеПорта = false;
            }
            if (!сервер.Версия.ПоддерживаемSmartCardServis)
            {
              поддерживаетSmartCardServis = false;
            }
            // Only servers with no capture-board inputs and at least one added IP camera can hide
            // the local monitor; any other server leaves it shown.
            if (сервер.ЧислоВидеоВходовСПлатВидеоЗахвата == 0 && сервер.ЧислоДобавленыхIPКамер > 0)
            {
              естьЛокальныйМонитор &= сервер.СистемныеОбъекты.настройки.ПоказыватьЛокМониторНаIPСерверах;
            }
            if (!сервер.Версия.MDR)
            {
              new_client = false;
            }
            if (!сервер.Версия.IsSupportTunneling)
            {
              ipTunnelSupported = false;
            }
            if (!сервер.Версия.IsMacAddressSupported)
            {
              supportMacAddr = false;
            }
            заFirewallом &= сервер.ЗаFirewallом;
            // IP cameras need free inputs beyond the capture boards. Example: 16 total and 8 on
            // boards shows ЧислоIPКамер; 8 and 8 hides it.
            поддерживаетIPКамеры &= сервер.Версия.ПоддерживаемIPКамеры && сервер.ОбщееЧислоВидеоВходов > сервер.ЧислоВидеоВходовСПлатВидеоЗахвата;
            поддерживаетВторуюСетевуху &= сервер.Версия.ПоддерживаемСеть2 && сервер.Готов && сервер.Сетевуха2 == ВклВыклType.Вкл;
            поддерживаетТретьюСетевуху &= сервер.Версия.ПоддерживаемСеть4 && сервер.Готов && сервер.Сетевуха3 == ВклВыклType.Вкл;
            поддерживаетЧетвертуюСетевуху &= сервер.Версия.ПоддерживаемСеть4 && сервер.Готов && сервер.Сетевуха4 == ВклВыклType.Вкл;
            естьIPКамеры &= сервер.ЧислоIPКамер > 0;
            snmpSupported &= сервер.Версия.IsSupportSNMPTrap;
            ntpSupported &= сервер.Версия.IsNtpSupported;
            // Archive encryption additionally requires the ПоказыватьКомандыОТК setting.
            archiveEncryptionSupported &= сервер.Версия.IsArchiveEncryptionSupported && сервер.СистемныеОбъекты.настройки.ПоказыватьКомандыОТК;
          }
        }
      }
      // Mono's grid gives its root row no instance: the server is then the value itself.
      else if ((context.Instance ?? value) is Сервер)
      {
        // When Instance is non-null it takes precedence over value.
        сервер = (Сервер)(context.Instance ?? value);
        Настройки настройки = сервер.СистемныеОбъекты.настройки;

        // The COM rule for a single server is the inverse of the collection rule. Example: PTZ
        // supported, 0 board inputs, setting off → hidden.
        comPortCategoryVisible = сервер.ComPortCategoryVisible.HasValue ? сервер.ComPortCategoryVisible.GetValueOrDefault()
                                 : сервер.Версия.ПоддерживаемPTZ && ((сервер.ЧислоВидеоВходовСПлатВидеоЗахвата > 0) || настройки.ПоказыватьCOMПортНаIPСерверах);
        поддерживаетВидеомакросы = сервер.Версия.ПоддерживаемМакросы;
        поддерживаетСигналТревоги = сервер.Версия.ПоддерживаемСигналТревоги && сервер.ЧислоВидеоВходовСПлатВидеоЗахвата > 0;
        поддерживаетПолитикиБезопасности = сервер.Версия.ПоддерживаемПолитикуБезопасности;
        поддерживаетПолевойПлеер = сервер.Версия.ПоддерживаемПлеер;
        поддерживаетИзменениеПорта = сервер.Версия.ПоддерживаемИзменениеПорта;
        поддерживаетIPКамеры = сервер.Версия.ПоддерживаемIPКамеры && сервер.ОбщееЧислоВидеоВходов > сервер.ЧислоВидеоВходовСПлатВидеоЗахвата;
        поддерживаетВторуюСетевуху = сервер.Версия.ПоддерживаемСеть2 && сервер.Готов && сервер.Сетевуха2 == ВклВыклType.Вкл;
        поддерживаетТретьюСетевуху = сервер.Версия.ПоддерживаемСеть4 && сервер.Готов && сервер.Сетевуха3 == ВклВыклType.Вкл;
        поддерживаетЧетвертуюСетевуху = сервер.Версия.ПоддерживаемСеть4 && сервер.Готов && сервер.Сетевуха4 == ВклВыклType.Вкл;
        поддерживаетSmartCardServis = сервер.Версия.ПоддерживаемSmartCardServis;
        заFirewallом = сервер.ЗаFirewallом;
        естьIPКамеры = (сервер.ЧислоIPКамер > 0);
        // A null Sticker is not equal to string.Empty, so it still counts as present.
        естьСтикер = сервер.Sticker != string.Empty;
        естьЛокальныйМонитор = (сервер.ЧислоВидеоВходовСПлатВидеоЗахвата != 0 || настройки.ПоказыватьЛокМониторНаIPСерверах);
        new_client = сервер.Версия.MDR;
        supportLastClientsList = сервер.Версия.SupportConnectedClientsList && сервер.МожемНастраивать;
        ipTunnelSupported = сервер.Версия.IsSupportTunneling;
        // The tunnel port is shown only when tunnelling is supported and TunnelIP is set to
        // something other than IPAddress.Any; a null TunnelIP also counts as set.
        ipTunnelEnabled = ipTunnelSupported && !object.Equals(сервер.TunnelIP, IPAddress.Any);
        snmpSupported = сервер.Версия.IsSupportSNMPTrap;
        естьКомандыОТК = настройки.ПоказыватьКомандыОТК;
        ntpSupported = сервер.Версия.IsNtpSupported;
        supportMacAddr = сервер.Версия.IsMacAddressSupported;
        archiveEncryptionSupported = сервер.Версия.IsArchiveEncryptionSupported && настройки.ПоказыватьКомандыОТК;
      }

      // Applied after either branch, so the archive player is hidden wherever the local monitor
      // is.
      поддерживаетПолевойПлеер &= естьЛокальныйМонитор;

      // Readiness is read from value alone, not from each selected server. A value that is not a
      // Сервер throws here.
      if (!((Сервер)value).Готов)
      {
        return создатьСвойства_IP_и_Port();
      }
      else 
      {
        // Возвращаем свойства в соответствии с моделью оборудования
        PropertyDescriptorCollection bc = base.GetProperties(context, value, attributes);
        PropertyDescriptorCollection bc1 = new PropertyDescriptorCollection(null);
        foreach (MyPropertyDescriptor персистентныйАтрибут in bc)
        {
          // Each clause keeps a descriptor unless its flag is false and the descriptor matches
          // that clause's test. СигналTревоги is removed only when both its category and its name
          // match.
          if ((comPortCategoryVisible || персистентныйАтрибут.Category != "СOM-порт")
              && (поддерживаетВидеомакросы || персистентныйАтрибут.Name != "СписокМакросов")
              && (поддерживаетПолитикиБезопасности || персистентныйАтрибут.PropertyType != typeof(ПолитикиБезопасности))
              && (поддерживаетСигналТревоги || персистентныйАтрибут.Category != "Служебные" || персистентныйАтрибут.Name != "СигналTревоги")
              && (поддерживаетПолевойПлеер || персистентныйАтрибут.Name != "Архивный_монитор")
              && (поддерживаетИзменениеПорта || персистентныйАтрибут.DisplayName != "Порт") // проверяем по отображаемому имени, потому, что порты шаблонами отличаются
              && (поддерживаетIPКамеры || персистентныйАтрибут.Name != "ЧислоIPКамер")
              && (поддерживаетВторуюСетевуху || персистентныйАтрибут.Name != "Ethernet2")
              && (поддерживаетТретьюСетевуху || персистентныйАтрибут.Name != "Ethernet3")
              && (поддерживаетЧетвертуюСетевуху || персистентныйАтрибут.Name != "Ethernet4")
              && (поддерживаетSmartCardServis || персистентныйАтрибут.Name != "SmartCardService")
              && (заFirewallом || персистентныйАтрибут.Name != "IP_Host")
              && (естьIPКамеры || персистентныйАтрибут.Name != "Proxy")
              && (естьСтикер || персистентныйАтрибут.Name != "Sticker")
            // не показывать настройки локального монитора
              && (естьЛокальныйМонитор || персистентныйАтрибут.Name != "Отладочный_монитор")
              && (supportLastClientsList || персистентныйАтрибут.Name != "ConnectedClients")
            // скрывать параметры MDR, если сервер их не поддерживает
              && (new_client || персистентныйАтрибут.Name != "MDR")
            // показывать параметры туннеля только если сервер их поддерживает
              && (ipTunnelSupported || персистентныйАтрибут.Category != "Туннель")
              && (ipTunnelEnabled || персистентныйАтрибут.Name != "TunnelPort")
              //Показывать параметр ИНН только если это необходимо
              && (естьКомандыОТК || персистентныйАтрибут.Name != "INN")
              && (snmpSupported || персистентныйАтрибут.Name != "SnmpTrapSettings")
              && (ntpSupported || персистентныйАтрибут.Name != "NTPSettings")
              && (archiveEncryptionSupported || персистентныйАтрибут.Name != "ArchiveEncryption")
              && (supportMacAddr || персистентныйАтрибут.Name != "MAC")
              )
          {
            bc1.Add(персистентныйАтрибут);
          }
        }

        return bc1;
      }
    }

    /// <summary>
    /// Fallback for a server that is not ready: two descriptors over the same Host property of type
    /// NetAddress, both in category "Сеть". NetAddressHostConverter and NetAddressPortConverter
    /// make one edit the address part and the other the port.
    /// </summary>
    private static PropertyDescriptorCollection создатьСвойства_IP_и_Port()
    {
      PropertyDescriptorCollection bc = new PropertyDescriptorCollection(null);

      Attribute[] attrs = new Attribute[]{
          new System.ComponentModel.DisplayNameAttribute("IP"),
          new DescriptionAttribute("IP адрес"),
          new CategoryAttribute("Сеть"),
          new TypeConverterAttribute(typeof(NetAddressHostConverter))};
      // TypeDescriptor.CreateProperty wraps the existing Host member with these extra attributes,
      // and MyPropertyDescriptor wraps the result to match the type the filtering loop enumerates.
      PropertyDescriptor p = TypeDescriptor.CreateProperty(typeof(Сервер), "Host", typeof(NetAddress), attrs);
      bc.Add(new MyPropertyDescriptor(p));

      attrs = new Attribute[]{
          new System.ComponentModel.DisplayNameAttribute("Порт"),
          new DescriptionAttribute("Номер TCP порта"),
          new CategoryAttribute("Сеть"),
          new TypeConverterAttribute(typeof(NetAddressPortConverter))};
      p = TypeDescriptor.CreateProperty(typeof(Сервер), "Host", typeof(NetAddress), attrs);
      bc.Add(new MyPropertyDescriptor(p));

      return bc;
    }


  }

}
