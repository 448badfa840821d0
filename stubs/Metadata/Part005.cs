// Stand-in for the metadata reader (JetBrains.Metadata.Reader.API) as part 005's stepping asks it:
// the interface methods a method implements explicitly, and the IL offset of a sequence point.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataMethodImplementsEx
  {
    extension(IMetadataMethod method)
    {
      /// <summary>The full names of the methods this one overrides or implements explicitly.</summary>
      public IReadOnlyList<string> ImplementedMethods =>
        method is CecilMethod cecil ? cecil.Definition.Overrides.Select(o => o.FullName).ToList() : new List<string>();
    }
  }
}

namespace JetBrains.Metadata.IL
{
  public static class DebugSequencePointEx
  {
    extension(JetBrains.Metadata.Debug.DebugSequencePoint point)
    {
      public int Offset => point.IlOffset;
    }
  }
}
