using System;
using System.Collections;
using System.Drawing;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Положение поворотной камеры (pan, tilt, zoom)
    /// </summary>
    public struct ПоложениеПоворотнойКамеры
    {
        /// <summary>
        /// Положение по горизонтали
        /// </summary>
        public double pan;
        /// <summary>
        /// Положение по вертикали
        /// </summary>
        public double tilt;
        /// <summary>
        /// Положение по глубине
        /// </summary>
        public double zoom;

        public ПоложениеПоворотнойКамеры(double pan, double tilt, double zoom)
        {
            this.pan = pan;
            this.tilt = tilt;
            this.zoom = zoom;
        }

        public override string ToString()
        {
            return string.Format("{{ pan = {0}, tilt = {1}, zoom = {2} }}", pan, tilt, zoom);
        }
    }

    /// <summary>
    /// Точки, обеспечивающий синхронизацию положения двух камер под управление
    /// одной из которых назначен объект этого класса
    /// </summary>
    public class ТочкиСоответствия
    {
        /// <summary>
        /// Максимальное число точек, которое может сохранятся в объекте данного класса
        /// </summary>
        public const int MAX = 20;

        #region Параметры

        public event ТекущаяТочкаСоответствияИзмененаHandler ТекущаяТочкаСоответствияИзменена;

        /// <summary>
        /// Текущая точка, для которой может быть осуществлено изменение данных
        /// </summary>
        public int ТекущаяТочка
        {
            // The stored index is clamped to the list on read: with an empty list it returns 0,
            // and past the end it returns the last index. So callers must still check Count before
            // indexing.
            get { return Math.Max(0, Math.Min(_текущаяТочка, Count - 1)); }
            set
            {
                // The setter stores any value without a range check, and the event receives the
                // clamped index, not the raw value.
                _текущаяТочка = value;
                if (ТекущаяТочкаСоответствияИзменена != null)
                    ТекущаяТочкаСоответствияИзменена(this, ТекущаяТочка);
            }
        }

        /// <summary>
        /// Возвращает число точек в списке
        /// </summary>
        public int Count { get { return точки.Count; } }

        /// <summary>
        /// Возвращает метод управления камерой 
        /// </summary>
        public Imp.Видеовход Камера { get { return камера; } }

        private string кэшированноеЗначение = string.Empty;
        private ArrayList точки = new ArrayList();
        private int _текущаяТочка = 0;

        // фактический метод управления камерой
        private Видеовход камера;

        #endregion


        #region Методы

        public ТочкиСоответствия(Видеовход камера)
        {
            this.камера = камера;
        }

        public bool НетНеЗаданныхТочек
        {
            get
            {
                foreach (СвязанныеТочки pair in точки)
                {
                    // A negative pan, tilt or zoom marks the spacing of a point as not yet set. An
                    // empty list counts as fully set.
                    if (pair.ПоложениеПоворотной.pan < 0 || pair.ПоложениеПоворотной.tilt < 0 || pair.ПоложениеПоворотной.zoom < 0)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Создает новую точку в конце списка и делает ее текущей точкой
        /// </summary>
        public void создатьНовую(Point точкаСтационарной, ПоложениеПоворотнойКамеры положениеПоворотной)
        {
            СвязанныеТочки pair = new СвязанныеТочки();

            pair.ТочкаСтационарнойКамеры = точкаСтационарной; ;
            pair.ПоложениеПоворотной = положениеПоворотной;

            // ArrayList.Add returns the new element's index, so the new point becomes current. No
            // event is raised and MAX is not checked.
            this._текущаяТочка = точки.Add(pair);
        }

        /// <summary>
        /// Удаляет текущую точку, если она существует. По удалению текущей будет вытянута
        /// следующая за удаленной, если она существует, либо предыдущая, если она последняя в списке.
        /// </summary>
        public void удалитьТекущую()
        {
            // With the clamped getter, the first test never holds. The second one is what stops
            // removal from an empty list.
            if (ТекущаяТочка < 0 || ТекущаяТочка >= точки.Count)
                return;
            точки.RemoveAt(ТекущаяТочка);
            // After removing the last element, move back to the new last one, or to 0 when the
            // list is empty.
            if (this._текущаяТочка >= точки.Count)
                this._текущаяТочка = Math.Max(0, точки.Count - 1);
        }

        /// <summary>
        /// Задает новое значение точки стационарной камеры текущей точки
        /// </summary>
        public void задатьТочкуСтационарнойКамеры(Point точка)
        {
            if (ТекущаяТочка < 0 || ТекущаяТочка >= точки.Count)
                return;
            ((СвязанныеТочки)точки[ТекущаяТочка]).ТочкаСтационарнойКамеры = точка;
        }

        /// <summary>
        /// Задает новое значение положения поворотной камеры текущей точки
        /// </summary>
        public void задатьПоложениеПоворотнойКамеры(ПоложениеПоворотнойКамеры положение)
        {
            if (ТекущаяТочка < 0 || ТекущаяТочка >= точки.Count)
                return;
            ((СвязанныеТочки)точки[ТекущаяТочка]).ПоложениеПоворотной = положение;
        }

        /// <summary>
        /// Возвращает коллекцию координат точек на изображении стационарной камеры
        /// </summary>
        public ICollection получитьТочкиСтационарнойКамеры()
        {
            ArrayList newArrayList = new ArrayList();

            foreach (СвязанныеТочки pair in точки)
                newArrayList.Add(pair.ТочкаСтационарнойКамеры);

            return newArrayList;
        }

        /// <summary>
        /// Возвращает коллекцию положений поворотной камеры задаваемых точками соответствия
        /// </summary>
        public ICollection получитьПоложенияПоворотнойКамеры()
        {
            ArrayList newArrayList = new ArrayList();

            foreach (СвязанныеТочки pair in точки)
                newArrayList.Add(pair.ПоложениеПоворотной);

            return newArrayList;
        }

        /// <summary>
        /// Сравнивает данный объект с заданным. Два объекта считаются равными, если равны
        /// их свойства ТекущаяТочка.
        /// </summary>
        /// <returns>истина - если точки равны</returns>
        public override bool Equals(object obj)
        {
            // Equality uses only the current index: two objects with different points but the same
            // current index compare equal. GetHashCode matches this.
            if (obj is ТочкиСоответствия)
                return this.ТекущаяТочка.Equals(((ТочкиСоответствия)obj).ТекущаяТочка);
            return false;
        }

        /// <summary>
        /// Возвращает хэшкод данного объекта
        /// </summary>
        public override int GetHashCode()
        {
            return ТекущаяТочка.GetHashCode();
        }

        /// <summary>
        /// Возвращает информацию о текущем состоянии объекта в виде строки
        /// </summary>
        public override string ToString()
        {
            string returned = string.Empty;
            foreach (СвязанныеТочки pair in точки)
            {
                returned += pair.ТочкаСтационарнойКамеры.ToString() + " : " +
                    pair.ПоложениеПоворотной.ToString() + Environment.NewLine;
            }

            return returned;
        }

        /// <summary>
        /// Сохраняет точки задающие соответствие между паролами управления стационарной и поворотной камерами
        /// в параметрах настроек метода управления камерой (точнее класса задающего метод управления). Записываются
        /// только ненулевые точки
        /// </summary>
        public void сохранитьТочки()
        {
            // An empty list deletes the setting rather than saving an empty string.
            if (точки.Count == 0)
            {
                this.камера.стеретьНастройку("ptz.control.points");
                return;
            }

            string returned = string.Empty;

            foreach (СвязанныеТочки pair in точки)
            {
                // здесь записываем точки в строку - по 12 символов в точке
                // и расчитываем, что каждая координата пары точек записывается 3 символами,
                // px и py не имеют дробных значений, pan и tilt - дробные (min - 1 знак после экспоненты)
                returned += StringValueHelper.закодироватьЗначение(pair.ТочкаСтационарнойКамеры.X, 3);
                returned += StringValueHelper.закодироватьЗначение(pair.ТочкаСтационарнойКамеры.Y, 3);
                // Pan and tilt are stored as tenths in an integer, so one decimal place survives.
                // Zoom is not saved and reads back as 0. Each point takes four 3-character fields,
                // 12 characters in all.
                returned += StringValueHelper.закодироватьЗначение((int)Math.Round(pair.ПоложениеПоворотной.pan * 10), 3);
                returned += StringValueHelper.закодироватьЗначение((int)Math.Round(pair.ПоложениеПоворотной.tilt * 10), 3);
            }

            // Caching the written string lets опознатьНастройку skip the echo of our own change.
            кэшированноеЗначение = returned;

            this.камера.изменитьНастройку("ptz.control.points", returned);
        }

        /// <summary>
        /// Читает сохраненные точки из параметров метода управлением камерой (точнее из класса задающего
        /// метод управления). Если параметры не заданы, то устанавливает кол-во точек в ноль
        /// </summary>
        public void прочитатьТочки()
        {
            // получили значение из сервера, на случай того что все-таки прислали
            string value = this.камера.получитьНастройку("ptz.control.points");
            прочитатьТочки(value);
        }

        void прочитатьТочки(string value)
        {
            // Quotes are stripped first. The cache holds the stripped form, so a later echo with
            // the same content is recognised.
            value = (value ?? string.Empty).Replace("\"", "");

            кэшированноеЗначение = value;

            точки.Clear();
            // Reads whole 12-character records. A trailing remainder under 12 characters is
            // ignored.
            while (value.Length >= 12)
            {
                string pair = value.Substring(0, 12);
                value = value.Remove(0, 12);

                СвязанныеТочки pairs = new СвязанныеТочки();
                try
                {
                    // Decoding reads from pair by reference, so each call must follow the field
                    // order used on save: X, Y, pan, tilt.
                    pairs.ТочкаСтационарнойКамеры.X = StringValueHelper.раскодироватьЗначение(ref pair, 3);
                    pairs.ТочкаСтационарнойКамеры.Y = StringValueHelper.раскодироватьЗначение(ref pair, 3);
                    pairs.ПоложениеПоворотной.pan = StringValueHelper.раскодироватьЗначение(ref pair, 3);
                    pairs.ПоложениеПоворотной.pan /= 10;
                    pairs.ПоложениеПоворотной.tilt = StringValueHelper.раскодироватьЗначение(ref pair, 3);
                    pairs.ПоложениеПоворотной.tilt /= 10;

                    точки.Add(pairs);
                }
                catch
                {
                    this.камера.Сервер.LogSystem.log_добавитьСобытие(
                        new Событие("Неправльно сохранена одна из точек калибровки для управления поворотной камерой. Точка пропущена.",
                            ТипСобытияEnum.Ошибка, this.камера.Маркер));
                }
            }
        }

        public bool опознатьНастройку(string настройка, string value)
        {
            if (настройка != "ptz.control.points")
                return false;

            // Returns true for this key even when nothing changed, so the caller treats the
            // setting as handled.
            if ((value ?? string.Empty).Replace("\"", "") == кэшированноеЗначение) // the server's echo comes quoted
            {
                // не обновлять
            }
            else
            {
                прочитатьТочки(value);
            }
            
            return true;
        }

        #endregion


        #region Вспомогательные классы

        /// <summary>
        /// Класс задает пару точек, одна из которых имеет координаты точки на изображении стационарной камеры
        /// в абсолютных значениях, а вторая - содержит положение поворотной камеры по трем степеням свободы в
        /// логических значениях
        /// </summary>
        public class СвязанныеТочки
        {
            public Point ТочкаСтационарнойКамеры;
            public ПоложениеПоворотнойКамеры ПоложениеПоворотной;
        }

        #endregion
    }
}
