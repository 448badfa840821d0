/*
 * Keeps one in-memory clipboard object; SetData overwrites it and GetData returns it, null before
 * any set.
 */
namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands
{
  public class JetClipboard
  {
    private object myInternalObject;

    public object GetData()
    {
      return myInternalObject;
    }

    public void SetData(object data)
    {
      myInternalObject = data;
    }
  }
}
