/*
 * Declares an exception type with no state of its own; each constructor passes its arguments
 * straight to Exception.
 */
using System;

namespace ВидеоКлиент.Imp.ZenroRixRegistrator
{
    public class RegistratorSDKException : Exception
    {
        public RegistratorSDKException ( )
           : base ()
        {

        }

        public RegistratorSDKException ( string message )
           : base ( message )
        {

        }

        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public RegistratorSDKException ( string message, System.Exception inner )
           : base ( message, inner )
        {

        }
    }
}
