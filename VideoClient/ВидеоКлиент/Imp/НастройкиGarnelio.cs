/*
 * Holds a Garnelio camera's settings (resolution, compression, frame rate, GOV length, stream type
 * and a detector flag) and encodes them as '&'-separated tokens identified by position rather than
 * key=value pairs. The token order is resolution, compression, an optional "D", and then either an
 * "H" token carrying the GOV length or a frame-rate number. ToURL writes the same order, but takes
 * its detector flag from the camera object instead of the Детектор field. Property setters store
 * the field and call Обновить, whereas ParseInternal and SetDefaults write fields directly.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.НастройкиGarnelioConverter))]
    public class НастройкиGarnelio : НастройкиIPКамеры
    {
        /// <summary>
        /// Maps to "FULL" and "HALF" in the URL.
        /// </summary>
        public enum РазрешениеGarnelio { Максимальное, Четверть };
        /// <summary>
        /// The default enum value is its first member, Максимальное, so a new instance has full
        /// resolution.
        /// </summary>
        private РазрешениеGarnelio разрешение;

        /// <summary>
        /// A resolution-only string leaves this at 0, which ToURL writes as 11.
        /// </summary>
        private int компрессия;
        /// <summary>
        /// These constants equal the names of the Скорость, GovLength and StreamType properties.
        /// </summary>
        public const string Скорость_PropertyName = "Скорость";
        private int fps;

        public const string GovLength_PropertyName = "GovLength";
        /// <summary>
        /// This field is not among those ParseInternal resets, so a string without an "H" token
        /// keeps the previous GOV length.
        /// </summary>
        private int govLength;

        public const string StreamType_PropertyName = "StreamType";
        private vi.IPCameraStreamType streamType;

        private bool детектор;

        [Description("Разрешение изображения, получаемого с камеры."), Category("Изображение"), DisplayName("Разрешение"), commonUtils.Порядок(0)]
        public РазрешениеGarnelio Разрешение
        {
            get { return разрешение; }
            set
            {
                разрешение = value;
                Обновить();
            }
        }
        [Description("Компрессия изображения, получаемого с камеры."), Category("Изображение"), DisplayName("Компрессия"), commonUtils.Порядок(1)]
        [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.Garnelio_Компрессия_Converter))]
        [Editor(typeof(ВидеоКлиент.utils.Editors.Garnelio_Компрессия_Editor), typeof(System.Drawing.Design.UITypeEditor))]
        public int Компрессия
        {
            get { return компрессия; }
            set
            {
                компрессия = value;
                Обновить();
            }
        }
        [Description("Скорость (кадр/сек) изображения, получаемого с камеры."), Category("Изображение"), DisplayName("Скорость"), commonUtils.Порядок(3)]
        [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.Garnelio_FPS_Converter))]
        public int Скорость
        {
            get { return fps; }
            set
            {
                fps = value;
                Обновить();
            }
        }
        [Description("Число кадров между опорными."), Category("Изображение"), DisplayName("GOV Length"), commonUtils.Порядок(3)]
         [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.GovLength_Converter))]
        public int GovLength
        {
            get { return govLength; }
            set
            {
                govLength = value;
                Обновить();
            }
        }
         [Description("Тип получаемых данных: Motion Jpeg или H264 "), Category("Изображение"), DisplayName("Кодек"), commonUtils.Порядок(2)]
         [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.GarnelioStreamTypeConvertor))]
         public vi.IPCameraStreamType StreamType
        {
            get { return streamType; } 
            set
            {
                streamType = value;
                Обновить();
            }
        }
       
         public bool Детектор
         {
             get { return детектор; }
             set
             {
                 детектор = value;
                 Обновить();
             }
         }


       

        public НастройкиGarnelio()
            : base()
        {
        }
        /// <summary>
        /// ToURL dereferences Камера, so Камера must be non-null before ToURL runs. This
        /// constructor assigns it; the parameterless one does not assign it here.
        /// </summary>
        public НастройкиGarnelio(IPКамера камера)
        {
            this.Камера = камера;
            Parse(камера.URL);
        }
      

        /// <summary>
        /// Format: "FULL|HALF[&amp;compression[&amp;D][&amp;H[gov]|&amp;fps]]". Example
        /// "HALF&amp;15&amp;D&amp;H30" gives quarter resolution, compression 15, detector on, H264
        /// with GOV 30. Fields are reset first so leftovers from an earlier parse do not survive.
        /// </summary>
        protected sealed override bool ParseInternal(string value)
        {
            var res = value.Split('&');
            try
            {
                разрешение = РазрешениеGarnelio.Максимальное;
                компрессия = 0;
                детектор = false;
                fps = 0;
                streamType = vi.IPCameraStreamType.MJPEG;
                int index = 0;
                // Split always returns at least one element, so an empty string passes this check
                // and is rejected by the FULL/HALF test instead.
                if (res.Length <= index)
                    return false;
                bool FULL = res[index] == "FULL";
                bool HALF = res[index] == "HALF";
                index++;
                // Tokens are case-sensitive. For example, "full" is rejected, and the method
                // returns false with the reset values left in place.
                if (!FULL && !HALF)
                    return false;
                разрешение = FULL ? РазрешениеGarnelio.Максимальное : РазрешениеGarnelio.Четверть;
                // Resolution alone is a valid string.
                if (res.Length <= index)
                    return true;
                // Compression is clamped to 1..21; non-numeric text fails the parse through the
                // catch.
                компрессия = Math.Min(21, Math.Max(1, int.Parse(res[index++])));
                // "D" is checked only directly after compression. For example, "FULL&5&10&D" reads
                // fps 10 and ignores the trailing "D".
                if (res.Length > index && res[index] == "D")
                {
                    детектор = true;
                    index++;
                }
                
                // An "H" token means H264 and excludes an fps token; an unreadable number after
                // "H" leaves govLength unchanged.
                if (res.Length > index && res[index].StartsWith("H"))  
                {                  
                    streamType = vi.IPCameraStreamType.H264;                 
                    if (res[index].Length > 1)
                        int.TryParse(res[index].Substring(1), out govLength);                  
                    index++;
                }
                else if (res.Length > index)
                    fps = Math.Min(25, Math.Max(1, int.Parse(res[index])));
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Compression 0 or below is written as 11. The detector flag comes from the camera's
        /// ДетекторGarnelio, not from Детектор. Example: FULL, compression 0, no detector, MJPEG,
        /// fps 10 gives "FULL&amp;11&amp;10".
        /// </summary>
        public override string ToURL()
        {
            string accumulateValues = string.Empty;
            accumulateValues += разрешение == РазрешениеGarnelio.Максимальное ? "FULL" : "HALF";
            // A compression above 21 set through the property is written unchanged, because only
            // the parser clamps it.
            accumulateValues += "&" + (Компрессия <= 0 ? "11" : Компрессия.ToString());
            // With nothing beyond resolution and compression set, the string stops after them.
            if (Камера.ДетекторGarnelio != ВидеоКлиент.utils.ВклВыклType.Вкл && streamType != vi.IPCameraStreamType.H264 && Скорость == 0)
                return accumulateValues; 
            if (Камера.ДетекторGarnelio == ВидеоКлиент.utils.ВклВыклType.Вкл)
                accumulateValues += "&D";
            if (streamType == vi.IPCameraStreamType.H264)
            {
                // The GOV length follows "H" with no separator, so 30 gives "&H30", which
                // ParseInternal reads back with Substring(1). A GOV length of 0 writes a bare
                // "&H".
                accumulateValues += "&H"; 
                if (GovLength != 0)
                    accumulateValues = accumulateValues + GovLength;
            }
            else { if (Скорость != 0) accumulateValues = accumulateValues + "&" + Скорость; }
           return accumulateValues;
             }
        /// <summary>
        /// Sets the field directly, so unlike the StreamType setter it does not call Обновить.
        /// </summary>
        public void SetDefaults()
        {           
            streamType = vi.IPCameraStreamType.H264;
       }
    }

}
