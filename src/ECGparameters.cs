/*
 * Groups eleven independent double properties named for ECG wave amplitudes and durations; each
 * defaults to zero and accepts any value, with no validation or derived calculation.
 */
namespace PacemakerSimulator
{
    public class ECGparameters
    {
        public double PStart { get; set; }
        public double PAmp { get; set; }
        public double PEnd { get; set; }
        public double PQIntDur { get; set; }
        public double QAmp { get; set; }
        public double RAmp { get; set; }
        public double SAmp { get; set; }
        public double QRSDur { get; set; }
        public double STSegDur { get; set; }
        public double TAmp { get; set; }
        public double QTDur { get; set; }
    }
}
