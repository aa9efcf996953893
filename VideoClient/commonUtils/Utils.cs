using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace commonUtils
{
    /// <summary>
    /// Small helpers shared by the client: index checks, list removal, array equality, enum
    /// descriptions and service lookup.
    /// </summary>
    public static class Utils
    {
        public static bool InRange(int index, ICollection collection)
        {
            return collection != null && index >= 0 && index < collection.Count;
        }

        public static bool IsValidIndexOf(int index, ICollection collection)
        {
            return InRange(index, collection);
        }

        /// <summary>
        /// The same checks for the generic lists (IList&lt;T&gt; is no ICollection).
        /// </summary>
        public static bool IsValidIndexOf<T>(int index, IList<T> list)
        {
            return list.InRange(index);
        }

        public static bool InRange<T>(this IList<T> list, int index)
        {
            return list != null && index >= 0 && index < list.Count;
        }

        public static void RemoveItems<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Remove(item);
        }

        public static void RemoveItems(IList list, IEnumerable items)
        {
            foreach (object item in items)
                list.Remove(item);
        }

        public static bool equals<T>(T[] a, T[] b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null || a.Length != b.Length)
                return false;
            var comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < a.Length; i++)
                if (!comparer.Equals(a[i], b[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// The text of the value's Description attribute, else its name.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                    return attributes[0].Description;
            }
            return value.ToString();
        }

        public static bool GetService<T>(IServiceProvider serviceProvider, out T service) where T : class
        {
            service = serviceProvider == null ? null : serviceProvider.GetService(typeof(T)) as T;
            return service != null;
        }

        /// <summary>
        /// f over values that may be missing: null when both are, the present one when one is.
        /// </summary>
        public static Func<T?, T?, T?> Lift<T>(Func<T, T, T> f) where T : struct
        {
            return (a, b) => a == null ? b : b == null ? a : f(a.Value, b.Value);
        }

        /// <summary>
        /// Orders addresses by their bytes, then by port.
        /// </summary>
        public static int Compare(Domination.Net.IPAddress a, Domination.Net.IPAddress b)
        {
            byte[] x = a.Address.GetAddressBytes(), y = b.Address.GetAddressBytes();
            if (x.Length != y.Length)
                return x.Length.CompareTo(y.Length);
            for (int i = 0; i < x.Length; i++)
                if (x[i] != y[i])
                    return x[i].CompareTo(y[i]);
            return a.Port.CompareTo(b.Port);
        }
    }
}
