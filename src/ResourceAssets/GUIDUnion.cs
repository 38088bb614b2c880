using System;

namespace ResourceAssets
{
    /// <summary>
    /// An asset GUID compared by value. Its string form is the GUID's standard form.
    /// </summary>
    [Serializable]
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
}
