/*
 * Generates Perlin gradient noise in one to four dimensions by overriding the sampling methods of
 * BaseNoise. Each sampler wraps the integer cell of its point to 0–255 and keeps the offset inside
 * the cell. It hashes the cell's corners through the inherited perm table, and a local Grad turns
 * each corner hash and offset into a gradient dot product. Corner values are blended with Lerp
 * along each axis, weighted by Fade of that axis's offset. The constructors only forward to
 * BaseNoise, with or without a seed.
 */
namespace Utility.Mathematics
{
    public class PerlinNoise : BaseNoise
    {
        public PerlinNoise(int seed) : base(seed)
        {
        }

        public PerlinNoise()
        {
        }

        /// <summary>
        /// Evaluates 6t⁵ − 15t⁴ + 10t³, which is 0 at t = 0, 0.5 at 0.5 and 1 at 1. It has zero
        /// slope and curvature at both ends, so blends meet smoothly at cell borders.
        /// </summary>
        private static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
        private static float Lerp(float t, float a, float b) => a + t * (b - a);

        protected override float Sample1D(float x)
        {
            // In one dimension the gradient is +1 or -1, chosen by the hash's low bit, so the dot
            // product is just ±x.
            float Grad(int hash, float x)
            {
                return (hash & 1) == 0 ? x : -x;
            }

            // & 0xFF wraps the cell index to 0–255, also for negative values: -2 & 0xFF is 254.
            // Subtracting the floor leaves the offset from the cell's lower corner.
            var xi = FastFloor(x) & 0xFF;
            x -= FastFloor(x);

            // At x = 0.5 both corner terms are at most 0.5 in size and weighted equally, so the
            // factor of 2 stretches that to ±1.
            return Lerp(Fade(x), Grad(perm[xi], x), Grad(perm[xi + 1], x - 1)) * 2f;
        }

        protected override float Sample2D(float x, float y)
        {
            // Bit 0 flips the sign of the first offset and bit 1 the sign of the second, giving
            // one of four diagonal gradients.
            float Grad(int hash, float h, float i)
            {
                return ((hash & 1) == 0 ? h : -h) + ((hash & 2) == 0 ? i : -i);
            }

            var xi = FastFloor(x) & 0xFF;
            var yi = FastFloor(y) & 0xFF;
            x -= FastFloor(x);
            y -= FastFloor(y);

            var u = Fade(x);
            var v = Fade(y);

            // Because + binds tighter than &, this is (perm[xi] + yi) & 0xFF. It combines the x
            // hash with y, and perm[aa + 1] below stands for the corner at y + 1.
            var aa = perm[xi] + yi & 0xFF;
            var ba = perm[xi + 1] + yi & 0xFF;

            return Lerp(v, Lerp(u, Grad(perm[aa], x, y), Grad(perm[ba], x - 1f, y)),
                Lerp(u, Grad(perm[aa + 1], x, y - 1f), Grad(perm[ba + 1], x - 1f, y - 1f)));
        }

        protected override float Sample3D(float x, float y, float z)
        {
            float Grad(int hash, float r, float s, float t)
            {
                // The low four bits pick one of sixteen sums of two signed offsets. Codes 0–3 use
                // r and s, 4–7 use r and t, and 8–11 use s and t, each group covering all four
                // sign pairs.
                switch (hash & 0b1111)
                {
                    case 0b0000: return r + s;
                    case 0b0001: return -r + s;
                    case 0b0010: return r - s;
                    case 0b0011: return -r - s;
                    case 0b0100: return r + t;
                    case 0b0101: return -r + t;
                    case 0b0110: return r - t;
                    case 0b0111: return -r - t;
                    case 0b1000: return s + t;
                    case 0b1001: return -s + t;
                    case 0b1010: return s - t;
                    case 0b1011: return -s - t;
                    case 0b1100: return s + r;
                    case 0b1101: return -s + t;
                    case 0b1110: return s - r;
                    case 0b1111: return -s - t;
                    default: return 0;
                }
            }

            var xi = FastFloor(x) & 0xFF;
            var yi = FastFloor(y) & 0xFF;
            var zi = FastFloor(z) & 0xFF;

            x -= FastFloor(x);
            y -= FastFloor(y);
            z -= FastFloor(z);

            var u = Fade(x);
            var v = Fade(y);
            var w = Fade(z);

            // The hashes nest one axis at a time: a mixes x with y, aa adds z, and a +1 on an
            // index moves to the neighbouring corner on the axis added last.
            var a = perm[xi] + yi & 0xFF;

            var aa = perm[a] + zi & 0xFF;
            var b = perm[xi + 1] + yi & 0xFF;

            var ba = perm[b] + zi & 0xFF;

            var ab = perm[a + 1] + zi & 0xFF;
            var bb = perm[b + 1] + zi & 0xFF;

            return Lerp(w,
                Lerp(v,
                    Lerp(u, Grad(perm[aa], x, y, z), Grad(perm[ba], x - 1, y, z)),
                    Lerp(u, Grad(perm[ab], x, y - 1, z), Grad(perm[bb], x - 1, y - 1, z))),
                Lerp(v,
                    Lerp(u, Grad(perm[aa + 1], x, y, z - 1), Grad(perm[ba + 1], x - 1, y, z - 1)),
                    Lerp(u, Grad(perm[ab + 1], x, y - 1, z - 1), Grad(perm[bb + 1], x - 1, y - 1, z - 1))));
        }

