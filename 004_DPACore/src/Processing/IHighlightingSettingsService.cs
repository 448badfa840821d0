/*
 * Exposes one writable observable flag that turns highlightings on or off.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface IHighlightingSettingsService {
    IProperty<bool> HighlightingsEnabled { get; }
  }
}
