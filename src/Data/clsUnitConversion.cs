/*
 * Converts numbers between length and temperature units by looking up a delegate in a table keyed
 * by "base-target" unit strings.
 */
using System.Collections;

namespace SegPlan.Data
{
    public class clsUnitConversion
    {
        private delegate double ConversionDelegate(double val);

        private readonly Hashtable hashConvert = new Hashtable();

        public clsUnitConversion()
        {
            hashConvert["m-ft"] = new ConversionDelegate(ConvertUnitMeterToFeet);
            hashConvert["ft-m"] = new ConversionDelegate(ConvertUnitFeetToMeter);
            // Keys must match exactly: Celsius carries the degree sign, while Fahrenheit is a bare
            // "F".
            hashConvert["°C-F"] = new ConversionDelegate(ConvertTemperatureCelsiusToFahrenheit);
            hashConvert["F-°C"] = new ConversionDelegate(ConvertTemperatureFahrenheitToCelsius);
        }

        /// <summary>
        /// Equal units and unknown pairs both return val unchanged, so a misspelt unit passes
        /// silently. Example: ("m", "ft", 3.048) builds the key "m-ft" and returns 10.
        /// </summary>
        public double Convert(string baseUnit, string targetUnit, double val)
        {
            if (baseUnit == targetUnit)
            {
                return val;
            }
            var key = baseUnit + "-" + targetUnit;
            if (!hashConvert.ContainsKey(key))
            {
                return val;
            }
            var conversion = hashConvert[key] as ConversionDelegate;
            return conversion(val);
        }

        private static double ConvertTemperatureCelsiusToFahrenheit(double val)
        {
            return 1.8 * val + 32.0;
        }

        private static double ConvertTemperatureFahrenheitToCelsius(double val)
        {
            // The factor is 5/9, so 212 °F gives 180 × 5/9 = 100 °C.
            return 0.5555555555555556 * (val - 32.0);
        }

        private static double ConvertUnitMeterToFeet(double val)
        {
            return val / 0.3048;
        }

        private static double ConvertUnitFeetToMeter(double val)
        {
            return val * 0.3048;
        }
    }
}
