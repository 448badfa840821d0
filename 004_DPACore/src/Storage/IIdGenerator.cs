/*
 * Issues fresh typed ids, with one method per entity kind, from strings and modules through to
 * issues and method instances.
 */
using DPA.Core.Model.Id;

namespace DPA.Core.Storage
{
  public interface IIdGenerator
  {
    StringId NextStringId();
    ModuleId NextModuleId();
    MethodId NextMethodId();
    DocumentId NextDocumentId();
    MethodNamePartsId NextMethodNamePartsId();
    SequencePointId NextSequencePointId();
    SessionId NextSessionId();
    StackFrameId NextStackFrameId();
    StackTraceId NextStackTraceId();
    /// <summary>
    /// NextSuspicionId is the method that yields OccurrenceId values.
    /// </summary>
    OccurrenceId NextSuspicionId();
    IssueId NextIssueId();
    ModuleInstanceId NextModuleInstanceId();
    MethodInstanceId NextMethodInstanceId();
  }
}
