/*
 * Wraps the camera descriptions and the table from old to new model indexes that
 * IPCamDescriptionsReader builds from a directory. Read errors go to the given log system as
 * system-error events. Callers look up a description by model type or translate a stored model
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace vi {
	public class IPCamDescriptionList : IEnumerable<IPCamDescription> {
		/// <summary>
		/// Indexes from the descriptions file are shifted by this amount. For example, file number
		/// 5 becomes model 8196.
		/// </summary>
		public const int IPCamIndexOffset = 8191;

		private readonly List<IPCamDescription> list;
	    private readonly Dictionary<int, int> oldModelTable;

	    public IPCamDescription this[IPCamModelType model]
	    {
		    get
		    {
			    // Linear search. Returns null when no description has this index.
			    return list.FirstOrDefault(desc => desc.Index == (int)model);
		    }
	    }

		public Int32 Translate(Int32 index) {
			int new_index;
			// An index with no translation rule is returned unchanged.
			if(oldModelTable.TryGetValue(index, out new_index))
				return new_index;
			return index;
		}

		public IPCamDescriptionList(string path, ILogSystem logSystem)
		{
			Action<string> logError = msg => logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
			IPCamDescriptionsReader.Read(path, logError, out list, out oldModelTable);
		}

	    public static bool IsRTSP_H264(IPCamModelType value)
	    {
	        // Any model value at or above the offset comes from the descriptions file.
	        return (int)value >= IPCamIndexOffset;
	    }

	    public IEnumerator<IPCamDescription> GetEnumerator() {
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return list.GetEnumerator();
		}

        public const int XmRegD1Index = 14772;
		public const int XmRegAHDIndex = 15467;
		public const int XmRegD1Channel = 15163;
		public const int XmRegAHDChannel = 16382;
		public const int DAHUARegIndex = 16476;
		public const int DAHUARegChannelIndex = DAHUARegIndex + 29;
		public const int DominationDahuaEncoderIndex = 18719;
		public const int DominationDahuaChannelIndex = DominationDahuaEncoderIndex + 1;
    }
}
