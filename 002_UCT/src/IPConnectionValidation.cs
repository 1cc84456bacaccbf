using System.Windows.Controls;
using System.Net;
using System.Net.Sockets;
using System.Globalization;

namespace UCT
{
    class IPConnectionValidation : ValidationRule
    {
        /// <summary>
        /// Null or empty fails. Otherwise it passes when IPAddress.TryParse accepts it as an IPv4
        /// address written as four dotted parts. The value must be a string or null, or the cast
        /// throws.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)

        {

            IPAddress address = new IPAddress(0x0000000000000000);

            if (!string.IsNullOrEmpty((string)value) && IPAddress.TryParse((string)value, out address)
                && address.AddressFamily == AddressFamily.InterNetwork && ((string)value).Split('.').Length == 4)
            {
                return new ValidationResult(true, null);
            }
            else
            {
                return new ValidationResult(false, "Enter a valid IPv4 address");
            }
        }
    }
}
