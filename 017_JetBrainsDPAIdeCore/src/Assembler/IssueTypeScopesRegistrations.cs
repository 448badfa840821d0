/*
 * Registers the threshold settings class for each of ten issue types, grouped as allocation, SQL
 * and ASP.NET issues, each in that issue type's own scope inside a solution scope.
 * SetupSolutionScope in CommonIdeDpaScopeConfigurator calls this right after registering the
 * issue-type service locator and before delegating to the wrapped configurator.
 */
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.Assembler;

[PublicAPI]
public static class IssueTypeScopesRegistrations
{
  /// <summary>
  /// Each call binds IIssueThresholdSettings to one concrete settings class for exactly one
  /// IssueType, so a new issue type gets threshold settings in the solution scope only if a line
  /// for it is added here.
  /// </summary>
  public static void RegisterSolutionScopeIssueComponents(this SolutionScope scope, Lifetime lifetime)
  {
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<ClosureAllocationIssueThresholdSettings>(scope, lifetime, IssueType.AllocationClosure);
    
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<LohAllocationIssueThresholdSettings>(scope, lifetime, IssueType.AllocationLoh);
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<TopSohAllocationIssueThresholdSettings>(scope, lifetime, IssueType.AllocationTopSoh);
    
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlCommandCountIssueThresholdSettings>(scope, lifetime, IssueType.SqlCommandCount);
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlRecordCountIssueThresholdSettings>(scope, lifetime, IssueType.SqlRecordCount);
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlConnectionCountIssueThresholdSettings>(scope, lifetime, IssueType.SqlConnectionCount);
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlCommandDurationIssueThresholdSettings>(scope, lifetime, IssueType.SqlCommandDuration);
    
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<AspControllerActionDurationIssueThresholdSettings>(scope, lifetime, IssueType.AspControllerActionDuration);
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<AspHandlerDurationIssueThresholdSettings>(scope, lifetime, IssueType.AspHandlerDuration);
    CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<AspViewComponentDurationIssueThresholdSettings>(scope, lifetime, IssueType.AspViewComponentDuration);
  }
}
