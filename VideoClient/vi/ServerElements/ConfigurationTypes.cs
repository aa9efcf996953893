/*
 * Names two configuration kinds as static string fields, which are reassignable.
 */
namespace vi.ServerElements
{
    public static class ConfigurationTypes
    {
        #region Constants

        public static string System = "current";
        public static string User = "user";

        #endregion
    }
}
