/*
 * Holds, per issue type, the name, unit, default and scale of its threshold, and converts between
 * the stored value and the integer shown in the UI. Stored values are bytes, ticks or counts. The
 * ten subclasses set allocations to bytes shown as KB, database counts to scale 1, and durations
 * to ticks shown as milliseconds.
 */
namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// The threshold of one issue type: the model value divided by the scale is what the UI shows.
  /// </summary>
  public abstract class IssueThresholdSettings : IIssueThresholdSettings
  {
    private readonly long myScale;

    protected IssueThresholdSettings(string name, string units, long scale, long defaultValue)
    {
      Name = name;
      Units = units;
      myScale = scale;
      DefaultValue = defaultValue;
    }

    public string Units { get; }
    public string Name { get; }
    public long DefaultValue { get; }

    /// <summary>
    /// Integer division truncates, and the result is capped at int.MaxValue. So 1500 bytes show as
    /// 1 KB, and converting that back gives 1024, not 1500.
    /// </summary>
    public int ConvertModel2Present(long value) => (int) System.Math.Min(int.MaxValue, value / myScale);

    /// <summary>
    /// The int is widened to long before the multiply, so 300 ms becomes 300 * 10000 = 3,000,000
    /// ticks without overflowing.
    /// </summary>
    public long ConvertPresent2Model(int value) => value * myScale;

    /// <summary>
    /// The ignore threshold uses the same unit and truncation as the displayed value.
    /// </summary>
    public int ConvertModel2IgnoreThreshold(long value) => ConvertModel2Present(value);
  }

  public class ClosureAllocationIssueThresholdSettings : IssueThresholdSettings
  {
    public ClosureAllocationIssueThresholdSettings() : base("Closure allocations", "KB", 1024, 10 * 1024) { }
  }

  public class LohAllocationIssueThresholdSettings : IssueThresholdSettings
  {
    /// <summary>
    /// This default is 1024 KB, that is 1,048,576 bytes; the small object heap default below is
    /// 10240 KB.
    /// </summary>
    public LohAllocationIssueThresholdSettings() : base("Large object heap allocations", "KB", 1024, 1024 * 1024) { }
  }

  public class TopSohAllocationIssueThresholdSettings : IssueThresholdSettings
  {
    public TopSohAllocationIssueThresholdSettings() : base("Small object heap allocations", "KB", 1024, 10 * 1024 * 1024) { }
  }

  public class SqlCommandCountIssueThresholdSettings : IssueThresholdSettings
  {
    public SqlCommandCountIssueThresholdSettings() : base("Database commands", "commands", 1, 10) { }
  }

  public class SqlRecordCountIssueThresholdSettings : IssueThresholdSettings
  {
    public SqlRecordCountIssueThresholdSettings() : base("Database records", "records", 1, 100) { }
  }

  public class SqlConnectionCountIssueThresholdSettings : IssueThresholdSettings
  {
    public SqlConnectionCountIssueThresholdSettings() : base("Database connections", "connections", 1, 10) { }
  }

  public class SqlCommandDurationIssueThresholdSettings : IssueThresholdSettings
  {
    /// <summary>
    /// Duration defaults are stored in ticks, so 300 ms is kept as 3,000,000 and shown as 300.
    /// </summary>
    public SqlCommandDurationIssueThresholdSettings() : base("Database command duration", "ms", System.TimeSpan.TicksPerMillisecond, 300 * System.TimeSpan.TicksPerMillisecond) { }
  }

  public class AspControllerActionDurationIssueThresholdSettings : IssueThresholdSettings
  {
    public AspControllerActionDurationIssueThresholdSettings() : base("MVC action duration", "ms", System.TimeSpan.TicksPerMillisecond, 500 * System.TimeSpan.TicksPerMillisecond) { }
  }

  public class AspHandlerDurationIssueThresholdSettings : IssueThresholdSettings
  {
    public AspHandlerDurationIssueThresholdSettings() : base("Razor page handler duration", "ms", System.TimeSpan.TicksPerMillisecond, 500 * System.TimeSpan.TicksPerMillisecond) { }
  }

  public class AspViewComponentDurationIssueThresholdSettings : IssueThresholdSettings
  {
    public AspViewComponentDurationIssueThresholdSettings() : base("View component duration", "ms", System.TimeSpan.TicksPerMillisecond, 300 * System.TimeSpan.TicksPerMillisecond) { }
  }
}
