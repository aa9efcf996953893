/*
 * Exception with no message of its own; it signals by its type alone.
 */
using System;

namespace Alrelin.BL.Exeptions
{
    public class ServerNotFoundException : Exception
    {
		public ServerNotFoundException()
		{ }
    }
}
