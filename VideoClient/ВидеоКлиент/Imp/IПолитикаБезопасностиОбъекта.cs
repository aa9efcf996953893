/*
 * Declares security policies as four boolean permissions tied to an object. A settings variant
 * adds whether the policy depends on the connection, plus the server's policy and object. A
 * composite variant adds the policy of a subordinate object, and the last interface combines both
 * variants.
 */
using vi;

namespace ВидеоКлиент.Imp
{
	public interface IПолитикаБезопасностиОбъекта
	{
		bool Подключение { get; }
        bool Настройка { get; }
        bool Воспроизведение_Архива { get; }
        bool Управление { get; }

        IОбъектСУровнемДоступа Объект { get; }
	}

    /// <summary>
    /// Политика безопасности объекта при настройке. Может зависеть от подключения.
    /// </summary>
    public interface IПолитикаБезопасностиОбъектаДляНастройки : IПолитикаБезопасностиОбъекта
    {
        bool ЗависимостьОтПодключения { get; }
        IПолитикаБезопасностиОбъекта ПолитикаСервера { get; }
        IОбъектСУровнемДоступа Сервер { get; }
    }

    public interface IПолитикаБезопасностиСоставногоОбъекта : IПолитикаБезопасностиОбъекта
    {
        IПолитикаБезопасностиОбъекта ПолитикаБезопасностиПодчинённогоОбъекта { get; }
    }

    public interface IПолитикаБезопасностиСоставногоОбъектаДляНастройки : IПолитикаБезопасностиОбъектаДляНастройки, IПолитикаБезопасностиСоставногоОбъекта
    {
        /// <summary>
        /// The new modifier hides the inherited subordinate-policy property with a narrower type,
        /// so callers through this interface get the settings variant.
        /// </summary>
        new IПолитикаБезопасностиОбъектаДляНастройки ПолитикаБезопасностиПодчинённогоОбъекта { get; }
    }
}
