// Stand-in for the debugger client API's heap view contract (Mono.Debugging.Client.HeapView) and the
// front end's value handle, as part 003 uses them.
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Client.Values
{
  /// <summary>A value shown in the debugger's trees.</summary>
  public interface IValue : IDebuggerHierarchyObject
  {
  }
}

namespace Mono.Debugging.Client.HeapView
{
  public class ManagedHeapTypeInfo
  {
    public ManagedHeapTypeInfo(string typeName, long count, long size)
    {
      TypeName = typeName;
      Count = count;
      Size = size;
    }

    public string TypeName { get; }
    public long Count { get; }
    public long Size { get; }
  }

  public interface IHeapView
  {
    bool IsSupported { get; }
    IEnumerable<ManagedHeapTypeInfo> GetHeapTypeInformation(CancellationToken token);
    IEnumerable<IValue> GetInstances(string clrTypeName, int startIndex, int count, CancellationToken token);
  }
}
