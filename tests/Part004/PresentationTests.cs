using System.Collections.Generic;
using System.IO;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.Settings;
using JetBrains.Application.Components;
using JetBrains.Application.Settings;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using Xunit;

namespace Tests.Part004
{
  public class PresentationTests
  {
    private sealed class CodebaseFilter : ICodebaseFilterService
    {
      public CodebaseFilter(Lifetime lifetime) => ActiveIssues = new DictionaryEvents<IssueId, Issue>(lifetime, "Codebase");
      public IDictionaryEvents<IssueId, Issue> ActiveIssues { get; }
      public IAsyncDataProvider<ProcessingState> State { get; } = DataProviders.CreateAsync(ProcessingState.Ready);
      public void Reanalyze() { }
    }

    private sealed class Activator : IToolWindowActivator
    {
      public readonly List<(ToolWindowTab, ISolution)> Activated = new();
      public void Activate(ToolWindowTab issueToolWindow, ISolution solution) => Activated.Add((issueToolWindow, solution));
    }

    [Fact]
    public void IssuesAreHighlightedAtTheirSequencePointsWhileTheSettingIsOn()
    {
      using var definition = Lifetime.Define();
      var lifetime = definition.Lifetime;
      var store = new SettingsStore();
      var codebase = new CodebaseFilter(lifetime);
      var point = new SequencePoint(new SequencePointId(5), new Document(new DocumentId(1), "/work/app/Orders.cs"), 10, 1, 10, 30);
      var samePoint = new SequencePoint(new SequencePointId(5), null, 0, 0, 0, 0);
      codebase.ActiveIssues.Add(new IssueId(1), new Issue(new IssueId(1), IssueType.SqlRecordCount,
        new StackTrace(new StackTraceId(1), new[] { new StackFrame(null, point), new StackFrame(null, null) }), new SqlCommandTextIssuePayload("select 1"), 11));

      var highlighting = new HighlightingFilterService(lifetime, codebase, store);
      var aggregator = new SequencePointAggregator(lifetime, highlighting);
      var activator = new Activator();
      var solution = new SolutionImpl(lifetime, Directory.CreateTempSubdirectory().FullName, new ComponentContainer(lifetime, "Shell"));
      var filter = new FilterBySequencePoint(lifetime, activator, aggregator, solution);

      Assert.Equal(new[] { IssueType.SqlRecordCount }, filter.IssueTypes(new[] { samePoint }));
      store.BindToContextLive(lifetime, ContextRange.ApplicationWide).SetValue(DpaSettings.IsHighlightingsOnExpr, false);
      Assert.Empty(highlighting.ActiveIssues);
      Assert.Empty(filter.IssueTypes(new[] { samePoint }));
      highlighting.HighlightingsEnabled.Value = true;
      Assert.Single(highlighting.ActiveIssues);

      filter.Apply(new[] { point.Id }, IssueToolWindow.Database);
      Assert.Equal((ToolWindowTab.Database, (ISolution) solution), activator.Activated.Single());
      Assert.Equal(new[] { point.Id }, filter.Applied.Value);
    }
  }
}
