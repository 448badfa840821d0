// Stand-in for the serialization layer of the protocol framework (JetBrains.Serialization,
// JetBrains.Rd, JetBrains.Rd.Impl): byte readers and writers, the read/write delegates the models
// declare, the primitive, enum, list, array and nullable serializers, and the registry of
// polymorphic types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JetBrains.Core;
using JetBrains.Rd;

namespace JetBrains.Serialization
{
  public class UnsafeWriter
  {
    private readonly MemoryStream myStream = new MemoryStream();
    private readonly BinaryWriter myWriter;

    public UnsafeWriter() { myWriter = new BinaryWriter(myStream, Encoding.UTF8); }

    public void Write(bool value) => myWriter.Write(value);
    public void Write(byte value) => myWriter.Write(value);
    public void Write(int value) => myWriter.Write(value);
    public void Write(long value) => myWriter.Write(value);
    public void Write(double value) => myWriter.Write(value);

    /// <summary>A length in bytes (-1 for null) and the UTF-8 bytes.</summary>
    public void Write(string value)
    {
      if (value == null) { myWriter.Write(-1); return; }
      Write(Encoding.UTF8.GetBytes(value));
    }

    public void Write(byte[] value)
    {
      myWriter.Write(value.Length);
      myWriter.Write(value);
    }

    public byte[] ToArray()
    {
      myWriter.Flush();
      return myStream.ToArray();
    }
  }

  public class UnsafeReader
  {
    private readonly BinaryReader myReader;

    public UnsafeReader(byte[] data) { myReader = new BinaryReader(new MemoryStream(data), Encoding.UTF8); }

    public bool ReadBool() => myReader.ReadBoolean();
    public byte ReadByte() => myReader.ReadByte();
    public int ReadInt() => myReader.ReadInt32();
    public long ReadLong() => myReader.ReadInt64();
    public double ReadDouble() => myReader.ReadDouble();
    public byte[] ReadByteArray() => myReader.ReadBytes(myReader.ReadInt32());

    public string ReadString()
    {
      var length = myReader.ReadInt32();
      return length < 0 ? null : Encoding.UTF8.GetString(myReader.ReadBytes(length));
    }
  }
}

namespace JetBrains.Rd
{
  using JetBrains.Serialization;

  public delegate T CtxReadDelegate<out T>(SerializationCtx ctx, UnsafeReader reader);
  public delegate void CtxWriteDelegate<in T>(SerializationCtx ctx, UnsafeWriter writer, T value);

  public class SerializationCtx
  {
    public SerializationCtx(ISerializers serializers) { Serializers = serializers; }
    public ISerializers Serializers { get; }
  }

  public interface ISerializers
  {
    void Register<T>(CtxReadDelegate<T> reader, CtxWriteDelegate<T> writer);
    void RegisterToplevelOnce(Type toplevelType, Action<ISerializers> register);
    T ReadPolymorphic<T>(SerializationCtx ctx, UnsafeReader reader);
    void WritePolymorphic<T>(SerializationCtx ctx, UnsafeWriter writer, T value);
  }
}

namespace JetBrains.Rd.Impl
{
  using JetBrains.Serialization;

  /// <summary>
  /// The primitive serializers, and the registry of polymorphic types: a registered value is
  /// written as its type id and its bytes, so the reader picks the type the writer had.
  /// </summary>
  public class Serializers : ISerializers
  {
    private readonly Dictionary<Type, Action<SerializationCtx, UnsafeWriter, object>> myWriters = new Dictionary<Type, Action<SerializationCtx, UnsafeWriter, object>>();
    private readonly Dictionary<long, CtxReadDelegate<object>> myReaders = new Dictionary<long, CtxReadDelegate<object>>();
    private readonly Dictionary<string, CtxReadDelegate<object>> myReadersByName = new Dictionary<string, CtxReadDelegate<object>>();
    private readonly HashSet<Type> myToplevels = new HashSet<Type>();

    public void Register<T>(CtxReadDelegate<T> reader, CtxWriteDelegate<T> writer)
    {
      lock (myWriters)
      {
        myWriters[typeof(T)] = (ctx, w, value) => writer(ctx, w, (T) value);
        myReaders[TypeId(typeof(T))] = myReadersByName[typeof(T).Name] = (ctx, r) => reader(ctx, r);
      }
    }

    public void RegisterToplevelOnce(Type toplevelType, Action<ISerializers> register)
    {
      lock (myWriters)
        if (!myToplevels.Add(toplevelType)) return;
      register(this);
    }

    public void WritePolymorphic<T>(SerializationCtx ctx, UnsafeWriter writer, T value)
    {
      if (value == null) { writer.Write(0L); return; }
      Action<SerializationCtx, UnsafeWriter, object> write;
      lock (myWriters)
        if (!myWriters.TryGetValue(value.GetType(), out write)) throw new InvalidOperationException($"Type {value.GetType().Name} is not registered");
      var bytes = new UnsafeWriter();
      write(ctx, bytes, value);
      writer.Write(TypeId(value.GetType()));
      writer.Write(bytes.ToArray());
    }

