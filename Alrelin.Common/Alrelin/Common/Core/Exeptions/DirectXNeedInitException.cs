/*
 * An exception type with no message or data of its own.
 */
using System;

namespace Alrelin.Common.Core.Exeptions
{
	class DirectXNeedInitException : Exception
	{
		public DirectXNeedInitException(  ):  base()
		{}
	}
}
