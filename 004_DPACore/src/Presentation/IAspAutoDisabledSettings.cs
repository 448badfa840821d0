/*
 * Holds observable settings for switching off the three ASP duration inspections automatically.
 * These are an events-per-frame count, a frame length, a master switch and one disabled flag per
 * inspection. Only those three flags have setters here.
 */
using System;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
  public interface IAspAutoDisabledSettings {
    IReadonlyProperty<int> AutoDisableAspInspectionsEventsPerFrameCount { get; }

    IReadonlyProperty<TimeSpan> AutoDisableAspInspectionsFrameSize { get; }

    IReadonlyProperty<bool> IsAutoDisabledAspControllerActionDurationInspection { get; }
    IReadonlyProperty<bool> IsAutoDisabledAspHandlerDurationInspection { get; }
    IReadonlyProperty<bool> IsAutoDisabledAspViewComponentDurationInspection { get; }
    IReadonlyProperty<bool> IsOnAutoDisableAspInspections { get; }

    void SetIsAutoDisabledAspControllerActionDurationInspection(bool isAutoDisabled);
    void SetIsAutoDisabledAspHandlerDurationInspection(bool isSet);
    void SetIsAutoDisabledAspViewComponentDurationInspection(bool isSet);
  }
}
