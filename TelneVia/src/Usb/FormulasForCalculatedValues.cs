using System;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// The conversions of the AS6031 result words. Time results are counts of the high speed
        /// clock period with 16 fractional bits, e.g. 0x00028000 is 2.5 periods.
        /// </summary>
        public static class FormulasForCalculatedValues
        {
            /// <summary>
            /// Amplitude calibration references in mV: AMC_VH measures the high one, AMC_VL the low one.
            /// </summary>
            public const double AMC_VH_mV = 700;
            public const double AMC_VL_mV = 350;
            /// <summary>
            /// Callendar-Van Dusen coefficients of a platinum sensor (R/R0 = 1 + A*T + B*T^2).
            /// </summary>
            private const double PT_A = 3.9083E-3;
            private const double PT_B = -5.775E-7;

            /// <summary>
            /// A result word in high speed clock periods.
            /// </summary>
            private static double Periods(uint raw)
            {
                return raw / 65536.0;
            }

            /// <summary>
            /// The mean time of one hit in ns from the sum of hitSumNo hits.
            /// </summary>
            public static double TOF_SUM_OF_ALL_AVG(uint raw, double tickTimeNs, byte hitSumNo)
            {
                return TOF_ToTimeValueNanoSeconds(raw, tickTimeNs) / (hitSumNo == 0 ? 1 : hitSumNo);
            }

            /// <summary>
            /// The pulse width ratio of the first hit, with 7 fractional bits.
            /// </summary>
            public static double TOF_PWR(uint raw)
            {
                return raw / 128.0;
            }

            public static double TOF_ToTimeValueNanoSeconds(uint raw, double tickTimeNs)
            {
                return Periods(raw) * tickTimeNs;
            }

            /// <summary>
            /// The internal temperature in °C from the ratio of the internal sensor to its reference,
            /// plus the calibration offset t0.
            /// </summary>
            public static double TemperatureMeasurement_InternalTemperature(uint miM, uint miR, double t0)
            {
                return TemperatureMeasurement_Temperature(miR == 0 ? double.NaN : (double)miM / miR) + t0;
            }

            /// <summary>
            /// The Rds(on) share: the reference through port A alone less the reference through A and B.
            /// </summary>
            public static double TemperatureMeasurement_T_RO(uint ra, uint rab)
            {
                return Periods(ra) - Periods(rab);
            }

            /// <summary>
            /// The delay of one discharge: sensor and reference apart less both in one discharge.
            /// </summary>
            public static double TemperatureMeasurement_T_D(uint mxxRab, uint m1a, uint rab)
            {
                return Periods(m1a) + Periods(rab) - Periods(mxxRab);
            }

            public static double TemperatureMeasurement_T_R(uint rab, double tRO, double tD)
            {
                return Periods(rab) - tRO - tD;
            }

            public static double TemperatureMeasurement_T_C(uint m1a, double tRO, double tD)
            {
                return Periods(m1a) - tRO - tD;
            }

            public static double TemperatureMeasurement_T_H(uint m2a, double tRO, double tD)
            {
                return Periods(m2a) - tRO - tD;
            }

            public static double TemperatureMeasurement_RC_RREF(double tC, double tR)
            {
                return tC / tR;
            }

            public static double TemperatureMeasurement_RH_RREF(double tH, double tR)
            {
                return tH / tR;
            }

            /// <summary>
            /// The temperature in °C of a platinum sensor from its resistance ratio R/R0 (R0 = RREF).
            /// </summary>
            public static double TemperatureMeasurement_Temperature(double ratio)
            {
                return (-PT_A + Math.Sqrt(PT_A * PT_A - 4 * PT_B * (1 - ratio))) / (2 * PT_B);
            }

            /// <summary>
            /// mV per ns of amplitude measurement time, from the two calibration measurements.
            /// </summary>
            public static double AMC_Gradient(uint amcVH, uint amcVL, double hscPeriod)
            {
                return (AMC_VH_mV - AMC_VL_mV) / ((Periods(amcVH) - Periods(amcVL)) * hscPeriod * 1E9);
            }

            public static double AMC_Offset(uint amcVH, uint amcVL, double gradient, double hscPeriod)
            {
                return (AMC_VH_mV + AMC_VL_mV - gradient * (Periods(amcVH) + Periods(amcVL)) * hscPeriod * 1E9) / 2;
            }

            /// <summary>
            /// The amplitude in mV of an amplitude measurement word.
            /// </summary>
            public static double AM_V(uint am, double gradient, double offset, double hscPeriod)
            {
                return gradient * Periods(am) * hscPeriod * 1E9 + offset;
            }
        }
    }
}
