using System;
using System.Linq;

namespace ВидеоКлиент.Imp
{
    [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.НастройкиIPКамерыConverter<НастройкиIQeye>))]
    public class НастройкиIQeye : НастройкиIPКамеры
    {
        private int разрешение;
        private float timegap;
        private bool детектор;

        [System.ComponentModel.Description("Разрешение изображения, получаемого с камеры."), System.ComponentModel.Category("Изображение"), System.ComponentModel.DisplayName("Разрешение"), commonUtils.Порядок(0)]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.IQeye_Разрешение_Converter))]
        public int Разрешение
        {
            get { return разрешение; }
            set
            {
                разрешение = value;
                Обновить();
            }
        }
        [System.ComponentModel.Description("Скорость (кадр/сек) изображения, получаемого с камеры."), System.ComponentModel.Category("Изображение"), System.ComponentModel.DisplayName("Скорость"), commonUtils.Порядок(1)]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.IQeye_timegap_Converter))]
        public float Скорость
        {
            get { return timegap; }
            set
            {
                timegap = value;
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

        public НастройкиIQeye()
        {
        }
        public НастройкиIQeye(IPКамера камера)
        {
            this.Камера = камера;
            Parse(камера.URL);
        }

        protected sealed override bool ParseInternal(string value)
        {
            // Only the detector is reset before reading, so a URL without snap or ds keeps the
            // earlier time gap and resolution.
            детектор = false;
            int indexOfSearch = value.IndexOf('?');
            // Without a '?' the method returns false, but детектор has already been cleared.
            if (indexOfSearch < 0) return false;
            value = value.Substring(indexOfSearch + 1);
            string[] pairs = value.Split('&');
            foreach (string pair in pairs)
            {
                var split = pair.Split(new[] { '=' }, 2);
                // Pieces without '=' are skipped, and a repeated key takes its last value.
                if (split.Length != 2) continue;

                string param = split[0];
                string val = split[1];
                if (param == "snap")
                {
                    // The "spush" prefix is removed and the rest read with the invariant culture,
                    // so "spush0.5" gives 0.5 and bare "spush" fails and becomes 0.
                    try { timegap = float.Parse(val.Replace("spush", ""), System.Globalization.CultureInfo.InvariantCulture); }
                    catch { timegap = 0; }
                }
                else if (param == "ds")
                {
                    // Clamped to 0..100; 0 means the ds parameter is left out.
                    try { разрешение = Math.Min(100, Math.Max(0, int.Parse(val))); }
                    catch { разрешение = 0; }
                }
                else if (param == "pragma" && val == "motion")
                    детектор = true;
            }
            return true;
        }
        public override string ToURL()
        {
            string url = "now.jpg?snap=spush";
            if (timegap != 0f)
                url += timegap.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            url += "&";
            if (разрешение != 0)
                url += "ds=" + разрешение + "&";
            if (детектор)
                url += "pragma=motion&";
            // Removes the '&' left after the last piece; one is always present, since the snap
            // value is always followed by '&'.
            url = url.TrimEnd('&');
            return url;
        }
    }
}
