/*
 * Converts between text and IPAddress values so that the address property can be edited as a
 * string; empty text becomes null, and text that is not an address is rejected.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    /// <summary>
    /// IP address.
    /// </summary>
    internal class IPAddressConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(String))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Empty text maps to null, which the server's ListenIPAddress getter resolves at
                // runtime to the first DNS address of the local host.
                if ((value as string).Length == 0)
                {
                    return null;
                }
                else
                {
                    IPAddress address;
                    if (IPAddress.TryParse((string)value, out address))
                    {
                        return address;
                    }
                    else
                    {
                        throw new ArgumentException("指定された内容はIPアドレスではありません。", "value");
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                // null and IPAddress.None are written out as an empty string.
                return value == null || value == IPAddress.None ? "" : value.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
