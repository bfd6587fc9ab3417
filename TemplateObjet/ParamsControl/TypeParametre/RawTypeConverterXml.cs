/*
 * Converts values of T to and from plain XML text for TypeDescriptor-based callers, delegating
 * both directions to SerializableXml<T>; any source other than a string, and any destination other
 * than string, falls back to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TemplateObjet.ParamsControl.TypeParametre
{
    public class RawTypeConverterXml<T> : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(T))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            // A non-string value, including null, goes to the base converter.
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            // The string must be the XML text itself as produced by ToXml, not Base64 as in
            // TypeConverterXml.
            return SerializableXml<T>.LoadFromXML(s);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);
            // The value is cast to T before serialization, so a non-null value of another type
            // raises an InvalidCastException.
            return SerializableXml<T>.ToXml(((T)value));
        }
    }
}
