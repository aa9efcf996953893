/*
 * Holds one camera's entry in an integration mapping: the camera marker, a number, the alarm
 * duration, the record speed, the view, the sound and the alarm level, all editable through the
 * listed editors and converters. Instances come only from Новое, which fills in working defaults,
 * or from deserialize. serialize writes a child element named after the class that holds the
 * camera marker plus one value per property. deserialize reads that same element back and uses
 * fallback values for anything missing.
 */
using System;
using System.Xml;
using commonUtils;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using ListViewEx;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика.Интеграция
{
	public class ОтображениеКамерыВОрион : ВидеоКлиент.Imp.IОбъектСУровенемТревоги, IУправлениеИконкой
	{
	    
		/// <summary>
		/// Bounds for Номер. The Номер setter itself does not enforce them.
		/// </summary>
		public const int НомерКамерыMin = 0;
		public const int НомерКамерыMax = 255;

        	private vi.МаркерИсточника камера;
		private int номер;
		private TimeSpan тревога;
		private int скоростьЗаписи;
		private string вид;

	    /// <summary>
	    /// Private, so every instance comes from Новое or deserialize.
	    /// </summary>
	    private ОтображениеКамерыВОрион()
	    {}

        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.МаркерConverter))]
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.МаркерКамерыEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public vi.МаркерИсточника Камера
		{
			get { return камера; }
			set { камера = value; }
		}
		
		[System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.НомерКамерыВОрионе_Editor), typeof(System.Drawing.Design.UITypeEditor))]
		public Int32 Номер 
		{
			get { return номер; }			
			set { номер = value; }
		}

        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverter2))]
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public int СкоростьЗаписи
        {
            get { return скоростьЗаписи; }
            set { скоростьЗаписи = value; }
        }
		
		[System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.ВремяEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public System.TimeSpan Тревога
		{
			get { return тревога; }
			set { тревога = value; }
		}
		
		[System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ИмяВидаСВиртуальнымConverter))]
		[System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.ИмяВидаСВиртуальнымБезАрхивныхEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Вид
		{
			get { return вид; }
			set { вид = value; }
		}

        [WatermarkAttribute("По умолчанию")]
        [System.ComponentModel.Editor(typeof(ВыборWavФайлаEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Звук { get; set; }

        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ТипСобытияConvertor))]
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.УровеньТревогиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public vi.ТипСобытияEnum УровеньТревоги { get; set; }

        /// <summary>
        /// Takes the camera's Маркер and sets defaults: the record speed converted from 4 by
        /// СкоростьЗаписиConverter, a 4-second alarm, an empty view and sound, and the alarm level
        /// Внешний.
        /// </summary>
        public static ОтображениеКамерыВОрион Новое(IВидеовход камера, int номер)
        {
            return new ОтображениеКамерыВОрион() { номер = номер, 
                                                    камера = камера.Маркер,
                                                    скоростьЗаписи = ВидеоКлиент.utils.СкоростьЗаписиConverter.ПеревестиСкоростьВ_КадрСекВПериод(4),
                                                    тревога = TimeSpan.FromSeconds(4),
                                                    вид = String.Empty,
                                                    Звук = String.Empty,
                                                    УровеньТревоги = vi.ТипСобытияEnum.Внешний
            };
        }

        #region Реализация интерфейса IУправлениеИконкой
        /// <summary>
        /// Every entry reports icon index 1.
        /// </summary>
        int IУправлениеИконкой.ImageIndex { get { return 1; } }
        #endregion

	    #region Сериализация и Десериализация
        public void serialize(XmlNode parent_node, XmlDocument doc)
     	{
            // The element is named with the namespace-qualified class name. deserialize expects to
            // be given this element itself, not parent_node.
            XmlNode node = doc.CreateElement(GetType().ToString());

      	    parent_node.AppendChild(node);
        	
            // Камера must be set. Its marker is written into the same node that
            // РасширенныйМаркерИсточника.deserialize reads later.
            Камера.serialize(node, doc);
            commonUtils.XmlSerializeHelper.serializeValue(Номер.ToString(), "Номер", node, doc );
            // Only whole seconds are stored, because the cast truncates. An alarm of 4.7 s is
            // saved as "4" and reads back as 4 s.
            commonUtils.XmlSerializeHelper.serializeValue(((int)Тревога.TotalSeconds).ToString(), "Тревога", node, doc);
            commonUtils.XmlSerializeHelper.serializeValue(СкоростьЗаписи.ToString(), "СкоростьЗаписи", node, doc);
            commonUtils.XmlSerializeHelper.serializeValue(Вид, "Вид", node, doc);
            commonUtils.XmlSerializeHelper.serializeValue(Звук, "Звук", node, doc);
            // The enum is stored as its integer value, and deserialize casts it back.
            commonUtils.XmlSerializeHelper.serializeValue((int)УровеньТревоги, "УровеньТревоги", node, doc);
      }
        
        /// <summary>
        /// The fallbacks differ from Новое's defaults. A missing Тревога gives 0 s instead of 4 s,
        /// and a missing СкоростьЗаписи gives 0, while a missing УровеньТревоги gives Внешний as in
        /// Новое.
        /// </summary>
        public static ОтображениеКамерыВОрион deserialize(XmlNode node)
        {
            return new ОтображениеКамерыВОрион()
            {
                Камера = vi.РасширенныйМаркерИсточника.deserialize(node),
                Номер = commonUtils.XmlDeserializeHelper.deserializeValue(0, "Номер", node),
                Тревога = TimeSpan.FromSeconds(commonUtils.XmlDeserializeHelper.deserializeValue(0, "Тревога", node)),
                СкоростьЗаписи = commonUtils.XmlDeserializeHelper.deserializeValue(0, "СкоростьЗаписи", node),
                Вид = commonUtils.XmlDeserializeHelper.deserializeValue(String.Empty, "Вид", node),
                Звук = commonUtils.XmlDeserializeHelper.deserializeValue(String.Empty, "Звук", node),
                УровеньТревоги = (vi.ТипСобытияEnum)commonUtils.XmlDeserializeHelper.deserializeValue((int)vi.ТипСобытияEnum.Внешний, "УровеньТревоги", node)
            };
        }
	    #endregion
    }
}