        protected override float Sample4D(float x, float y, float z, float w)
        {
            float Grad(int hash, float x, float y, float z, float w)
            {
                // Five hash bits choose the gradient. grad >> 3, from 0 to 3, rotates which three
                // of the four offsets are used, with 0 and 3 both keeping (y, z, w). Bits 0–2 set
                // their signs, and a clear bit means negative.
                var grad = hash & 0b11111;
                var _x = y;
                var _y = z;
                var _z = w;

                switch (grad >> 3)
                {
                    case 1:
                        _x = w;
                        _y = x;
                        _z = y;
                        break;
                    case 2:
                        _x = z;
                        _y = w;
                        _z = x;
                        break;
                    case 3:
                        _x = y;
                        _y = z;
                        _z = w;
                        break;
                }

                return ((grad & 0b100) == 0 ? -_x : _x) + ((grad & 0b010) == 0 ? -_y : _y) +
                       ((grad & 0b001) == 0 ? -_z : _z);
            }

            var xi = FastFloor(x) & 0xFF;
            var yi = FastFloor(y) & 0xFF;
            var zi = FastFloor(z) & 0xFF;
            var wi = FastFloor(w) & 0xFF;

            x -= FastFloor(x);
            y -= FastFloor(y);
            z -= FastFloor(z);
            w -= FastFloor(w);

            var u = Fade(x);
            var v = Fade(y);
            var ws = Fade(z);
            var t = Fade(w);

            var a = perm[xi] + yi;
            var aa = perm[a] + zi;
            var ab = perm[a + 1] + zi;
            var b = perm[xi + 1] + yi;
            var ba = perm[b] + zi;
            var bb = perm[b + 1] + zi;

            // Each of the eight (x, y, z) corners gets a w hash, and the +1 forms in the blend
            // below select the w + 1 corners.
            var aaa = perm[aa] + wi;
            var aab = perm[aa + 1] + wi;
            var aba = perm[ab] + wi;
            var abb = perm[ab + 1] + wi;
            var baa = perm[ba] + wi;
            var bab = perm[ba + 1] + wi;
            var bba = perm[bb] + wi;
            var bbb = perm[bb + 1] + wi;

            // The Lerps blend along x with u, then along y with v, along z with ws, and finally
            // along w with t, covering sixteen corners in all.
            return Lerp(t,
                Lerp(ws,
                    Lerp(v,
                        Lerp(u, Grad(perm[aaa], x, y, z, w), Grad(perm[baa], x - 1, y, z, w)),
                        Lerp(u, Grad(perm[aba], x, y - 1, z, w), Grad(perm[bba], x - 1, y - 1, z, w))),
                    Lerp(v,
                        Lerp(u, Grad(perm[aab], x, y, z - 1, w), Grad(perm[bab], x - 1, y, z - 1, w)),
                        Lerp(u, Grad(perm[abb], x, y - 1, z - 1, w), Grad(perm[bbb], x - 1, y - 1, z - 1, w)))),
                Lerp(ws,
                    Lerp(v,
                        Lerp(u, Grad(perm[aaa + 1], x, y, z, w - 1), Grad(perm[baa + 1], x - 1, y, z, w - 1)),
                        Lerp(u, Grad(perm[aba + 1], x, y - 1, z, w - 1), Grad(perm[bba + 1], x - 1, y - 1, z, w - 1))),
                    Lerp(v,
                        Lerp(u, Grad(perm[aab + 1], x, y, z - 1, w - 1), Grad(perm[bab + 1], x - 1, y, z - 1, w - 1)),
                        Lerp(u, Grad(perm[abb + 1], x, y - 1, z - 1, w - 1),
                            Grad(perm[bbb + 1], x - 1, y - 1, z - 1, w - 1)))));
        }
    }
}
