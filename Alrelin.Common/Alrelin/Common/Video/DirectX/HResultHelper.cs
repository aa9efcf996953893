/*
 * Builds DirectDraw-style HRESULTs by putting the severity in bit 31, the facility at bit 16 and
 * the code in the low bits. CheckHresult throws DDException for any non-zero result.
 */
namespace Alrelin.Common.Video.DirectX
{
	public class HResultHelper
	{
		private const uint _FACDD            = 0x876;
		private const uint SUCCESS_HRES = 0x00000000;

		public static readonly uint DDERR_UNSUPPORTEDMODE = MAKE_DDHRESULT(590);
		/// <summary>
		/// 450 is 0x1C2, giving 0x80000000 | 0x08760000 | 0x1C2 = 0x887601C2, the same value as
		/// Surface.DDERR_SURFACELOST.
		/// </summary>
		public static readonly uint DDERR_SURFACELOST = MAKE_DDHRESULT(450);

		public static uint MAKE_HRESULT(uint sev, uint fac, uint code)
		{
			return ( (uint) (((uint)(sev)<<31) | ((uint)(fac)<<16) | ((uint)(code))) );
		}

		
		public static uint MAKE_DDHRESULT(uint code)
		{
			return MAKE_HRESULT( 1, _FACDD, code );
		}


		public static void  CheckHresult(uint hresult)
		{
			if(hresult != SUCCESS_HRES)
				throw new  Core.Exeptions.DDException(hresult);		
		}
	}
}
