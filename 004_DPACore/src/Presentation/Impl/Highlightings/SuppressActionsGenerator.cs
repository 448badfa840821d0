namespace DPA.Core.Presentation.Impl.Highlightings
{
  /// <summary>
  /// The suppress actions a highlighting offers for its issues; the highlighting only holds it, as
  /// the front end draws the actions.
  /// </summary>
  public class SuppressActionsGenerator
  {
  }
}
