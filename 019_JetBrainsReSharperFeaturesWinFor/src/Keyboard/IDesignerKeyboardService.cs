/*
 * Declares binding a key to an action on a T, and handling a pressed key.
 */
using System;
using System.Windows.Forms;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Keyboard
{
  public interface IDesignerKeyboardService
  {
    void AddBinding<T>(Keys keyCode, Action<T> action) where T : class;

    void HandleKey(Keys keyCode);
  }
}
