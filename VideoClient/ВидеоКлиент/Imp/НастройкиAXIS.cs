/*
 * Keeps an AXIS camera's stream settings (a resolution text, compression and frame rate) and
 * converts them to and from the query string of an MJPEG video.cgi URL. ToURL writes only the
 * values that are set. ParseInternal reads the same keys back and clamps the numbers. Each
 * property setter stores its field and then calls Обновить, while ParseInternal writes the fields
 * directly without that call. The camera constructor fills the fields from the camera's current
 * URL through the base class's Parse.
 */
using System;
using System.Linq;

namespace ВидеоКлиент.Imp
{
    [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.НастройкиIPКамерыConverter<НастройкиAXIS>))]
    public class НастройкиAXIS : НастройкиIPКамеры
    {
        /// <summary>
        /// An empty string means no resolution is set, and ToURL then leaves the resolution key
        /// out.
        /// </summary>
        private string разрешение = string.Empty;
        /// <summary>
        /// -1 marks "not set" for compression and fps, and such values are left out of the URL.
        /// </summary>
        private int компрессия = -1;
        private int fps = -1;

        public НастройкиAXIS()
            : base()
        {

        }

        /// <summary>
        /// Unlike the parameterless constructor, this one starts from the settings already encoded
        /// in the camera's URL.
        /// </summary>
        public НастройкиAXIS(IPКамера камера)
        {
            this.Камера = камера;
            Parse(камера.URL);
        }


        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Разрешение изображения, получаемого с камеры."), System.ComponentModel.Category("Изображение"), System.ComponentModel.DisplayName("Разрешение"), commonUtils.Порядок(0)]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.Imp.AXIS_Разрешение_Converter))]
        public string Разрешение
        {
            get { return разрешение; }
            set
            {
                разрешение = value;
                Обновить();
            }
        }
        [System.ComponentModel.Description("Компрессия изображения, получаемого с камеры."), System.ComponentModel.Category("Изображение"), System.ComponentModel.DisplayName("Компрессия"), commonUtils.Порядок(0)]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.AXIS_Компрессия_Converter))]
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.AXIS_Компрессия_Editor), typeof(System.Drawing.Design.UITypeEditor))]
        public int Компрессия
        {
            get { return компрессия; }
            set
            {
                компрессия = value;
                Обновить();
            }
        }
        [System.ComponentModel.Description("Скорость (кадр/сек) изображения, получаемого с камеры."), System.ComponentModel.Category("Изображение"), System.ComponentModel.DisplayName("Скорость"), commonUtils.Порядок(0)]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.AXIS_FPS_Converter))]
        public int Скорость
        {
            get { return fps; }
            set
            {
                fps = value;
                Обновить();
            }
        }

        /// <summary>
        /// Reads the query after '?', e.g. "video.cgi?resolution=640x480&amp;fps=15". Without '?'
        /// it returns false with no field changed. Unknown keys and pieces without '=' are skipped.
        /// </summary>
        protected sealed override bool ParseInternal(string value)
        {
            // A URL written by ToURL with nothing set has no '?'. Reading it back therefore
            // returns false here, and the fields keep their earlier values instead of being reset.
            int indexOfSearch = value.IndexOf('?');
            if (indexOfSearch < 0) return false;
            value = value.Substring(indexOfSearch + 1);
            string[] pairs = value.Split('&');

            // Resolution is reset, but compression and fps keep their earlier values when absent
            // from the string.
            разрешение = string.Empty;
            foreach (string pair in pairs)
            {
                // Splitting into at most two parts keeps any later '=' inside the value, so
                // "resolution=a=b" gives the value "a=b".
                var split = pair.Split(new[] { '=' }, 2);
                if (split.Length != 2) continue;

                string param = split[0];
                string val = split[1];
                // Keys are matched case-sensitively, and when a key appears more than once the
                // last occurrence wins.
                if(param == "resolution")
                {
                    разрешение = val;
                }
                else if (param == "compression")
                {
                    // Clamped to 0..100; a non-number resets to -1, meaning not set.
                    try { компрессия = Math.Min(100, Math.Max(0, int.Parse(val))); }
                    catch { компрессия = -1; }
                }
                else if (param == "fps")
                {
                    // Follows the same rule as compression: the value is clamped to 0..100. Text
                    // that is not a number, or is too large for int, lands in the catch and
                    // becomes -1.
                    try { fps = Math.Min(100, Math.Max(0, int.Parse(val))); }
                    catch { fps = -1; }
                }
            }
            return true;
        }
        /// <summary>
        /// Example: resolution "640x480", compression -1, fps 15 gives
        /// "axis-cgi/mjpg/video.cgi?resolution=640x480&amp;fps=15". With nothing set, trimming
        /// leaves "axis-cgi/mjpg/video.cgi".
        /// </summary>
        public override string ToURL()
        {
            string url = "axis-cgi/mjpg/video.cgi?";
            if (разрешение != string.Empty)
                url += "resolution=" + разрешение + "&";
            // Parsed numbers are clamped to at least 0, so -1 here comes only from a failed parse,
            // the initial value or a setter.
            if (компрессия != -1)
            {
                url += "compression=" + компрессия + "&";
            }
            if (fps != -1)
            {
                url += "fps=" + fps + "&";
            }
            // Trimming both characters covers both endings: the '&' after the last value, or the
            // bare '?' when no value was added.
            url = url.TrimEnd('?', '&');
            return url;
        }

    }
}
