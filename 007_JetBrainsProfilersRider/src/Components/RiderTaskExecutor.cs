/*
 * Runs a task synchronously while mirroring its progress into a Rider background-task entry. Each
 * call takes a new integer id and registers a task model whose header, progress and description
 * follow the indicator's name, fraction and step name. Cancelling in the model cancels the
 * indicator. The entry is removed when the call's lifetime ends. The result is true on success and
 * false when the task throws.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Progress;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.BackgroundTask;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Profilers.Rider.Components
{
  public class RiderTaskExecutor : ITaskExecutor
  {
    private readonly BackgroundTasksModel _model;

    private int _taskId;

    private readonly ILogger _logger = Logger.GetLogger<RiderTaskExecutor>();

    public RiderTaskExecutor([NotNull] BackgroundTasksModel model)
    {
      _model = model;
    }

    public bool ExecuteTask(string name, TaskCancelable cancelable, Action<IProgressIndicator> task)
    {
      _taskId++;
      var bgModel = new BackgroundTaskModel(null, name, cancelable == TaskCancelable.Yes);
      return Lifetime.Using(lifetime =>
      {
        // Copying the counter lets the termination handler remove this call's id even if a nested
        // call increments _taskId.
        var taskId = _taskId;
        lifetime.OnTermination(() =>
        {
          _model.Tasks.Remove(taskId);
        });
        var pi = new ProgressIndicator(lifetime);
        pi.Name.Change.Advise_HasNew(lifetime, changed =>
        {
          bgModel.Header.Value = changed.New;
        });
        pi.Fraction.Change.Advise_HasNew(lifetime, changed =>
        {
          bgModel.Progress.Value = changed.New;
        });
        pi.StepName.Change.Advise_HasNew(lifetime, changed =>
        {
          bgModel.Description.Value = changed.New;
        });
        bgModel.IsCancelled.WhenTrue(lifetime, _ =>
        {
          pi.Cancel();
        });

        _model.Tasks.Add(taskId, bgModel);

        try
        {
          task(pi);
          return true;
        }
        catch (Exception exception)
        {
          if (!exception.IsOperationCanceled())
            _logger.Error(exception);
          return false;
        }
      });
    }
  }
}
