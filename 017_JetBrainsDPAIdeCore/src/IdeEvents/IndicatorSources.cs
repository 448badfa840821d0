using System;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
  /// <summary>
  /// The counts of the actual issues over threshold, in all and by kind. A change that moves the
  /// total between zero and non-zero is published at once, and all are when the processing is
  /// ready; others are grouped over half a second.
  /// </summary>
  [UsedImplicitly]
  public class IssuesThrottlingCounts
  {
    private readonly IDictionaryEvents<IssueId, Issue> myIssues;
    private readonly IDataController<int> myTotal = DataProviders.Create(0);
    private readonly IDataController<int> myAllocation = DataProviders.Create(0);
    private readonly IDataController<int> mySql = DataProviders.Create(0);
    private readonly IDataController<int> myAsp = DataProviders.Create(0);

    public IssuesThrottlingCounts(IActualIssuesOverThreshold actualIssues, IShellLocks shellLocks, Lifetime lifetime)
    {
      myIssues = actualIssues.ActualIssues;
      var groupingEvent = shellLocks.CreateGroupingEvent(lifetime, "IssuesThrottlingCounts", TimeSpan.FromMilliseconds(500), Publish);
      myIssues.AddRemove.Advise(lifetime, _ =>
      {
        if (myTotal.Value > 0 == myIssues.Count > 0) groupingEvent.FireIncoming();
        else Publish();
      });
      actualIssues.State.Subscribe(lifetime, state =>
      {
        if (state == ProcessingState.Ready) Publish();
      });
      Publish();
    }

    public IDataProvider<int> TotalIssuesCount => myTotal;
    public IDataProvider<int> AllocationIssuesCount => myAllocation;
    public IDataProvider<int> SqlIssuesCount => mySql;
    public IDataProvider<int> AspIssuesCount => myAsp;

    private void Publish()
    {
      var types = myIssues.Values.Select(issue => issue.Type.ToString()).ToList();
      myAllocation.Value = types.Count(type => type.StartsWith("Allocation"));
      mySql.Value = types.Count(type => type.StartsWith("Sql"));
      myAsp.Value = types.Count(type => type.StartsWith("Asp"));
      myTotal.Value = types.Count;
    }
  }

  /// <summary>
  /// The processing state the indicator presents: that of the actual issues.
  /// </summary>
  [UsedImplicitly]
  public class PresentingProcessingStateProvider
  {
    public PresentingProcessingStateProvider(IActualIssuesOverThreshold actualIssues)
    {
      ProcessingState = actualIssues.State;
    }

    public IDataProvider<ProcessingState> ProcessingState { get; }
  }
}

namespace JetBrains.DPA.Ide.Core
{
  /// <summary>
  /// The processing state of the presentation scope: that of its actual issues.
  /// </summary>
  [UsedImplicitly]
  public class ScopeProcessingState
  {
    public ScopeProcessingState(IActualIssuesOverThreshold actualIssues)
    {
      State = actualIssues.State;
    }

    public IDataProvider<ProcessingState> State { get; }
  }

  /// <summary>
  /// Shows the analysis notifications in the IDE.
  /// </summary>
  public interface INotificationsPublisher
  {
    void ShowIssuesNotification(bool allocationIssues, bool sqlIssues, bool aspIssues);
    void ShowNoEtwHostNotification();
    void ShowInsufficientResourceEtwNotification();
  }
}
