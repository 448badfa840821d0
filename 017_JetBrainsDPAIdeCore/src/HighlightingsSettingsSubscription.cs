/*
 * Binds the IDE's highlighting-enabled property to the model's HighlightigsEnabled property,
 * keeping the two linked until the given lifetime ends.
 */
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Core
{
  public class HighlightingsSettingsSubscription
  {
    public HighlightingsSettingsSubscription([NotNull] IHighlightingSettingsService highlightingSettingsService, DpaModel model, Lifetime lifetime) {
      highlightingSettingsService.HighlightingsEnabled.Bind(lifetime, model.HighlightigsEnabled);
    }
  }
}
