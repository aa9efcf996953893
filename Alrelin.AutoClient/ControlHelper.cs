/*
 * Sets a property on a WinForms control from any thread. The property is passed as a lambda, and
 * its setter is found by name through reflection. A call made off the control's thread is
 * marshalled with Invoke back into this same method.
 */
using System;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Reflection;

namespace Alrelin.AutoClient
{
    public static class ControlHelper
    {
        /// <summary>
        /// Matches the signature of SetPropertyThreadSafe, so Invoke can call that method again on
        /// the control's thread.
        /// </summary>
        private delegate void SetPropertyThreadSafeDelegate<TResult>(Control @this,
                                                                     Expression<Func<TResult>> property,
                                                                     TResult value);

        public static void SetPropertyThreadSafe<TResult>(this Control @this, Expression<Func<TResult>> property,
                                                          TResult value)
        {
            var propertyInfo = (property.Body as MemberExpression).Member as PropertyInfo;

            @this.GetType().IsSubclassOf(propertyInfo.ReflectedType);

            if (propertyInfo == null)
            {
                throw new ArgumentException("The lambda expression 'property' must reference a valid property on this Control.");
            }

            if (@this.InvokeRequired)
            {
                // Invoke blocks until the control's thread has run the call. On that thread
                // InvokeRequired is false, so the else branch assigns the value.
                @this.Invoke(new SetPropertyThreadSafeDelegate<TResult>(SetPropertyThreadSafe),
                            new object[] {@this, property, value});
            }
            else
            {
                // Looks up the setter by name on the control's runtime type; for example, () =>
                // label.Text gives the name "Text".
                @this.GetType()
                    .InvokeMember(propertyInfo.Name, BindingFlags.SetProperty, null, @this, new object[] {value});
            }
        }
    }

}
