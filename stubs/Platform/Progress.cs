// Stand-in for the platform's progress and task executors (JetBrains.Application.Progress,
// JetBrains.Application.UI.Progress): a task runs at once on the calling thread with a progress
// indicator that records its state.
using System;

namespace JetBrains.Application.Progress
{
  public enum TaskCancelable { Yes, No }

  public interface IProgressIndicator : IDisposable
  {
    string TaskName { get; set; }
    string CurrentItemText { get; set; }
    double Fraction { get; set; }
    bool IsCanceled { get; }
    void Cancel();
  }

  /// <summary>Its name, step text and fraction are also properties to watch.</summary>
  public class ProgressIndicator : IProgressIndicator
  {
    public ProgressIndicator() { }
    public ProgressIndicator(JetBrains.Lifetimes.Lifetime lifetime) { }

    public JetBrains.DataFlow.IProperty<string> Name { get; } = new JetBrains.DataFlow.Property<string>("Name");
    public JetBrains.DataFlow.IProperty<string> StepName { get; } = new JetBrains.DataFlow.Property<string>("StepName");
    public JetBrains.DataFlow.IProperty<double> Fraction { get; } = new JetBrains.DataFlow.Property<double>("Fraction");
    public string TaskName { get => Name.Value; set => Name.Value = value; }
    public string CurrentItemText { get => StepName.Value; set => StepName.Value = value; }
    double IProgressIndicator.Fraction { get => Fraction.Value; set => Fraction.Value = value; }
    public bool IsCanceled { get; private set; }
    public void Cancel() => IsCanceled = true;
    public void Dispose() { }
  }

  public static class NullProgressIndicator
  {
    public static IProgressIndicator Create() => new ProgressIndicator();
  }

  public interface ITaskExecutor
  {
    /// <summary>Runs the task; false when it was cancelled.</summary>
    bool ExecuteTask(string title, TaskCancelable cancelable, Action<IProgressIndicator> task);
  }
}

namespace JetBrains.Application.UI.Progress
{
  using JetBrains.Application.Progress;

  public enum TaskThreadAffinity { Default, DispatcherThreadAsync }

  [ShellComponent]
  public class UITaskExecutor : ITaskExecutor
  {
    public ITaskExecutor FreeThreaded => this;

    /// <summary>
    /// The cancelable argument is ignored: the result is false only when the task itself calls
    /// Cancel, whereas the platform's executor also lets the user cancel a cancelable task.
    /// </summary>
    public bool ExecuteTask(string title, TaskCancelable cancelable, Action<IProgressIndicator> task)
    {
      var progress = new ProgressIndicator { TaskName = title };
      task(progress);
      return !progress.IsCanceled;
    }
  }

  [ShellComponent]
  public class UITaskExecutorSwitchingImplementation
  {
    private readonly UITaskExecutor myExecutor;
    public UITaskExecutorSwitchingImplementation(UITaskExecutor executor) { myExecutor = executor; }
    /// <summary>
    /// The affinity is ignored, and every call returns the same executor.
    /// </summary>
    public ITaskExecutor CreateExecutor(TaskThreadAffinity affinity) => myExecutor;
  }
}
