using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;

namespace TS4SoundTool
{
    /// <summary>
    /// Shows a number as fixed-width hex in a property grid and reads hex back, with or without
    /// a leading 0x.
    /// </summary>
    public abstract class HexTypeConverter : TypeConverter
    {
        protected abstract object Parse(string text);
        protected abstract string Format(object value);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
                return Parse(text.Trim());
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
                return Format(value);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class ULongToHexTypeConverter : HexTypeConverter
    {
        protected override object Parse(string text) { return Convert.ToUInt64(text, 16); }
        protected override string Format(object value) { return ((ulong)value).ToString("X16"); }
    }

    public class UIntToHexTypeConverter : HexTypeConverter
    {
        protected override object Parse(string text) { return Convert.ToUInt32(text, 16); }
        protected override string Format(object value) { return ((uint)value).ToString("X8"); }
    }

    /// <summary>
    /// Shows a configuration entry's value as text by the entry's dataType, and reads text back
    /// into the boxed type WriteDataType unboxes: byte, uint, ulong, float, char[] or ulong[] (the
    /// longs as hex, separated by spaces). Curves are shown but not edited as text.
    /// </summary>
    public class ConfigurationEntryTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            PROPX.ConfigurationEntry entry = context?.Instance as PROPX.ConfigurationEntry;
            if (text == null || entry == null)
                return base.ConvertFrom(context, culture, value);

            return Parse(entry, text, culture);
        }

        /// <summary>
        /// Reads text into the boxed type of the entry's dataType.
        /// </summary>
        public static object Parse(PROPX.ConfigurationEntry entry, string text, CultureInfo culture)
        {
            switch (entry.dataType)
            {
                case PROPX.eDataType.CEDT_BOOL: return byte.Parse(text, culture);
                case PROPX.eDataType.CEDT_UINT32: return uint.Parse(text, culture);
                case PROPX.eDataType.CEDT_UINT64: return ulong.Parse(text, culture);
                case PROPX.eDataType.CEDT_FLOAT: return float.Parse(text, culture);
                case PROPX.eDataType.CEDT_STRING: return text.ToCharArray();
                case PROPX.eDataType.CEDT_LONG_SET:
                    return text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToUInt64(x, 16)).ToArray();
                default: throw new NotSupportedException($"A {entry.dataType} value cannot be typed in.");
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string) || value == null)
                return base.ConvertTo(context, culture, value, destinationType);
            if (value is char[] chars)
                return new string(chars);
            if (value is ulong[] longs)
                return string.Join(" ", longs.Select(x => x.ToString("X16")));
            if (value is PROPX.ResponseCurveData[] curve)
                return $"({curve.Length} points)";
            return Convert.ToString(value, culture);
        }
    }

    /// <summary>
    /// Edits PROPX.properties, adding, changing and removing entries.
    /// </summary>
    public class MyCollectionEditor : CollectionEditor
    {
        public MyCollectionEditor(Type type) : base(type) { }
    }
}
