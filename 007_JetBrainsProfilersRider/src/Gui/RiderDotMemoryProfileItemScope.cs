/*
 * Profile item scope for Rider that keeps the standard dotMemory scope behaviour and changes only
 * how the global home activator is resolved.
 */
using Armature;
using Armature.Core;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Common.Util.DataPipes;
using JetBrains.dotMemory.Home.GUI.Avalonia.Assembler.Scoping;
using JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Services;

namespace JetBrains.Profilers.Rider.Gui;

public class RiderDotMemoryProfileItemScope : DotMemoryProfileItemScope
{
  public RiderDotMemoryProfileItemScope(Lifetime lifetime, [NotNull] Builder parentBuilder,
    [NotNull] IComponentContainer shell, [NotNull] IHomeActivator homeActivator) 
    : base(lifetime, parentBuilder, shell, homeActivator)
  {
    // This registration is made after the base constructor has run, so it overrides any base
    // binding. The activator's data provider is created already set to true.
    Builder.TreatOverride<IGlobalHomeActivator>().AsInstance(new GlobalHomeActivator(DataProviders.Create(true)));
  }
}
