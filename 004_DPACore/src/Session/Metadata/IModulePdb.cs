/*
 * Reads debug documents by index and a method's sequence points by metadata token.
 */
using DPA.Core.Model;
using JetBrains.Metadata.Access;

namespace DPA.Core.Session.Metadata
{
  public interface IModulePdb
  {
    Document GetDebugDocument(int index);

    Model.Session.SequencePoint[] GetSequencePoints(MetadataToken methodToken);
  }
}
