/*
 * The Persist methods hand back a Method or SequencePoint, and the Get methods look one up by its
 * typed id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;

namespace DPA.Core.Session
{
  public interface IMetadataCache
  {
    Method PersistMethod(Method method);
    Method GetMethod(MethodId id);

    SequencePoint PersistSequencePoint(SequencePoint sequencePoint);
    SequencePoint GetSequencePoint(SequencePointId id);
  }
}
