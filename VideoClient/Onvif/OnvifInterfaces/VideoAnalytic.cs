/*
 * Exposes the cell motion settings inside an ONVIF video analytics configuration as typed
 * properties. MotionDetectorManager finds the first CellMotionDetector rule and CellMotionEngine
 * module and reads and writes their parameter items by position. It also converts the rule's mask
 * between its stored text and cell bits: bits are packed into bytes most significant first,
 * compressed with PackbitEncoder, then Base64 encoded. VideoAnalytic pairs a configuration with a
 * manager over the same object.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Onvif.Services;

namespace Onvif.OnvifInterfaces
{
    public class MotionDetectorManager : IMotionDetectorManager
    {
        private readonly VideoAnalyticsConfiguration _vac;

        public MotionDetectorManager(VideoAnalyticsConfiguration vac)
        {
            _vac = vac;
        }
        /// <summary>
        /// Returns true only when a CellMotionDetector rule has simple items and a CellMotionEngine
        /// module has element items. Any missing level yields false instead of an exception.
        /// </summary>
        public bool HasDetector
        {
            get
            {
                if (_vac.RuleEngineConfiguration == null)
                    return false;
                if (_vac.RuleEngineConfiguration.Rule == null)
                    return false;
                if (!_vac.RuleEngineConfiguration.Rule.Any(r => r.Type.Name.ToString() == "CellMotionDetector"))
                    return false;
                if (_vac.RuleEngineConfiguration.Rule.First(r => r.Type.Name.ToString() == "CellMotionDetector").Parameters.SimpleItem == null)
                    return false;
                if (!_vac.RuleEngineConfiguration.Rule.First(r => r.Type.Name.ToString() == "CellMotionDetector").Parameters.SimpleItem.Any())
                    return false;

                if (_vac.AnalyticsEngineConfiguration == null)
                    return false;
                if (_vac.AnalyticsEngineConfiguration.AnalyticsModule == null)
                    return false;
                if (!_vac.AnalyticsEngineConfiguration.AnalyticsModule.Any(r => r.Type.Name == "CellMotionEngine"))
                    return false;
                if (_vac.AnalyticsEngineConfiguration.AnalyticsModule.First(r => r.Type.Name.ToString() == "CellMotionEngine").Parameters.ElementItem == null)
                    return false;
                if (!_vac.AnalyticsEngineConfiguration.AnalyticsModule.First(r => r.Type.Name.ToString() == "CellMotionEngine").Parameters.ElementItem.Any())
                    return false;
                return true;
            }
        }

        /// <summary>
        /// These lookups by type name return null when the module or rule is absent, so callers
        /// should check HasDetector first.
        /// </summary>
        private Config FirstModule
        {
            get { return _vac.AnalyticsEngineConfiguration.AnalyticsModule.Where(m => m.Type.Name == "CellMotionEngine").FirstOrDefault(); }
        }
        private Config FirstRule
        {
            get { return _vac.RuleEngineConfiguration.Rule.Where(m => m.Type.Name == "CellMotionDetector").FirstOrDefault(); }
        }

        public CellLayout CellLayout
        {
            get {
                return GetCellLayoutOfModule(FirstModule);
            }
        }

        /// <summary>
        /// Rule parameters are read by position: 0 is MinCount, 1 and 2 are the alarm on and off
        /// delays, and 3 is the mask. A value that fails to parse reads as 0.
        /// </summary>
        public int MinCount
        {
            get
            {
                int result;
                int.TryParse(FirstRule.Parameters.SimpleItem[0].Value, out result);
                return result;
            }
            set
            {
                FirstRule.Parameters.SimpleItem[0].Value = value.ToString();
            }
        }

        public int AlartOnDelay
        {
            get
            {
                int result = 0;
                int.TryParse(FirstRule.Parameters.SimpleItem[1].Value, out result);
                return result;
            }
            set
            {
                FirstRule.Parameters.SimpleItem[1].Value = value.ToString();
            }
        }
        public int AlartOffDelay
        {
            get
            {
                int result = 0;
                int.TryParse(FirstRule.Parameters.SimpleItem[2].Value, out result);
                return result;
            }
            set
            {
                FirstRule.Parameters.SimpleItem[2].Value = value.ToString();
            }
        }
        /// <summary>
        /// Unlike the rule values, Sensibility is the first simple item of the module.
        /// </summary>
        public int Sensibility
        {
            get
            {
                int result = 0;
                int.TryParse(FirstModule.Parameters.SimpleItem[0].Value, out result);
                return result;
            }
            set
            {
                FirstModule.Parameters.SimpleItem[0].Value = value.ToString();
            }
        }

        public string Mask
        {
            get
            {
                return FirstRule.Parameters.SimpleItem[3].Value;

            }
            set
            {
                FirstRule.Parameters.SimpleItem[3].Value = value;
            }
        }

        /// <summary>
        /// Decodes Mask in three steps: Base64, then PackBits, then eight bools per byte with the
        /// most significant bit first. The list length is therefore a multiple of 8 and may include
        /// padding cells.
        /// </summary>
        public System.Collections.Generic.IList<bool> BitArrayMask
        {
            get
            {
                byte[] data = Convert.FromBase64String(Mask);
                var enc = new PackbitEncoder();
                var byteMask = enc.Decode(data);
                var res = new System.Collections.Generic.List<bool>();
                foreach (var aByte in byteMask)
                {
                    res.AddRange(byteToBools(aByte));
                }
                return res;
            }
        }

        private bool[] byteToBools(byte b)
        {
            // BitArray puts the lowest bit at index 0, so reading index 7 - f yields the most
            // significant bit first. For example, 0x80 becomes true followed by seven false.
            var a = new System.Collections.BitArray(new[] { b });
            var res = new bool[8];
            for (int f = 0; f < 8; f++)
                res[f] = a[7 - f];
            return res;
        }

        /// <summary>
        /// Both mask setters need CellLayout, which comes from the module's first element item.
        /// </summary>
        public void SetFullMask()
        {
            var str = GetFullCellBase64Encode(CellLayout);
            this.Mask = str;
        }

        public void SetEmptyMask()
        {
            var str = GetEmptyCellBase64Encode(CellLayout);
            this.Mask = str;
        }

        public static CellLayout GetCellLayoutOfModule(Config analyticsModule)
        {
            CellLayout res = null;
            // The first element item holds the cell layout as raw XML, and its outer markup is
            // deserialized into CellLayout.
            var parameters = analyticsModule.Parameters.ElementItem[0].Any.OuterXml;
            var ser = new XmlSerializer(typeof(CellLayout), "http://www.onvif.org/ver10/schema");
            var reader = new MemoryStream(Encoding.UTF8.GetBytes(parameters));
            // Deserialization errors are swallowed, so the result is null when the XML is not a
            // readable cell layout.
            try
            {
                res = (CellLayout)ser.Deserialize(reader);
            }
            catch (Exception)
            {

            }
            return res;
        }

        /// <summary>
        /// Marks every cell active. Example: 22 columns by 15 rows is 330 cells, padded to 336
        /// bits. That gives 41 bytes of 0xFF and a last byte of 0xC0, which PackBits turns into 216
        /// 0xFF 0 0xC0 before Base64.
        /// </summary>
        public static string GetFullCellBase64Encode(CellLayout cellLayout)
        {
            int rowCount = int.Parse(cellLayout.columns);
            int columnsCount = int.Parse(cellLayout.rows);
            var cells = FillCells(rowCount * columnsCount);
            var bits = cells.ToArray();
            byte[] byteArray = ListOfBoolToByteArray(bits);
            var encoder = new PackbitEncoder();
            var res = encoder.Encode(byteArray);
            var list = new System.Collections.Generic.List<byte>();
            foreach (var b in res)
            {
                list.Add(b);
            }
            string base64 = Convert.ToBase64String(list.ToArray());
            return base64;
        }

        /// <summary>
        /// Builds an all-zero mask of the same padded length as the full mask, because the loop
        /// clears every cell that FillCells set. Example: 330 cells give 42 zero bytes, encoded as
        /// the single run 215 0.
        /// </summary>
        string GetEmptyCellBase64Encode(CellLayout cellLayout)
        {
            int rowCount = int.Parse(cellLayout.columns);
            int columnsCount = int.Parse(cellLayout.rows);
            var cells = FillCells(rowCount * columnsCount);
            int counter = 0;
            foreach (var i in cells.ToList())
            {
                cells[counter] = false;
                counter++;
            }
            var bits = cells.ToArray();
            byte[] byteArray = ListOfBoolToByteArray(bits);
            var encoder = new PackbitEncoder();
            var res = encoder.Encode(byteArray);
            var list = new System.Collections.Generic.List<byte>();
            foreach (var b in res)
            {
                list.Add(b);
            }
            string base64 = Convert.ToBase64String(list.ToArray());
            return base64;
        }
        //your cells can contain only 8 * N of count in the other case I add fake cells.
        static bool[] FillCells(int cellsCount)
        {
            int cellsCountMod8;
            cellsCountMod8 = FillNumberUpTo8Mod(cellsCount);
            var bits = new bool[cellsCountMod8];
            for (int i = 0; i < cellsCountMod8; i++)
            {
                // Cells beyond cellsCount are padding and stay false.
                if (i < cellsCount)
                {
                    bits[i] = true;
                }
                else
                {
                    bits[i] = false;
                }
            }
            return bits;
        }

        /// <summary>
        /// Rounds up to the next multiple of 8: 330 % 8 is 2, so the result is 330 + 8 - 2 = 336.
        /// Exact multiples are returned unchanged.
        /// </summary>
        private static int FillNumberUpTo8Mod(int cellsCount)
        {
            if (cellsCount % 8 == 0)
                return cellsCount;
            else
                return cellsCount + 8 - cellsCount % 8;
        }

        /// <summary>
        /// Packs each group of eight bools into one byte, with the first bool in the most
        /// significant bit, matching byteToBools. Only whole bytes are produced, so bools past the
        /// last multiple of 8 are dropped.
        /// </summary>
        public static byte[] ListOfBoolToByteArray(bool[] bits)
        {
            var array = new System.Collections.Generic.List<byte>();
            var bytesAmount = bits.Count() / 8;
            for (int i = 0; i < bytesAmount; i++)
            {
                byte val = 0;
                for (byte ind = 0; ind < 8; ind++)
                {
                    int binaryDigit = bits[i * 8 + ind] ? 1 : 0;
                    val |= (byte)(binaryDigit << (7 - ind));
                }
                array.Add(val);
            }
            return array.ToArray();
        }

        /// <summary>
        /// BitArray.CopyTo stores bit 0 in the lowest bit of each byte, the reverse of
        /// ListOfBoolToByteArray. The array size rounds Length up to whole bytes, so 9 bits give 2
        /// bytes.
        /// </summary>
        public static byte[] BitArrayToByteArray(System.Collections.BitArray bits)
        {
            byte[] result = new byte[((bits.Length - 1) / 8) + 1];
            bits.CopyTo(result, 0);
            return result;
        }
    }

    public class VideoAnalytic
    {
        public VideoAnalyticsConfiguration VAC { get; set; }
        public IMotionDetectorManager MotionDetector { get; set; }

        /// <summary>
        /// The manager wraps the same configuration instance, so its setters change VAC in place.
        /// </summary>
        public VideoAnalytic(VideoAnalyticsConfiguration vac)
        {
            VAC = vac;
            MotionDetector = new MotionDetectorManager(vac);
        }
    }
}
