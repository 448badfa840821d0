/*
 * Implements the Avalonia clipboard for text only, by relaying text over the window-management
 * protocol model: copying fires a signal with the text, and pasting makes a synchronous call to
 * get it. Every data-object, format and transfer member does nothing and reports no data.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Input;
using Avalonia.Input.Platform;
using JetBrains.Annotations;
using JetBrains.Core;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host;

public class OffscreenClipboard : IClipboard
{
  [NotNull]
  private readonly WindowManagementModel _windowManagementModel;

  public OffscreenClipboard([NotNull] WindowManagementModel windowManagementModel)
  {
    _windowManagementModel = windowManagementModel ?? throw new ArgumentNullException(nameof(windowManagementModel));
  }

  public Task<string> GetTextAsync()
  {
    // The blocking Sync round trip is wrapped in a task from Task.Factory.StartNew, so the caller
    // gets a result it can await.
    return Task.Factory.StartNew(() => _windowManagementModel.PasteFromClipboard.Sync(Unit.Instance));
  }

  public Task SetTextAsync(string text)
  {
    // Fire-and-forget: the returned task is already complete whether or not the other side handled
    // the text.
    _windowManagementModel.CopyToClipboard.Fire(text);

    return Task.CompletedTask;
  }

  public Task ClearAsync()
  {
    // Clearing is sent as a copy of an empty string.
    _windowManagementModel.CopyToClipboard.Fire(string.Empty);

    return Task.CompletedTask;
  }

  public Task SetDataObjectAsync(IDataObject data)
  {
    return Task.CompletedTask;
  }

  public Task<string[]> GetFormatsAsync() => Task.FromResult(Array.Empty<string>());
  public Task<object?> GetDataAsync(string format) => Task.FromResult<object?>(null);
  public Task SetDataAsync(IAsyncDataTransfer? dataTransfer) => Task.CompletedTask;
  public Task FlushAsync() => Task.CompletedTask;
  public Task<IAsyncDataTransfer?> TryGetDataAsync() => Task.FromResult<IAsyncDataTransfer?>(null);
  public Task<IDataObject?> TryGetInProcessDataObjectAsync() => Task.FromResult<IDataObject?>(null);
  public Task<IAsyncDataTransfer?> TryGetInProcessDataAsync() => Task.FromResult<IAsyncDataTransfer?>(null);
}
