// Stand-in for the exception texts of the profilers' common library (JetBrains.Common.Util.Exceptions):
// an exception as another process reports it, its message and its full text.
namespace JetBrains.Common.Util.Exceptions
{
  public class ExceptionText
  {
    public ExceptionText(string message, string fullText)
    {
      Message = message;
      FullText = fullText;
    }

    public string Message { get; }
    public string FullText { get; }
  }
}
