namespace QUASALIX.Math.Numeric.Interpolation {
    /// <summary>
    /// Interpolation between two values.
    /// </summary>
    public static class Interpolator {
        /// <summary>
        /// Linear interpolation: _A at _T = 0, _B at _T = 1.
        /// </summary>
        public static double Linear(double _A, double _B, double _T) {
            return _A + (_B - _A) * _T;
        }

        /// <summary>
        /// Calibration curves: each maps 0 to 0 and 1 to 1.
        /// </summary>
        public static class Calibration {
            /// <summary>
            /// Sine ease in and out: (1 - cos(pi x)) / 2, so 0.5 gives 0.5.
            /// </summary>
            public static double Sin(double _X) {
                return (1.0 - System.Math.Cos(System.Math.PI * _X)) / 2.0;
            }
        }
    }
}
