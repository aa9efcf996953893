/*
 * An exception carrying the unsigned HRESULT that CheckHresult found non-zero.
 */
using System;

namespace Alrelin.Common.Core.Exeptions
{
	public class DDException : Exception
	{
		uint _hres;

		public DDException(uint hres )
		{
			_hres = hres;
		}

		public uint HResult
		{
			get { return this._hres; }
		}

	}
}
