namespace DominationAnalytics.Tools
{
    public static class ObjectExtensions
    {
        /// <summary>The object as T, or null when it is not one.</summary>
        public static T As<T>(this object obj) where T : class => obj as T;
    }
}
