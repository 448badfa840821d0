namespace DPA.Core.Model {
  /// <summary>
  /// Defines types of user defined issues
  /// </summary>
  public enum IssueType {
    /// <summary>
    /// Starts at 1 and counts up; changing the order changes every stored value.
    /// </summary>
    AllocationClosure = 1,
    AllocationLoh,
    AllocationTopSoh,
    SqlCommandCount,
    SqlRecordCount,
    SqlConnectionCount,
    SqlCommandDuration,
    AspControllerActionDuration,
    AspHandlerDuration,
    AspViewComponentDuration
  }
}
