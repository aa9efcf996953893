/*
 * Abstract base for IP camera settings that produces the URL a camera connects to. Init must bind
 * the camera before SetURL or Обновить is called, since both write to Камера. Parse stores the raw
 * string as a fixed URL before the subclass parses it, and that fixed URL then takes priority over
 * ToURL. Обновить clears the fixed URL, so the URL built by the subclass is applied instead.
 */
namespace ВидеоКлиент.Imp
{
    public abstract class НастройкиIPКамеры
    {
        protected НастройкиIPКамеры()
        {
        }

        public IPКамера Камера { get; protected set; }
        public void Init(IPКамера camera)
        {
            this.Камера = camera;
        }

        /// <summary>
        /// Обновить настройки - установить URL
        /// </summary>
        public void Обновить()
        {
            FixedURL = null;
            SetURL();
        }

        public void SetURL()
        {
            // A fixed string from Parse wins over the URL built by the subclass. Refresh is called
            // after every assignment.
            Камера.URL = FixedURL ?? ToURL();
            Камера.Refresh();
        }
        
        public bool Parse(string s)
        {
            // The raw string is kept even when ParseInternal returns false.
            FixedURL = s;
            return ParseInternal(s);
        }
        private string FixedURL;

        protected abstract bool ParseInternal(string s);
        public abstract string ToURL();

        /// <summary>
        /// Возвращает текущий URL с параметрами
        /// </summary>
        public override string ToString()
        {
            return FixedURL ?? ToURL();
        }
    }
}
