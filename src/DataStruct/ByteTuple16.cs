/*
 * Stores bytes 0 to 7 in low and bytes 8 to 15 in high, with the lower index in the less
 * significant byte of each. TryGetByte shifts bytes out, Parse shifts them in, and ToString reads
 * through TryGetByte, so the hex text and the ulong layout agree.
 */
using System;

namespace Utility.DataStruct {
    /// <summary>
    /// Sixteen bytes, held as two ulongs so that it stays a plain 16-byte value like Guid.
    /// ToString gives 32 hex digits, byte 0 first, which Parse reads back.
    /// </summary>
    [Serializable]
    public struct ByteTuple16 : IEquatable<ByteTuple16> {
        private ulong low, high;

        public bool TryGetByte(int index, out byte value) {
            bool inRange = index >= 0 && index < 16;
            // Byte i sits at bit (i % 8) * 8 of its ulong, so index 9 reads high >> 8 and keeps
            // the lowest byte; an index outside 0..15 gives 0 and false.
            value = inRange ? (byte)((index < 8 ? low : high) >> (index % 8 * 8)) : default;
            return inRange;
        }

        public static ByteTuple16 Parse(string str) {
            var bytes = Convert.FromHexString(str.Trim());
            if (bytes.Length != 16) throw new FormatException($"ByteTuple16 needs 16 bytes: {str}");
            ulong low = 0, high = 0;
            // Going from byte 7 down to 0, each step shifts the earlier bytes up, so byte 0 ends
            // lowest, as TryGetByte expects; odd-length or non-hex text throws from FromHexString.
            for (int i = 7; i >= 0; i--) {
                low = low << 8 | bytes[i];
                high = high << 8 | bytes[i + 8];
            }
            return new ByteTuple16 { low = low, high = high };
        }

        public override string ToString() {
            var bytes = new byte[16];
            for (int i = 0; i < 16; i++) TryGetByte(i, out bytes[i]);
            return Convert.ToHexString(bytes);
        }

        public bool Equals(ByteTuple16 other) => low == other.low && high == other.high;
        public override bool Equals(object obj) => obj is ByteTuple16 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(low, high);

        public static bool operator ==(ByteTuple16 a, ByteTuple16 b) => a.Equals(b);
        public static bool operator !=(ByteTuple16 a, ByteTuple16 b) => !a.Equals(b);
    }
}
