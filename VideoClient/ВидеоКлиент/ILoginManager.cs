namespace ВидеоКлиент
{
    /// <summary>
    /// The login of the client under the name its host programs and the server commands use (the
    /// ActiveX control asks the client form for it); the same as the logic's login manager.
    /// </summary>
    public interface ILoginManager : Логика.ILoginManager
    {
        /// <summary>After a re-login (the new user's profile is loaded).</summary>
        event System.Action OnReLogin;

        /// <summary>The user logged out.</summary>
        event System.Action OnLogout;
    }
}
