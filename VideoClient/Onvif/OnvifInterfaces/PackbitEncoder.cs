/*
 * Implements a PackBits-style run-length code. Encode gathers input in a buffer and flushes it
 * when a run of three or more equal bytes ends or a block reaches 127 bytes. A literal block is
 * written as a count-minus-one header followed by its bytes, and a run as a negated
 * count-minus-one header followed by the value. Decode reads these headers back, treating values
 * up to 127 as literal lengths and larger ones as repeat counts. Both methods reset and fill
 * instance fields, so calls on one instance must not overlap.
 */
using System.Collections.Generic;
using System.Linq;

namespace Onvif.OnvifInterfaces
{
    public class PackbitEncoder
    {
        /// <summary>
        /// This limit applies to both literal blocks and runs, so literal headers stay in the range
        /// 0 to 126.
        /// </summary>
        private const byte MaxSequenceLength = 127;
        readonly List<byte> _buffer = new List<byte>();
        private List<byte> _outputArray = new List<byte>();

        public IEnumerable<byte> Encode(byte[] bytesToEncode)
        {
            _outputArray = new List<byte>();
            foreach (var byteToEncode in bytesToEncode)
            {
                ProcessNewValToEncode(byteToEncode);
            }
            EncodedBufferWriteToOutputArrayAndClear();
            return _outputArray;
        }

        public IEnumerable<byte> Decode(IEnumerable<byte> bytesToEncode)
        {
            _outputArray = new List<byte>();
            if (!bytesToEncode.Any())
                return _outputArray;
            // The first byte sets the mode. countRemainCount counts the bytes still owed to the
            // current block, which for a run is its one value byte.
            var isSequenceMode = true;
            var flagByte = bytesToEncode.First();
            var countRemainCount = 1;
            if (flagByte <= MaxSequenceLength)
            {
                countRemainCount = flagByte + 1;
                isSequenceMode = false;
            }
            foreach (byte currentByte in bytesToEncode.Skip(1))
            {
                if (countRemainCount <= 0)
                {
                    flagByte = currentByte;
                    isSequenceMode = currentByte > MaxSequenceLength;
                    // The values 2 and +2 include this header byte, which the decrement below
                    // consumes. Trace of 254 A 0 B: A is written three times, then 0 opens a
                    // one-byte literal, giving A A A B.
                    countRemainCount = isSequenceMode ? 2 : currentByte + 2;
                } 
                else if (isSequenceMode)
                {
                    for (int i = 0; i < GetCountsFromFlagCounterByte(flagByte); i++)
                    {
                        _outputArray.Add(currentByte);                        
                    }
                }
                else
                {
                    _outputArray.Add(currentByte);
                }
                countRemainCount--;
            }
            return _outputArray;
        }

        private void ProcessNewValToEncode(byte newVal)
        {
            // The buffer is flushed before it would take a 128th byte: it is full when it holds
            // 127 bytes with no trailing run, or when its trailing run is 127 long.
            if ((CountOfRepeatedBytesAtTheEnd() == 0 && _buffer.Count == MaxSequenceLength) 
                || (CountOfRepeatedBytesAtTheEnd() == MaxSequenceLength))
                EncodedBufferWriteToOutputArrayAndClear();

            // A run of three or more that is broken by a different byte is flushed, so the new
            // byte starts the next block. Example: A A A followed by B writes 254 A.
            if (BufferHasAtLeast3RepeatedValueAtTheEnd() && newVal != _buffer.LastOrDefault())
                EncodedBufferWriteToOutputArrayAndClear();

            _buffer.Add(newVal);
        }

        private bool BufferHasAtLeast3RepeatedValueAtTheEnd()
        {
            if (_buffer.Count < 3)
                return false;

            return CountOfRepeatedBytesAtTheEnd() >= 3;
        }

        private short CountOfRepeatedBytesAtTheEnd()
        {
            if (!_buffer.Any())
                return 0;

            var lastVal = _buffer.Last();
            short counter = 1;
            for (int i = (_buffer.Count - 2); i >= 0; i--)
            {
                if (_buffer[i] != lastVal)
                    break;

                counter++;
            }
            // Trailing runs of one or two bytes count as 0, so they are encoded as literals.
            if (counter < 3)
                return 0;

            return counter;
        }

        private void EncodedBufferWriteToOutputArrayAndClear()
        {
            // Splits the buffer into a literal prefix and a trailing run. Example: A B C C C gives
            // the literal block 1 A B and the run 254 C.
            var differenceCount = _buffer.Count - CountOfRepeatedBytesAtTheEnd();
            var differentBytes = _buffer.Take(differenceCount).ToList();
            var repeatedBytes = _buffer.Skip(differenceCount).ToList();

            _outputArray.AddRange(EncodeDifferentPart(differentBytes));
            if (repeatedBytes.Any())
                _outputArray.AddRange(EncodeUniquePart(repeatedBytes[0], (byte)repeatedBytes.Count));
            _buffer.Clear();
        }

        private IEnumerable<byte> EncodeDifferentPart(List<byte> differentBytes)
        {
            if (!differentBytes.Any())
                return new List<byte>();
            var res = new List<byte> { (byte)(differentBytes.Count - 1) };
            res.AddRange(differentBytes);
            return res;
        }

        private IEnumerable<byte> EncodeUniquePart(byte val, byte reps)
        {
            return new List<byte> { GetFlagCounterByte(reps), val };
        }

        private byte GetFlagCounterByte(byte reps)
        {
            // Example: 3 repeats give -2, which is stored as 254.
            return (byte)(-1 * (reps - 1));
        }
        private int GetCountsFromFlagCounterByte(byte flag)
        {
            // Reverses GetFlagCounterByte by reading the flag as signed: 254 is -2, which means 3
            // repeats.
            return (((sbyte)flag) * -1 + 1);
        }

    }
}
