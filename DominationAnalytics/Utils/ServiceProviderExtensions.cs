using System;

namespace DominationAnalytics.Utils
{
    public static class ServiceProviderExtensions
    {
        /// <summary>
        /// The service of type T that the client hands the plug-in, or null when it has none.
        /// </summary>
        public static void GetService<T>(this IServiceProvider serviceProvider, out T service) where T : class
        {
            service = serviceProvider.GetService(typeof(T)) as T;
        }
    }
}
