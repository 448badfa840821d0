// Stand-in for the platform's typed integers (JetBrains.Util.dataStructures.TypedIntrinsics) and
// document coordinates (JetBrains.DocumentModel): an int tagged with what it counts.
using System;

namespace JetBrains.Util.dataStructures.TypedIntrinsics
{
  public readonly struct Int32<T> : IEquatable<Int32<T>>, IComparable<Int32<T>>
  {
    public Int32(int value) { Value = value; }
    public int Value { get; }
    public bool Equals(Int32<T> other) => Value == other.Value;
    public override bool Equals(object obj) => obj is Int32<T> other && Equals(other);
    public override int GetHashCode() => Value;
    public int CompareTo(Int32<T> other) => Value.CompareTo(other.Value);
    public static bool operator ==(Int32<T> a, Int32<T> b) => a.Value == b.Value;
    public static bool operator !=(Int32<T> a, Int32<T> b) => a.Value != b.Value;
    public static explicit operator Int32<T>(int value) => new Int32<T>(value);
    public static explicit operator int(Int32<T> value) => value.Value;
    public override string ToString() => Value.ToString();
  }
}

namespace JetBrains.DocumentModel
{
  /// <summary>Tags line numbers of a document.</summary>
  public sealed class DocLine
  {
  }
}
