/*
 * Plain data record pairing an index with alarm, motion, record and audio mask fields. The full
 * constructor stores its ex_sound argument in ext_audio_mask, and the empty constructor leaves
 * every field zero.
 */
namespace packetParser {
	public class TStorageItemRecord {
		public int index;
		public ushort alarmmask;
		public ushort motionmask;
		public ushort recordmask;
		public byte hw_audio_mask;
		public ushort ext_audio_mask;

		public TStorageItemRecord() {}
		
		public TStorageItemRecord(int index, ushort alarmmask, ushort motionmask, ushort recordmask, byte hw_audio_mask, ushort ex_sound) {
			this.index = index;
			this.alarmmask = alarmmask;
			this.motionmask = motionmask;
			this.recordmask = recordmask;
			this.hw_audio_mask = hw_audio_mask;
			this.ext_audio_mask = ex_sound;
		}
	}
}
