namespace QUASALIX.Math.Numeric.Random {
    /// <summary>
    /// Three-dimensional lattice noise with octaves. The caller gives the noise of a lattice
    /// point, by its hash, and the way two values are blended.
    /// </summary>
    public class PerlinNoise3Float {
        /// <summary>
        /// Noise of the lattice point whose hash is _Seed, in 0..1
        /// </summary>
        public delegate float NoiseFunction(int _Seed);

        /// <summary>
        /// Blends _A (at _Alpha = 0) and _B (at _Alpha = 1)
        /// </summary>
        public delegate float InterpolationFunction(float _A, float _B, float _Alpha);

        private NoiseFunction noise;
        private InterpolationFunction interpolation;
        private int strideY;
        private int strideZ;

        /// <summary>
        /// Builds a noise field. The lattice point (x, y, z) hashes to x + y * _StrideY + z * _StrideZ.
        /// </summary>
        public static PerlinNoise3Float Build(NoiseFunction _Noise, InterpolationFunction _Interpolation, int _StrideY, int _StrideZ) {
            PerlinNoise3Float result = new PerlinNoise3Float();
            result.noise = _Noise;
            result.interpolation = _Interpolation;
            result.strideY = _StrideY;
            result.strideZ = _StrideZ;
            return result;
        }

        /// <summary>
        /// Noise at (_X, _Y, _Z), in 0..1. Each octave doubles the frequency of the one before and
        /// weighs _Persistence times as much; the sum is divided by the sum of the weights.
        /// </summary>
        public float RandomFloat(float _X, float _Y, float _Z, float _Persistence, int _Octaves) {
            float sum = 0.0f, weights = 0.0f, weight = 1.0f, frequency = 1.0f;

            for (int i = 0; i < _Octaves; ++i) {
                sum += weight * smoothNoise(_X * frequency, _Y * frequency, _Z * frequency);
                weights += weight;
                weight *= _Persistence;
                frequency *= 2.0f;
            }

            return sum / weights;
        }

        /// <summary>
        /// Blends the noise of the eight lattice points around the point, along x, then y, then z.
        /// </summary>
        private float smoothNoise(float _X, float _Y, float _Z) {
            int x = (int)System.Math.Floor(_X), y = (int)System.Math.Floor(_Y), z = (int)System.Math.Floor(_Z);
            float fx = _X - x, fy = _Y - y, fz = _Z - z;

            return interpolation(plane(x, y, z, fx, fy), plane(x, y, z + 1, fx, fy), fz);
        }

        /// <summary>
        /// Blends the noise of the four lattice points around (x + _FX, y + _FY) in plane _Z.
        /// </summary>
        private float plane(int _X, int _Y, int _Z, float _FX, float _FY) {
            float near = interpolation(lattice(_X, _Y, _Z), lattice(_X + 1, _Y, _Z), _FX);
            float far = interpolation(lattice(_X, _Y + 1, _Z), lattice(_X + 1, _Y + 1, _Z), _FX);

            return interpolation(near, far, _FY);
        }

        private float lattice(int _X, int _Y, int _Z) {
            return noise(_X + _Y * strideY + _Z * strideZ);
        }
    }
}
