/*
 * Defines the decoder vendor and audio codec enums, using ComponentModel attributes for display
 * text and for hiding alias members.
 */
using System.ComponentModel;

namespace Decoders
{
    #region Тип декодера
    public enum DecoderType { HikVision = 0, Dahua=1 }
	#endregion

	#region Тип декодера аудио
	/// <summary>
	/// Стандарты декодера аудио
	/// </summary>
	public enum AudioCodecType
	{
		G711_uLaw = 0,
		G726_24kbps = 1,
		G726_32kbps = 2,
		G726_40kbps = 3,
		/// <summary>
		/// Description supplies the display text shown in place of the member name.
		/// </summary>
		[Description( "16-bit PCM MSB" )]
		MSB_16bit = 4,
		[Description( "16-bit PCM LSB" )]
		LSB_16bit = 5,
		G711_aLaw = 6,
        [Description("Автоматически")]
        Autodetect = 7,
        /// <summary>
        /// Disable is -1, so it is the only negative member and falls outside the 0–7 codec range.
        /// </summary>
        [Description("Выключен")]
        Disable = -1,
        /// <summary>
        /// Each Browsable(false) member shares the value of an earlier member, so it compares equal
        /// to that member and stays hidden from property browsers.
        /// </summary>
        [Browsable(false)] PCM_uLaw = G711_uLaw,
        [Browsable(false)] PCM_aLaw = G711_aLaw,
        [Browsable(false)] G726_24 = G726_24kbps,
        [Browsable(false)] G726_32 = G726_32kbps,
        [Browsable(false)] G726_40 = G726_40kbps,
        [Browsable(false)] PCM_16bit_BigEndian = MSB_16bit,
        [Browsable(false)] PCM_16bit_LittleEndian = LSB_16bit,
	}
	#endregion
}
