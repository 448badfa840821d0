// Stand-in for the memory-mapped storage of the profilers' common library
// (JetBrains.Common.MemoryMappedStorage, JetBrains.Common.Util.MemoryMappedStorage): a file mapped
// into memory and cut into nested sections. Every section has a type, a header area that counts as
// present once written, and a data area that holds its child sections or its own stream.
//
// Section record, little endian: int32 type, int32 header state (1 = written), int64 header
// capacity, int64 data capacity, int64 bytes of the data area taken by child sections, int64
// reserved, then the header area and the data area. The file starts with the root section, whose
// children are the storage's sections. A streaming section's data area is an int64 element count
// followed by the elements.
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IMemoryMappedHeader
  {
    IntPtr DataPtr { get; }
    long Size { get; }
  }

  public interface IReadonlyMemoryMappedSection
  {
    int Type { get; }
    IntPtr DataPtr { get; }
    long DataSize { get; }

    /// <summary>Null while nobody has created the header.</summary>
    IMemoryMappedHeader LoadHeader(Lifetime lifetime);
  }

  public interface IMemoryMappedSection : IReadonlyMemoryMappedSection
  {
    IMemoryMappedHeader CreateHeader(Lifetime lifetime, int size);
    void WriteHeader(byte[] header);
    T TryReadHeader<T>(Func<IStreamContentReader, T> read) where T : class;
    ISectionsEnumerator LoadSections(Lifetime lifetime);
    IMemoryMappedSection AddSection(int type, long headerCapacity, long dataCapacity);
  }

  public interface ISectionEntry
  {
    int Type { get; }
    IMemoryMappedSection CreateSection(Lifetime lifetime);
  }

  public interface ISectionsEnumerator
  {
    bool MoveNext();
    ISectionEntry Current { get; }
  }

  public interface IMemoryMappedStorage
  {
    ISectionsEnumerator LoadSections(Lifetime lifetime);
    IMemoryMappedSection AddSection(int type, long headerCapacity, long dataCapacity);
  }

  public static class MemoryMappedStorageFactory
  {
    /// <summary>Sizes the file and writes an empty root section into it.</summary>
    public static IMemoryMappedStorage Create(Lifetime lifetime, SafeFileHandle file, long size)
    {
      RandomAccess.SetLength(file, size);
      var storage = new Storage(lifetime, file, 0);
      storage.Root.Initialize(0, 0, size - Section.RecordSize);
      return storage;
    }

    public static IMemoryMappedStorage OpenReadWrite(Lifetime lifetime, SafeFileHandle file, long offset) => new Storage(lifetime, file, offset);
  }

  internal sealed unsafe class Storage : IMemoryMappedStorage
  {
    public readonly Section Root;

    public Storage(Lifetime lifetime, SafeFileHandle file, long offset)
    {
      var mapping = MemoryMappedFile.CreateFromFile(file, null, 0, MemoryMappedFileAccess.ReadWrite, HandleInheritability.None, true);
      var view = mapping.CreateViewAccessor(offset, 0, MemoryMappedFileAccess.ReadWrite);
      byte* start = null;
      view.SafeMemoryMappedViewHandle.AcquirePointer(ref start);
      lifetime.OnTermination(() =>
      {
        view.SafeMemoryMappedViewHandle.ReleasePointer();
        view.Dispose();
        mapping.Dispose();
      });
      Root = new Section(start + view.PointerOffset);
    }

    public ISectionsEnumerator LoadSections(Lifetime lifetime) => Root.LoadSections(lifetime);
    public IMemoryMappedSection AddSection(int type, long headerCapacity, long dataCapacity) => Root.AddSection(type, headerCapacity, dataCapacity);
  }

  internal sealed unsafe class Section : IMemoryMappedSection, ISectionEntry
  {
    public const int RecordSize = 40;
    private readonly byte* myRecord;

    public Section(byte* record) { myRecord = record; }

    private ref int State => ref *(int*) (myRecord + 4);
    private long HeaderCapacity => *(long*) (myRecord + 8);
    private ref long ChildrenLength => ref *(long*) (myRecord + 24);
    private byte* Header => myRecord + RecordSize;

    public int Type => *(int*) myRecord;
    public IntPtr DataPtr => (IntPtr) (Header + HeaderCapacity);
    public long DataSize => *(long*) (myRecord + 16);
    public long TotalSize => RecordSize + HeaderCapacity + DataSize;

    public void Initialize(int type, long headerCapacity, long dataCapacity)
    {
      *(int*) myRecord = type;
      *(long*) (myRecord + 8) = headerCapacity;
      *(long*) (myRecord + 16) = dataCapacity;
      ChildrenLength = 0;
      Volatile.Write(ref State, 0);
    }

    public IMemoryMappedSection CreateSection(Lifetime lifetime) => this;

    public IMemoryMappedHeader LoadHeader(Lifetime lifetime) => Volatile.Read(ref State) == 1 ? new HeaderArea(this) : null;

    public IMemoryMappedHeader CreateHeader(Lifetime lifetime, int size)
    {
      if (size > HeaderCapacity) throw new ArgumentOutOfRangeException(nameof(size), $"Header of {size} bytes does not fit {HeaderCapacity}");
      new Span<byte>(Header, (int) HeaderCapacity).Clear();
      Volatile.Write(ref State, 1);
      return new HeaderArea(this);
    }

    public void WriteHeader(byte[] header)
    {
      if (header.Length > HeaderCapacity) throw new ArgumentOutOfRangeException(nameof(header), $"Header of {header.Length} bytes does not fit {HeaderCapacity}");
      header.AsSpan().CopyTo(new Span<byte>(Header, header.Length));
      Volatile.Write(ref State, 1);
    }

    public T TryReadHeader<T>(Func<IStreamContentReader, T> read) where T : class =>
      Volatile.Read(ref State) == 1 ? read(new MemoryContentReader(Header, HeaderCapacity)) : null;

    public ISectionsEnumerator LoadSections(Lifetime lifetime) => new Enumerator(this);

    public IMemoryMappedSection AddSection(int type, long headerCapacity, long dataCapacity)
    {
      var size = RecordSize + headerCapacity + dataCapacity;
      var end = Interlocked.Add(ref ChildrenLength, size);
      if (end > DataSize)
      {
        Interlocked.Add(ref ChildrenLength, -size);
        throw new InvalidOperationException($"Section of {size} bytes does not fit the storage");
      }
      var child = new Section((byte*) DataPtr + end - size);
      child.Initialize(type, headerCapacity, dataCapacity);
      return child;
    }

    private sealed class HeaderArea : IMemoryMappedHeader
    {
      private readonly Section mySection;
      public HeaderArea(Section section) { mySection = section; }
      public IntPtr DataPtr => (IntPtr) mySection.Header;
      public long Size => mySection.HeaderCapacity;
    }

    private sealed class Enumerator : ISectionsEnumerator
    {
      private readonly Section myParent;
      private long myOffset;

      public Enumerator(Section parent) { myParent = parent; }

      public ISectionEntry Current { get; private set; }

      public bool MoveNext()
      {
        if (myOffset >= Volatile.Read(ref myParent.ChildrenLength)) return false;
        var current = new Section((byte*) myParent.DataPtr + myOffset);
        myOffset += current.TotalSize;
        Current = current;
        return true;
      }
    }
  }
}

