namespace DPA.Core.Util
{
  /// <summary>
  /// Hashes that stay the same from run to run, unlike string.GetHashCode, so they can be stored.
  /// </summary>
  public static class HashEx
  {
    /// <summary>
    /// FNV-1a over the UTF-16 code units; null hashes to zero.
    /// </summary>
    public static int ComputeStringHash(string text)
    {
      if (text == null) return 0;
      unchecked
      {
        var hash = (int) 2166136261;
        foreach (var c in text)
          hash = (hash ^ c) * 16777619;
        return hash;
      }
    }

    /// <summary>
    /// 64-bit FNV-1a over the bytes.
    /// </summary>
    public static long ComputeBytesHash(byte[] bytes)
    {
      unchecked
      {
        var hash = (long) 14695981039346656037;
        foreach (var b in bytes)
          hash = (hash ^ b) * 1099511628211;
        return hash;
      }
    }

    public static int AddHash(this int hash, int other)
    {
      unchecked
      {
        return hash * 397 ^ other;
      }
    }
  }
}
