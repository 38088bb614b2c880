using System;
using System.ComponentModel;
using System.Globalization;

namespace ResourceAssets
{
    /// <summary>
    /// An asset GUID compared by value. Its string form is the GUID's standard form, which is also
    /// its JSON form as a value and as a dictionary key.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GUIDUnionConverter))]
    public struct GUIDUnion : IEquatable<GUIDUnion>
    {
        public Guid Value;

        public GUIDUnion(Guid value) => Value = value;

        public bool Equals(GUIDUnion other) => Value == other.Value;
        public override bool Equals(object obj) => obj is GUIDUnion other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();

        public static bool operator ==(GUIDUnion a, GUIDUnion b) => a.Equals(b);
        public static bool operator !=(GUIDUnion a, GUIDUnion b) => !a.Equals(b);
    }

    /// <summary>
    /// Converts a GUIDUnion to and from its string form (used by Newtonsoft.Json).
    /// </summary>
    public class GUIDUnionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => new GUIDUnion(Guid.Parse((string)value));
    }
}
