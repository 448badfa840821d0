using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using DPA.Core.Presentation.Impl;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    [UsedImplicitly]
    public class HighlightingServiceStateUpdater
    {
        public HighlightingServiceStateUpdater(HighlightingService highlightingService, DpaModel model, Lifetime lifetime)
        {
            highlightingService.State.Subscribe(lifetime, state =>
            {
                // Highlightings count as ready only in the Ready state. Every other state,
                // including Processing, clears the flag.
                model.IsHighlightingsReady.Value = state == global::DPA.Core.Processing.ProcessingState.Ready;
            });
        }
    }
}
