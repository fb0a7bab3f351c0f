namespace Utility.Mathematics
{
    public static class BitOperation
    {
        /// <summary>
        /// Builds length one-bits shifted to startPos, e.g. (2, 3) gives 0b11100 = 28. Shift
        /// operators bind looser than "-", so this is ((1 &lt;&lt; length) - 1) &lt;&lt; startPos,
        /// done in long so that a length of 32 gives all ones.
        /// </summary>
        public static int CreateMask(int startPos, int length)
        {
            return (int)((1L << length) - 1 << startPos);
        }

        public static string ToBitString(this int x)
        {
            return System.Convert.ToString(x, 2);
        }

        public static int ClearBit(this int x,int pos)
        {
            return x & ~(1 << pos);
        }

        public static int ToggleBit(this int x, int pos)
        {
            return x ^ (1 << pos);
        }

        public static int SetBit(this int x, int pos)
        {
            return x | (1 << pos);
        }

        public static int SetBit(this int x, int pos, bool bit)
        {
            return bit ? x.SetBit(pos) : x.ClearBit(pos);
        }

        /// <summary>
        /// Only the bits of "bits" that fall inside the mask are kept, so the value must already be
        /// at startPos, not at bit 0.
        /// </summary>
        public static int SetBits(this int x, int startPos, int length, int bits)
        {
            int mask = CreateMask(startPos, length);
            x &= ~mask;
            bits &= mask;
            return x | bits;
        }

        public static int TakeBit(this int x, int pos)
        {
            return x & (1 << pos);
        }

        public static int TakeBits(this int x, int startPos, int length)
        {
            return x & CreateMask(startPos, length);
        }

        public static bool CheckBit(this int x, int pos)
        {
            return TakeBit(x, pos) != 0;
        }

        public static bool CheckBit(this int x,int pos,bool bit)
        {
            // XOR with !bit turns the result into "the bit equals the given value".
            return CheckBit(x, pos) ^ !bit;
        }

        /// <summary>
        /// The rotation stays inside the field, e.g. a 4-bit field 0b0001 rotated right by 1
        /// becomes 0b1000. The field shifts right as unsigned, so a field that reaches bit 31
        /// takes no sign in. A length of 0 throws DivideByZeroException at the "%".
        /// </summary>
        public static int RotateRight(this int x, int startPos, int length, int count)
        {
            count %= length;
            int mask = CreateMask(startPos, length);
            int modX = x & mask;
            modX = ((int)((uint)modX >> count) | (modX << (length - count))) & mask;
            x &= ~mask;
            return x | modX;
        }

        public static int RotateLeft(this int x, int startPos, int length, int count)
        {
            count %= length;
            int mask = CreateMask(startPos, length);
            int modX = x & mask;
            modX = ((modX << count) | (int)((uint)modX >> (length - count))) & mask;
            x &= ~mask;
            return x | modX;
        }

        //統計這個整數有多少個 1
        public static int CountBits(this int x)
        {
            // SWAR popcount: the first steps sum bits in pairs, then in nibbles, then in bytes.
            // The multiply gathers the byte sums into the top byte, and ">> 24" reads it out.
            x = x - ((x >> 1) & 0x55555555);
            x = (x & 0x33333333) + ((x >> 2) & 0x33333333);
            return ((x + (x >> 4) & 0x0F0F0F0F) * 0x01010101) >> 24;
        }
    }
}
