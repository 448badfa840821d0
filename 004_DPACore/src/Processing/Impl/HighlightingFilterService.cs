/*
 * Mirrors the codebase filter service's active issues into a separate issue dictionary, but only
 * while the application-wide highlighting setting is on. The constructor subscribes to upstream
 * additions and removals and to changes of that setting. Switching the setting on copies every
 * current upstream issue, and switching it off clears the mirror. Processing state is passed
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model.Id;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class HighlightingFilterService : IHighlightingFilterService
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<HighlightingFilterService>();


    public IDictionaryEvents<IssueId, Model.Issue> ActiveIssues { get; }

    public IDataProvider<ProcessingState> State { get; }

    public IProperty<bool> HighlightingsEnabled { get; }

    public HighlightingFilterService(Lifetime lifetime, ICodebaseFilterService codebaseFilterService,
                                     [NotNull] ISettingsStore settingsStore)
    {
      this.State = codebaseFilterService.State;
      this.ActiveIssues = new DictionaryEvents<IssueId, Model.Issue>(lifetime, "HighlightingFilterService");
      this.HighlightingsEnabled = new Property<bool>(lifetime, "HighlightingsEnabled", true);


      var settings = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);

      // The property is bound to the live application-wide setting, so toggling the setting drives
      // the Change handler below.
      this.HighlightingsEnabled = settings.GetValueProperty(lifetime, DpaSettings.IsHighlightingsOnExpr);




      codebaseFilterService.ActiveIssues.AddRemove.Advise(lifetime,
        f =>
        {
          var issue = f.Value;
          switch (f.Action)
          {
            case AddRemove.Add:
              // Issues added while highlighting is off are dropped here and picked up later by
              // AddRange when it is switched back on.
              if (this.HighlightingsEnabled.Value)
                this.ActiveIssues.Add(issue);
              return;
            case AddRemove.Remove:
              // The key may be absent, for example when the issue arrived while highlighting was
              // off.
              if (this.ActiveIssues.ContainsKey(issue.Key))
                this.ActiveIssues.Remove(issue.Key);
              return;
            default:
              throw new ArgumentOutOfRangeException();
          }
        });

      this.HighlightingsEnabled.Change.Advise(lifetime, (isEnabled) =>
      {
        // Change events without a new value are ignored.
        if (!isEnabled.HasNew) return;

        if (isEnabled.New)
        {
          ourLogger.Verbose($"Set On");
          this.ActiveIssues.AddRange(codebaseFilterService.ActiveIssues);
        }
        else
        {
          ourLogger.Verbose($"Set Off");
          this.ActiveIssues.Clear();
        }
      });
    }
  }
}
