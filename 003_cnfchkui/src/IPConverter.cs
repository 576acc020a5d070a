using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace cnfchkui
{
    /// <summary>
    /// Takes the text typed in the property grid as an IP address; text that is not one is
    /// refused, so the grid keeps the old value.
    /// </summary>
    public class IPConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            IPAddress address;
            // An IPv4 address is written as four dotted numbers; IPAddress alone also takes "10" or "10.1".
            if (text == null || !IPAddress.TryParse(text, out address) ||
                (address.AddressFamily == AddressFamily.InterNetwork && text.Split('.').Length != 4))
            {
                throw new FormatException("\"" + value + "\" is not an IP address");
            }
            return text;
        }
    }
}
