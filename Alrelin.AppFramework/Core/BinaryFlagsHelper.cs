/*
 * Static helpers that read, set and clear single bits of int or uint words by index, and raise or
 * test whole masks; the setters take the word by ref and overwrite it in place.
 */
namespace Alrelin.AppFramework.Core
{
    public class BinaryFlagsHelper
    {
        #region static

        public static bool FlagGet(int word, int bitIndex)
        {
            // C# masks an int shift count to its low five bits, so bitIndex 31 selects the sign
            // bit and 32 wraps back to bit 0.
            int mask = 1 << bitIndex;
            return ((word & mask) == mask);
        }

        public static void FlagSet(bool on, ref int word, int bitIndex)
        {
            int mask = 1 << bitIndex;
            word = on ? (word | mask) : (word & ~mask);
        }

        public static bool FlagGet(uint word, int bitIndex)
        {
            uint mask = (uint) (1 << bitIndex);
            return ((word & mask) == mask);
        }

        public static void FlagSet(bool on, ref uint word, int bitIndex)
        {
            uint mask = (uint) (1 << bitIndex);
            word = on ? (word | mask) : (word & ~mask);
        }

        public static void Raise(ref int wordDst, int t)
        {
            wordDst = wordDst | t;
        }

        public static bool IsRaised(int wordDst, int t)
        {
            // True only when every bit of t is set in wordDst, so t = 0 yields true.
            return (wordDst & t) == t;
        }

        #endregion
    }
}
