/*
 * A boolean configuration node whose value is bound to TimelineInfo.LoadPdb, and whose IsEnabled
 * property is bound to TimelineInfo.ProfileNative.
 */
using System;
using System.Collections.Generic;
using JetBrains.Profiler.Windows.Info;


namespace JetBrains.Profiler.Configurations
{
  public class MonoLoadPdb : BooleanValueNode
  {
    public override Dictionary<Type, string> BindTo
    {
      // Builds a new dictionary on every read.
      get { return new Dictionary<Type, string>
      {
        {typeof(TimelineInfo), nameof(TimelineInfo.LoadPdb)},
      }; }
    }

    public override Dictionary<Property, (Type, string)> PropertyBindings
    {
      get
      {
        return new Dictionary<Property, (Type, string)>
        {
          {
            // The enabled state follows ProfileNative, not LoadPdb itself.
            Property.IsEnabled ,
            (typeof(TimelineInfo), nameof(TimelineInfo.ProfileNative))
          },
        };
      }
    }
  }
}
