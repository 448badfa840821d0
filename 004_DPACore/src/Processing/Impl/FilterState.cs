namespace DPA.Core.Processing.Impl
{
  /// <summary>
  /// Whether the processes a run starts are filtered by name, and how.
  /// </summary>
  public enum FilterState
  {
    NoFilter,
    IncludeOnly,
    Exclude
  }
}
