/*
 * Backs the abstract Garnelio parameters with one camera's settings, using one key per parameter
 * and a lock-guarded cache in front of them. A read is served from the cache if it can be.
 * Otherwise it uses the camera's current setting, and failing that it asks the camera for the
 * value and throws. A write updates the cache and sends the value at once. Answers from the server
 * come in through опознатьНастройку, which fills the cache and raises GarnelioParamChanged, so a
 * row that threw can be read again once its answer has arrived.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The parameters of one Garnelio camera over its settings ("garnelio.[параметр]" under the
    /// camera's input): a value is asked of the server when first read and kept as it answers;
    /// each answer raises GarnelioParamChanged.
    /// </summary>
    public class ПараметрыGarnelioImp : ПараметрыGarnelio
    {
        public delegate void GarnelioParamChangedHandler(ПараметрыGarnelioImp sender, GARNELIO_CAM_PARAMETER camParam, ulong int64value);

        public event GarnelioParamChangedHandler GarnelioParamChanged;

        private const string ПРЕФИКС = "garnelio.[";
        private readonly IPКамера камера;
        private readonly Dictionary<GARNELIO_CAM_PARAMETER, ulong> значения = new Dictionary<GARNELIO_CAM_PARAMETER, ulong>();
        private readonly object syncRoot = new object();

        public ПараметрыGarnelioImp(IPКамера камера)
        {
            this.камера = камера;
        }

        public IPКамера Камера
        {
            get { return камера; }
        }

        private static string ключ(GARNELIO_CAM_PARAMETER параметр)
        {
            // Keys use the parameter's number: a parameter numbered 12 gives "garnelio.[12]".
            return ПРЕФИКС + (int)параметр + "]";
        }

        protected override ulong прочитать(GARNELIO_CAM_PARAMETER параметр)
        {
            lock (syncRoot)
            {
                ulong значение;
                if (значения.TryGetValue(параметр, out значение))
                    return значение;
            }
            // This call is made outside the lock; the lock guards only the cache, never the camera
            // call.
            string строка = камера.получитьНастройку(ключ(параметр));
            ulong прочитанное;
            if (строка != null && ulong.TryParse(строка.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out прочитанное))
            {
                lock (syncRoot)
                    значения[параметр] = прочитанное;
                return прочитанное;
            }
            // The request goes out before the throw, so its answer can reach опознатьНастройку and
            // fill the cache for a later read.
            камера.запроситьНастройку(ключ(параметр));
            throw new InvalidOperationException("Камера \"" + камера + "\" ещё не сообщила параметр " + параметр);
        }

        protected override void записать(GARNELIO_CAM_PARAMETER параметр, ulong значение)
        {
            // The value is cached first, so a read right after the write returns it before the
            // server confirms. No GarnelioParamChanged is raised for this object's own writes.
            lock (syncRoot)
                значения[параметр] = значение;
            камера.изменитьНастройку(ключ(параметр), значение.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Forgets the values: the next read asks the camera again.</summary>
        public void ClearValues()
        {
            lock (syncRoot)
                значения.Clear();
        }

        /// <summary>An answer of the camera (a setting "garnelio.[N]" of the input, N its parameter).</summary>
        public bool опознатьНастройку(string параметрКамеры, string value)
        {
            if (!параметрКамеры.StartsWith(ПРЕФИКС) || !параметрКамеры.EndsWith("]"))
                return false;
            int номер;
            ulong значение;
            // For "garnelio.[12]" the cut runs from just after the prefix up to the closing
            // bracket, giving "12". A value such as "\"1920\"" parses as 1920 once spaces and
            // quotes are trimmed. An undefined number, a null value or any unreadable part leaves
            // the setting unclaimed.
            if (!int.TryParse(параметрКамеры.Substring(ПРЕФИКС.Length, параметрКамеры.Length - ПРЕФИКС.Length - 1), out номер)
                || !Enum.IsDefined(typeof(GARNELIO_CAM_PARAMETER), номер)
                || value == null || !ulong.TryParse(value.Trim().Trim('"'), NumberStyles.Integer, CultureInfo.InvariantCulture, out значение))
                return false;
            var параметр = (GARNELIO_CAM_PARAMETER)номер;
            lock (syncRoot)
                значения[параметр] = значение;
            // The handler is copied first, so an unsubscribe between the check and the call cannot
            // leave it null. It runs outside the lock and fires on every answer, even one that
            // repeats the cached value.
            var h = GarnelioParamChanged;
            if (h != null)
                h(this, параметр, значение);
            return true;
        }
    }
}