    /// <summary>A type this side does not know is read by the base type's "_Unknown" type, from
    /// the fields all subtypes write first.</summary>
    public T ReadPolymorphic<T>(SerializationCtx ctx, UnsafeReader reader)
    {
      var id = reader.ReadLong();
      if (id == 0) return default;
      var bytes = reader.ReadByteArray();
      CtxReadDelegate<object> read;
      lock (myWriters)
        if (!myReaders.TryGetValue(id, out read) && !myReadersByName.TryGetValue(typeof(T).Name + "_Unknown", out read))
          throw new InvalidOperationException($"No type registered with id {id} for {typeof(T).Name}");
      return (T) read(ctx, new UnsafeReader(bytes));
    }

    private static long TypeId(Type type) => RdId.Root.Mix(type.Name).Value;

    public static readonly CtxReadDelegate<Unit> ReadVoid = (ctx, reader) => Unit.Instance;
    public static readonly CtxWriteDelegate<Unit> WriteVoid = (ctx, writer, value) => { };
    public static readonly CtxReadDelegate<bool> ReadBool = (ctx, reader) => reader.ReadBool();
    public static readonly CtxWriteDelegate<bool> WriteBool = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<int> ReadInt = (ctx, reader) => reader.ReadInt();
    public static readonly CtxWriteDelegate<int> WriteInt = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<long> ReadLong = (ctx, reader) => reader.ReadLong();
    public static readonly CtxWriteDelegate<long> WriteLong = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<double> ReadDouble = (ctx, reader) => reader.ReadDouble();
    public static readonly CtxWriteDelegate<double> WriteDouble = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<string> ReadString = (ctx, reader) => reader.ReadString();
    public static readonly CtxWriteDelegate<string> WriteString = (ctx, writer, value) => writer.Write(value);
    public static T ReadEnum<T>(SerializationCtx ctx, UnsafeReader reader) where T : struct, Enum => (T) Enum.ToObject(typeof(T), reader.ReadInt());
    public static void WriteEnum<T>(SerializationCtx ctx, UnsafeWriter writer, T value) where T : struct, Enum => writer.Write(Convert.ToInt32(value));
  }

  /// <summary>Serializers built from an element's: a count then the elements; a presence flag then
  /// the value.</summary>
  public static class SerializersEx
  {
    public static CtxReadDelegate<List<T>> List<T>(CtxReadDelegate<T> inner) =>
      (ctx, reader) => Enumerable.Range(0, reader.ReadInt()).Select(_ => inner(ctx, reader)).ToList();

    public static CtxWriteDelegate<List<T>> List<T>(CtxWriteDelegate<T> inner) => (ctx, writer, value) => WriteAll(ctx, writer, value, inner);

    public static CtxReadDelegate<T[]> Array<T>(CtxReadDelegate<T> inner) =>
      (ctx, reader) => Enumerable.Range(0, reader.ReadInt()).Select(_ => inner(ctx, reader)).ToArray();

    public static CtxWriteDelegate<T[]> Array<T>(CtxWriteDelegate<T> inner) => (ctx, writer, value) => WriteAll(ctx, writer, value, inner);

    private static void WriteAll<T>(SerializationCtx ctx, UnsafeWriter writer, ICollection<T> value, CtxWriteDelegate<T> inner)
    {
      writer.Write(value.Count);
      foreach (var item in value) inner(ctx, writer, item);
    }

    public static CtxReadDelegate<T> NullableClass<T>(CtxReadDelegate<T> inner) where T : class =>
      (ctx, reader) => reader.ReadBool() ? inner(ctx, reader) : null;

    public static CtxWriteDelegate<T> NullableClass<T>(CtxWriteDelegate<T> inner) where T : class => (ctx, writer, value) =>
    {
      writer.Write(value != null);
      if (value != null) inner(ctx, writer, value);
    };

    public static CtxReadDelegate<T?> NullableStruct<T>(CtxReadDelegate<T> inner) where T : struct =>
      (ctx, reader) => reader.ReadBool() ? inner(ctx, reader) : (T?) null;

    public static CtxWriteDelegate<T?> NullableStruct<T>(CtxWriteDelegate<T> inner) where T : struct => (ctx, writer, value) =>
    {
      writer.Write(value.HasValue);
      if (value.HasValue) inner(ctx, writer, value.Value);
    };
  }
}

namespace JetBrains.Collections
{
  public static class CollectionsEx
  {
    /// <summary>A hash of the elements, so that arrays equal element by element hash alike.</summary>
    public static int ContentHashCode<T>(this T[] array)
    {
      if (array == null) return 0;
      unchecked
      {
        var hash = 0;
        foreach (var item in array) hash = hash * 31 + (item?.GetHashCode() ?? 0);
        return hash;
      }
    }
  }
}
