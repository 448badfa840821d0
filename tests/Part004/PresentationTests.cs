/*
 * Starts the product host and opens a solution in a temporary folder, then exercises the
 * presentation side of a running processing scope. The first test waits for the processor facade,
 * the Debug scope and the frontend's highlighting flag. It then puts one SQL issue straight into
 * the scope's issues over threshold and follows it through highlighting, the sequence-point
 * filter, a frontend notification, the highlighting setting and the tool window. The second test
 * checks that two requests for the Release scope made at once end with one shared scope, which is
 * also the cached one. Every wait polls with SpinWait for at most ten seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Notifications;
using Xunit;

namespace Tests.Part004
{
  public class PresentationTests
  {
    [Fact]
    public void IssuesOfTheRunningScopesAreHighlightedFilteredAndNotifiedToTheFrontend()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var protocol = shell.Container.GetComponent<ProtocolHost>();
      var notifications = new List<NotificationModel>();
      // Notifications arrive from the protocol while the test thread polls the list, so both sides
      // lock it.
      new NotificationsModel(definition.Lifetime, protocol.Frontend).Notification.Advise(definition.Lifetime, notification => { lock (notifications) notifications.Add(notification); });
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var facade = solution.GetComponent<DpaProcessorFacadeProvider>().ProcessorFacade;
      // The facade is set some time after the solution opens; the test fails if it has not
      // appeared within ten seconds.
      Assert.True(SpinWait.SpinUntil(() => facade.Value != null, TimeSpan.FromSeconds(10)));
      var config = new BuildConfigurationInfo { Identity = new BuildConfigurationId("Debug|Any CPU"), Name = "Debug" };
      Assert.True(SpinWait.SpinUntil(() => ((SolutionScope) facade.Value).TryGetProcessingScope(config) != null, TimeSpan.FromSeconds(10)));
      var scope = (ProcessingScope) ((SolutionScope) facade.Value).TryGetProcessingScope(config);
      var frontend = protocol.FrontendSolutionModel.GetCurrentSolution().GetDpaModel();
      // the presentation scope is set up: its highlightings follow the issues from here on
      Assert.True(SpinWait.SpinUntil(() => frontend.HighlightigsEnabled.Value, TimeSpan.FromSeconds(10)));

      // Both points carry id 5, but the second has no document and zero positions, so a match on
      // it shows the filter looks points up by id.
      var point = new SequencePoint(new SequencePointId(5), new Document(new DocumentId(1), "/work/app/Orders.cs"), 10, 1, 10, 30);
      var samePoint = new SequencePoint(new SequencePointId(5), null, 0, 0, 0, 0);
      // The issue's stack has two frames, and only the first has a sequence point.
      scope.Builder.Build<IActualIssuesOverThreshold>().ActualIssues.Add(new IssueId(1), new Issue(new IssueId(1), IssueType.SqlRecordCount,
        new StackTrace(new StackTraceId(1), new[] { new StackFrame(null, point), new StackFrame(null, null) }), new SqlCommandTextIssuePayload("select 1"), 11));

      var highlighting = scope.Builder.Build<IHighlightingFilterService>();
      var filter = scope.Builder.Build<FilterBySequencePoint>();
      // Highlighting picks up the added issue without any further call.
      Assert.Single(highlighting.ActiveIssues);
      Assert.Equal(new[] { IssueType.SqlRecordCount }, filter.IssueTypes(new[] { samePoint }));
      Assert.True(SpinWait.SpinUntil(() => { lock (notifications) return notifications.Count > 0; }, TimeSpan.FromSeconds(10)));
      // Only a database issue exists, so only the database flag in the text is True.
      Assert.Equal(new NotificationModel("Dynamic Program Analysis", "Issues found (allocations: False, database: True, ASP.NET: False)"), notifications.Single());

      // Turning the highlighting setting off application-wide empties both the active issues and
      // the filter's answer.
      solution.GetComponent<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide).SetValue(DpaSettings.IsHighlightingsOnExpr, false);
      Assert.Empty(highlighting.ActiveIssues);
      Assert.Empty(filter.IssueTypes(new[] { samePoint }));
      highlighting.HighlightingsEnabled.Value = true;
      Assert.Single(highlighting.ActiveIssues);

      Assert.False(frontend.IsToolWindowVisible.Value);
      // Applying the filter for the database window makes the frontend tool window visible and
      // records the applied point ids.
      filter.Apply(new[] { point.Id }, IssueToolWindow.Database);
      Assert.True(frontend.IsToolWindowVisible.Value);
      Assert.Equal(new[] { point.Id }, filter.Applied.Value);
    }

    [Fact]
    public void TwoCallersAskingAtOnceForTheScopeOfOneConfigurationGetTheSameRunningScope()
    {
      using var definition = Lifetime.Define();
      // Of the shared opening helper's results only the solution is used here.
      var (_, solution, _, _) = MediationTests.Open(definition.Lifetime);
      Assert.NotNull(Host.HostCommands.Mediator(solution));
      var scopes = solution.GetComponent<SolutionScopeComponent>().SolutionScope;
      var release = new BuildConfigurationInfo { Identity = new BuildConfigurationId("Release|Any CPU"), Name = "Release" };
      // Each request runs on its own thread and is joined, so Ask returns once the call has handed
      // back its task, not once the scope has finished.
      Task<ProcessingScope> Ask()
      {
        Task<ProcessingScope> asked = null;
        var thread = new Thread(() => asked = scopes.GetOrCreateProcessingScopeImpl(release));
        thread.Start();
        thread.Join();
        return asked;
      }
      Task<ProcessingScope> first = null, second = null;
      // the main thread is held until both callers have missed the cache and wait to run their scope
      ReentrancyGuard.Instance.Execute("test", () => (first, second) = (Ask(), Ask()));

      // Both tasks give the same scope instance, and the solution scope now returns that same
      // instance for Release.
      Assert.Same(first.Result, second.Result);
      Assert.Same(first.Result, scopes.TryGetProcessingScope(release));
    }
  }
}
