/*
 * Adapts the main form's local security handling to ILocalSecurityManager. applySecuritySettings
 * builds a configurable policy from three flags and installs it on the form, and the menu-item
 * property reads and writes the form's own property directly.
 */
using ВидеоКлиент;
using ВидеоКлиент.Security;

namespace Domination
{
    /// <summary>
    /// Обертка вокруг объекта управления локальной безопасностью.
    /// </summary>
    public class LocalSecurityManager : ILocalSecurityManager
    {
        #region Файда

        private главнаяФорма главнаяФорма;

        #endregion Файда

        #region Иницализация
        public LocalSecurityManager(главнаяФорма главнаяФорма)
        {
            this.главнаяФорма = главнаяФорма;
        }
        #endregion Иницализация

        #region Реализация domination.ILocalSecurityManager
        void ILocalSecurityManager.applySecuritySettings(bool records, bool profile, bool login )
        {
            // Each call builds a new policy object and installs it, so only the three flags given
            // here are set on it; the form's current policy object is not modified.
            ПолитикаБезопасностиНастраиваемая пбн = ПолитикаБезопасностиНастраиваемая.создать(string.Empty);
            пбн.СнимкиЗаписьЭкспорт = records;
            пбн.Профиль = profile;
            пбн.ВходВСистему = login;
            главнаяФорма.установитьПолитикуБезопасности(пбн);
        }

        bool ILocalSecurityManager.LocalSecurityMenuItemEnabled
        {
            get
            {
                return главнаяФорма.LocalSecurityMenuItemEnabled;
            }
            set
            {
                главнаяФорма.LocalSecurityMenuItemEnabled = value;
            }
        }        
        #endregion Реализация domination.ILocalSecurityManager
    }
}
