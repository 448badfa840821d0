using DPA.Core.Model;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
  /// <summary>
  /// The per issue type registrations IssueTypeScopesRegistrations makes in a processing scope: each
  /// goes into the child scope of its issue type, where the IssueType itself is registered too.
  /// </summary>
  public static class ProcessingScopeIssueTypeEx
  {
    public static void RegisterIssueTypeServices<TTooltipProvider, TSuppressor>(this ProcessingScope scope, Lifetime lifetime, IssueType issueType)
    {
      var builder = scope.GetIssueTypeScopeBuilder(issueType).Builder;
      builder.Treat<IIssueTooltipProvider>().AsCreated<TTooltipProvider>().AsSingleton(lifetime);
      builder.Treat<IIssueTypeSuppressor>().AsCreated<TSuppressor>().AsSingleton(lifetime);
    }

    /// <summary>
    /// The payload types name what the issue storage keeps for the type; the persistence helper is
    /// what stores it.
    /// </summary>
    public static void RegisterIssueTypeServices<TIssuePayload, TOccurrencePayload, TPersistenceHelper, TDalIssuePayload, TDalOccurrencePayload>(
      this ProcessingScope scope, Lifetime lifetime, IssueType issueType)
    {
      scope.GetIssueTypeScopeBuilder(issueType).Builder.Treat<TPersistenceHelper>().AsIs().AsSingleton(lifetime);
    }
  }
}
