namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Инструмент по работе с авторизацией.
    /// </summary>
    public interface ILoginManager
    {
        /// <summary>
        /// Credentials exposed read-only; callers cannot change them through this contract.
        /// </summary>
        string Name { get; }
        string Password { get; }
    }
}
