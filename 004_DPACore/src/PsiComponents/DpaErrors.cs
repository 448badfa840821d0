namespace DPA.Core.PsiComponents
{
  /// <summary>
  /// The highlighting group of the analysis issues.
  /// </summary>
  public static class DpaErrors
  {
    public const string Id = "Dynamic Program Analysis Errors";
  }
}
