/*
 * Maps key codes to handlers. AddBinding wraps an action so that the service of type T is fetched
 * from the provider each time the key is handled, not when it is bound. HandleKey runs the handler
 * bound to a key and ignores keys with none.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Keyboard
{
  public class JetKeyboardService : IDesignerKeyboardService
  {
    private readonly Dictionary<Keys, Action> myKeyboardHandlers = new Dictionary<Keys, Action>();

    private readonly IServiceProvider myProvider;

    public JetKeyboardService(IServiceProvider serviceProvider)
    {
      myProvider = serviceProvider;
    }

    public void AddBinding<T>(Keys keyCode, Action<T> action) where T : class
    {
      Action handler = () =>
      {
        var value = myProvider.GetService<T>();
        action(value);
      };

      // Binding a key again replaces its earlier handler.
      myKeyboardHandlers[keyCode] = handler;
    }

    public void HandleKey(Keys keyCode)
    {
      if (myKeyboardHandlers.TryGetValue(keyCode, out var handler))
        handler();
    }
  }
}
