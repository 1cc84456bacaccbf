using System;
using System.Windows.Controls;
using System.Net;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace UCT
{
    [ValueConversion(typeof(IPAddress), typeof(string))]
    public class IPAddressToString : IValueConverter
    {


        /// <summary>
        /// This class will convert the IPAddress to a string for use in our serial scratch pad.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter
            , CultureInfo culture)
        {
            IPAddress ip;

            if (value != null)
            {
                ip = value as IPAddress;
            }
            else
            {
                ip = new IPAddress(0);
            }

            return ip.ToString();
            
        }
        /// <summary>
        /// Text that does not parse, including null, returns UnsetValue, so the binding leaves the
        /// source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter
            , CultureInfo culture)
        {

            string ipAddrString = value as string;
           
            IPAddress ip= new IPAddress(0);

            if (IPAddress.TryParse(ipAddrString, out ip))
                return ip;
            else
                return DependencyProperty.UnsetValue;


        }

    }
}
