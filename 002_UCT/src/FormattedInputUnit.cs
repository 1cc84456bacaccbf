
/*
 * Pairs a DX80.InputUnits value with short and long display strings, and supplies a static lookup
 * from a unit to its short label. The properties are plain settable values with no validation.
 */
namespace UCT
{
    public class FormattedInputUnit
    {
        public FormattedInputUnit()
        {

        }

        public DX80.InputUnits InputUnit
        {
            get;
            set;
        }
        public string ShortDesc
        {
            get;
            set;
        }
        public string LongDesc
        {
            get;
            set;
        }

        /// <summary>
        /// Several units share one label: current_20mA and current_24mA both give "mA", and both
        /// Fahrenheit thermistor scales give "F". Custom, disabled, unipolar and any unlisted value
        /// all give "raw", as does the starting value. The method is static, so it reads and sets
        /// no ShortDesc.
        /// </summary>
        public static string GetShortDescription(DX80.InputUnits unit)
        {
            string retval = "raw";

            switch (unit)
            {
                case DX80.InputUnits.contact_closure:
                    retval = "on/off";
                    break;
                case DX80.InputUnits.current_20mA:
                case DX80.InputUnits.current_24mA:
                    retval = "mA";
                    break;
                case DX80.InputUnits.humidity:
                    retval = "RH";
                    break;
                case DX80.InputUnits.thermistor_fahrenheit_scale:
                case DX80.InputUnits.thermistor_fahrenheit_scale_extended:
                    retval = "F";
                    break;
                case DX80.InputUnits.thermistor_celcius_scale:
                case DX80.InputUnits.thermistor_celcius_scale_extended:
                    retval = "C";
                    break;
                case DX80.InputUnits.voltage_05:
                    retval = "V";
                    break;

                case DX80.InputUnits.custom:
                case DX80.InputUnits.disabled:
                case DX80.InputUnits.unipolar:
                default:
                    retval = "raw";
                    break;
            }
            return retval;
        }
    }
}