namespace JetBrains.Common.Util.MemoryMappedStorage
{
  using JetBrains.Common.MemoryMappedStorage;

  public interface IBlittableContentReader
  {
    byte ReadByte();
    int ReadInt32();
    uint ReadUInt32();
    long ReadInt64();
    ulong ReadUInt64();
  }

  public interface IStreamContentReader : IBlittableContentReader
  {
    ushort ReadUInt16();
    Guid ReadGuid();
    byte[] ReadBytes(int count);
    /// <summary>An int32 byte count (-1 for null) followed by the UTF-8 bytes.</summary>
    string ReadUtf8String();
  }

  public interface IStreamingSectionEnumerator<out T>
  {
    bool MoveNext();
    T Current { get; }
  }

  public sealed unsafe class MemoryContentReader : IStreamContentReader
  {
    private readonly byte* myStart;
    private readonly long myLength;

    public MemoryContentReader(byte* start, long length)
    {
      myStart = start;
      myLength = length;
    }

    public long Position { get; set; }

    private byte* Take(int count)
    {
      if (Position + count > myLength) throw new EndOfStreamException($"Reading {count} bytes at {Position} of {myLength}");
      var at = myStart + Position;
      Position += count;
      return at;
    }

    public byte ReadByte() => *Take(1);
    public ushort ReadUInt16() => *(ushort*) Take(2);
    public int ReadInt32() => *(int*) Take(4);
    public uint ReadUInt32() => *(uint*) Take(4);
    public long ReadInt64() => *(long*) Take(8);
    public ulong ReadUInt64() => *(ulong*) Take(8);
    public Guid ReadGuid() => new Guid(new ReadOnlySpan<byte>(Take(16), 16));
    public byte[] ReadBytes(int count) => new ReadOnlySpan<byte>(Take(count), count).ToArray();

    public string ReadUtf8String()
    {
      var count = ReadInt32();
      return count < 0 ? null : Encoding.UTF8.GetString(Take(count), count);
    }
  }

  /// <summary>Elements of any size, read one after another as the writer counts them in.</summary>
  public abstract unsafe class EnumerableStreamingSection<T>
  {
    private readonly IReadonlyMemoryMappedSection mySection;

    protected EnumerableStreamingSection(Lifetime lifetime, IReadonlyMemoryMappedSection section) { mySection = section; }

    protected abstract T ReadElement(IStreamContentReader reader);

    protected long* CountPtr => (long*) mySection.DataPtr;

    public IStreamingSectionEnumerator<T> GetEnumerator() => new Enumerator(this);

    private sealed class Enumerator : IStreamingSectionEnumerator<T>
    {
      private readonly EnumerableStreamingSection<T> myOwner;
      private readonly MemoryContentReader myReader;
      private long myIndex;

      public Enumerator(EnumerableStreamingSection<T> owner)
      {
        myOwner = owner;
        myReader = new MemoryContentReader((byte*) owner.mySection.DataPtr + sizeof(long), owner.mySection.DataSize - sizeof(long));
      }

      public T Current { get; private set; }

      public bool MoveNext()
      {
        if (myIndex >= Volatile.Read(ref *myOwner.CountPtr)) return false;
        Current = myOwner.ReadElement(myReader);
        myIndex++;
        return true;
      }
    }
  }

  /// <summary>Elements of one size, reachable by index once the writer has counted them in.</summary>
  public abstract unsafe class IndexableStreamingSection<T>
  {
    private readonly IReadonlyMemoryMappedSection mySection;
    private long myElementSize = -1;

    protected IndexableStreamingSection(Lifetime lifetime, IReadonlyMemoryMappedSection section) { mySection = section; }

    protected abstract T ReadElement(IBlittableContentReader reader);

    public long Count => Volatile.Read(ref *(long*) mySection.DataPtr);

    public T this[long index]
    {
      get
      {
        if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
        var reader = new MemoryContentReader((byte*) mySection.DataPtr + sizeof(long), mySection.DataSize - sizeof(long));
        if (myElementSize < 0)
        {
          ReadElement(reader);
          myElementSize = reader.Position;
        }
        reader.Position = index * myElementSize;
        return ReadElement(reader);
      }
    }
  }
}
