/*
 * Converts values of T to and from strings holding the Base64 encoding of the UTF-8 bytes of their
 * XML form, built on SerializableXml<T>; non-string inputs and non-string targets go to the base
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using TemplateObjet;


namespace TemplateObjet.ParamsControl.TypeParametre
{
	public class TypeConverterXml<T> : TypeConverter
	{
		public TypeConverterXml()
		{
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType != typeof(T))
			{
				return base.CanConvertFrom(context, sourceType);
			}
			else
			{
				return true;
			}
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string str = value as string;
			if (str == null)
			{
				return base.ConvertFrom(context, culture, value);
			}
			else
			{
				// Decodes in the reverse order of ConvertTo: Base64 to bytes, bytes to UTF-8 text,
				// then text to T; malformed Base64 makes Convert.FromBase64String throw a
				// FormatException.
				return SerializableXml<T>.LoadFromXML(Encoding.UTF8.GetString(Convert.FromBase64String(str)));
			}
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			else
			{
				// Example: the XML text "<a/>" becomes the bytes 3C 61 2F 3E and then the string
				// "PGEvPg==".
				return Convert.ToBase64String(Encoding.UTF8.GetBytes(SerializableXml<T>.ToXml((T)value)));
			}
		}
	}
}
