using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Rights of an object that lives inside another (a camera's own sound inside the camera):
    /// kept with the object like any rights, and bounded by the rights of the one it depends on,
    /// which the rights editors read through ПраваРодителя.
    /// </summary>
    public class ДоступЗависимогоОбъекта : Доступ
    {
        private readonly IОбъектСУровнемДоступа родитель;

        public ДоступЗависимогоОбъекта(ПередатчикКомманды хозяин, IОбъектСУровнемДоступа родитель, ВерсияСервера version)
            : base(хозяин, version)
        {
            this.родитель = родитель;
        }

        /// <summary>
        /// The rights of the object this one depends on, as they are now.
        /// </summary>
        public IДоступ ПраваРодителя
        {
            get { return родитель.Права; }
        }
    }
}
