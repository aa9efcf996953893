using System.Runtime.InteropServices;
using vi;


namespace Codecs
{
	#region Интерфелйс режиема работы
    /// <summary>
    /// Pack = 1 and Sequential layout fix the field order and offsets for native code; reordering
    /// or adding fields changes the layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct decompress_struct
	{
		/// <summary>
		/// Marshalled as a pointer-sized integer so the native side sees a handle-sized field.
		/// </summary>
		[MarshalAs(UnmanagedType.SysUInt)]
		int cinfo;

		unsafe public void* input_buf;
		public int datasize;
		unsafe public void* output_buf;

		public int image_width;
		public int image_height;

		public J_COLOR_SPACE jpeg_color_space;
		public J_COLOR_SPACE out_color_space;
		public double output_gamma;
		public sbyte brightness;
		public sbyte contrast;
		public int output_width;
		public int output_height;

		byte smooth;
        /// <summary>
        /// Native pointers; the caller must keep the target memory pinned or unmanaged for the
        /// whole call.
        /// </summary>
        unsafe public int* gistogram;
        unsafe public byte* motionGraph;
    }

    /// <summary>
    /// Values are positional from 0, so the order must match the native enum.
    /// </summary>
    public enum J_COLOR_SPACE
    {
        JCS_UNKNOWN,
        JCS_GRAYSCALE,
        JCS_RGB,		/* red/green/blue as specified by the RGB_RED, RGB_GREEN, RGB_BLUE, and RGB_PIXELSIZE macros */
        JCS_YUVH2V2,	/* Y/Cb/Cr (also known as YUV), subsampling: H2V2 */
        JCS_YUVH2V1,	/* Y/Cb/Cr (also known as YUV), subsampling: H2V1 */
        JCS_IYUV,
        /* the names the decoders give the same layouts */
        JCS_RGB32 = JCS_RGB,
        JCS_YCbCr = JCS_YUVH2V2,
        JCS_YCCK = JCS_IYUV,
        JCS_YCbCr_H2V2 = JCS_YUVH2V2, JCS_YCbCr_H2V1 = JCS_YUVH2V1, JCS_YCbCr_IYUV = JCS_IYUV
    }
	#endregion

    public interface ICodecSetting
    {
        sbyte Brightness { get; set; }
        sbyte Contrast { get; set; }
        double Gamma { get; set; }
        int[] Gistogram { get; set; }
        byte[] MotionGraph { get; set; }
        NamedObject MotionGraph_SyncRoot { get; }
        /// <summary>
        /// Lookup table; read-only here.
        /// </summary>
        byte[] LUT { get; }
    }
}
