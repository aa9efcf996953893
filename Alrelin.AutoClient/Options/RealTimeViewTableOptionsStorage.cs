using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace Alrelin.AutoClient.Options
{
    /// <summary>
    /// Класс для раобты с коллекционером настроек отображения столбцов прогонов
    /// </summary>
    public class RealTimeViewTableOptionsStorage
    {
        /// <summary>
        /// перечисление, соответствующее индексам битов
        /// </summary>
        private enum Indexes
        {
            allow = 0,
            carNo,
            time,
            channel,
            direction,
            owner,
            group,
            mark,
            model,
            needColor,
            /// <summary>
            /// Number of flags; it must stay last. Both the string length and the bit array size
            /// depend on it.
            /// </summary>
            COUNT
        }

        /// <summary>
        /// Битовое поле для хранения переменных
        /// </summary>
        private BitArray _bitArray;

        /// <summary>
        /// Отображать ли разрешающие прогоны
        /// </summary>
        public bool Allow
        {
            get
            {
                return _bitArray.Get((int)Indexes.allow);
            }
            set
            {
                _bitArray.Set((int)Indexes.allow, value);
            }
        }

        /// <summary>
        /// Отображать ли номера ТС
        /// </summary>
        public bool CarNo
        {
            get
            {
                return _bitArray.Get((int)Indexes.carNo);
            }
            set
            {
                _bitArray.Set((int)Indexes.carNo, value);
            }
        }
        
        /// <summary>
        /// Отображать ли время проезда
        /// </summary>
        public bool Time
        {
            get
            {
                return _bitArray.Get((int)Indexes.time);
            }
            set
            {
                _bitArray.Set((int)Indexes.time, value);
            }
        }

        /// <summary>
        /// Отображать ли вид отображаемых каналов
        /// </summary>
        public bool Channel
        {
            get
            {
                return _bitArray.Get((int)Indexes.channel);
            }
            set
            {
                _bitArray.Set((int)Indexes.channel, value);
            }
        }

        /// <summary>
        /// Отображать ли направление ТС
        /// </summary>
        public bool Direction
        {
            get
            {
                return _bitArray.Get((int)Indexes.direction);
            }
            set
            {
                _bitArray.Set((int)Indexes.direction, value);
            }
        }
        
        /// <summary>
        ///  Отображать ли владельца
        /// </summary>
        public bool Owner
        {
            get
            {
                return _bitArray.Get((int)Indexes.owner);
            }
            set
            {
                _bitArray.Set((int)Indexes.owner, value);
            }
        }

        /// <summary>
        /// Отображать ли группу ТС
        /// </summary>
        public bool Group
        {
            get
            {
                return _bitArray.Get((int)Indexes.group);
            }
            set
            {
                _bitArray.Set((int)Indexes.group, value);
            }
        }

        /// <summary>
        /// Отображать ли марку ТС
        /// </summary>
        public bool Mark
        {
            get
            {
                return _bitArray.Get((int)Indexes.mark);
            }
            set
            {
                _bitArray.Set((int)Indexes.mark, value);
            }
        }

        /// <summary>
        /// Отображать ли модель ТС
        /// </summary>
        public bool Model
        {
            get
            {
                return _bitArray.Get((int)Indexes.model);
            }
            set
            {
                _bitArray.Set((int)Indexes.model, value);
            }
        }

        /// <summary>
        /// Отображать ли цвет ТС
        /// </summary>
        public bool NeedColor
        {
            get
            {
                return _bitArray.Get((int)Indexes.needColor);
            }
            set
            {
                _bitArray.Set((int)Indexes.needColor, value);
            }
        }

        /// <summary>
        /// Вывести логическое значение по индексу в заранее выделенный StringBuilder
        /// </summary>
        /// <param name="builder">Экземпляр StringBuilder</param>
        /// <param name="index">Индекс в битовом поле</param>
        private void AddVal(StringBuilder builder, int index)
        {
            if(_bitArray.Get(index))
            {
                builder.Append("1 ");
            }
            else
            {
                builder.Append("0 ");
            }
        }

        /// <summary>
        /// Преобразует состояние класса в строку
        /// </summary>
        /// <returns>Строка, содержащая 1, если параметр был установлен в true, и 0, если параметр был установлен в false.
        /// Каждый следующий параметр отделяется пробелом</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // Each digit is followed by a space, so the final trim below always leaves one space
            // between digits.
            for (int i = 0; i < (int)Indexes.COUNT; ++i)
            {
                AddVal(builder, i);
                
            }
            
            //удаляем последний пробел
            return builder.ToString(0, builder.Length - 1);
        }

        /// <summary>
        /// Генерирует настройки из строки
        /// </summary>
        /// <param name="val">Строка, содержащая параметры для разбора</param>
        /// <remarks>Порядок параметров строки соответствует порядку в перечислении Indexes</remarks>
        public RealTimeViewTableOptionsStorage(string val)
        {
            _bitArray = new BitArray((int)Indexes.COUNT);

            try
            {
                // A double space yields an empty field, and the parse then fails into the
                // defaults.
                string[] result = val.Split(' ');

                if (result.Length != (int)Indexes.COUNT)
                {
                    throw new Exception();
                }

                for (int i = 0; i < (int)Indexes.COUNT; ++i)
                {
                    // Any non-zero number counts as true, so "2" is read as 1.
                    bool exp = int.Parse(result[i]) == 0 ? false : true;

                    _bitArray.Set(i, exp);
                }
            }
            catch (Exception)
            {
                //устанавливаем все кроме цвета, который нужен только для выделения разрешающих прогонов, и разрешат/запретит
                //устанавливает параметры
                for(int i = 0; i < (int)Indexes.allow + 5; ++i)
                {
                    _bitArray.Set(i, true);
                }

                //выключаем все ненужные элементы
                for(int i = (int)Indexes.allow + 5; i < (int)Indexes.COUNT; ++i)
                {
                    _bitArray.Set(i, false);
                }
            }

            
        }
    }
}
