namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  /// <summary>
  /// The AI assistant the analysis may offer; absent in this product.
  /// </summary>
  public interface IDpaAiAssistant
  {
  }
}
