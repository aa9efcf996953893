using System;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Класс представляет собой учетную запись НА СЕРВЕРЕ (либо открепленную группу камер)
    /// Имя и пароль пользователя сохраняются в серверных параметрах
    /// </summary>
	public class УчётнаяЗаписьНаIPКамере : УчётнаяЗаписьBase
	{
		#region Наименования

		public override string строкаИмени { get { return "username"; } }
		public override string строкаПароля { get { return "cam_password"; } }

		/// <summary>
		/// Имя для входа
		/// </summary>
		public override string Имя
		{
			get { return base.Имя; }
			set
			{
				// Re-assigning the same name does nothing and raises no AccountChange.
				if (this.Имя == value)
					return;
				base.Имя = value;
				if (AccountChange != null)
					AccountChange(this);
			}
		}

		public string ПолучитьПароль()
		{
			return получитьНастройку(строкаПароля);
		}

		/// <summary>
		/// Пароль для входа
		/// </summary>
		public override string Пароль
		{
			get
			{
				// The getter always returns an empty string. The stored password is available
				// through ПолучитьПароль.
				return string.Empty;
			}
			set
			{
				// Raises AccountChange only on a real change. Per its name, the helper below
				// removes the setting when the value is empty.
				if (ПолучитьПароль() == value)
					return;

				ИзменитьНастройкуИлиУдалитьЕслиEmpty(строкаПароля, value);
				if (AccountChange != null)
					AccountChange(this);
			}
		}

		#endregion

		public event Action<УчётнаяЗаписьНаIPКамере> AccountChange;

		/// <summary>
		/// Конструктор
		/// </summary>
		public УчётнаяЗаписьНаIPКамере(ПередатчикКомманды передатчик) : base(передатчик)
		{
		}
	}
}
