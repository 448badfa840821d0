/*
 * Serves localized strings for this assembly through a resource manager that follows the current
 * culture context. The static constructor subscribes for the process lifetime to culture changes
 * and swaps in a lazily built manager, or clears it when no component is present. ResourceManager
 * falls back to an error manager while none is set, and the other members read through it.
 */
namespace JetBrains.dotCover.Model.Interface.Resources {
  using System;  
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Globalization;
  using System.Runtime.CompilerServices;
  
  using JetBrains.Annotations;
  using JetBrains.Application;   
  using JetBrains.Application.I18n;   
  using JetBrains.Application.I18n.Plurals;   
  using JetBrains.DataFlow;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Util;
  using JetBrains.Util.Logging;
  
  [DebuggerNonUserCode]
  public static class Strings {
    private static readonly ILogger ourLog = Logger.GetLogger("JetBrains.dotCover.Model.Interface.Resources.Strings");
    /// <summary>
    /// Replaced on each culture change; creation waits until first use.
    /// </summary>
    static private Lazy<JetResourceManager> ourResourceManager;
    static Strings() 
    {              
      CultureContextComponent.Instance.Change.Advise(Lifetime.Eternal,
      (PropertyChangedEventArgs<CultureContextComponent> args) => {
        var component = args.HasNew ? args.New : null;
        if (component != null)
          ourResourceManager = new Lazy<JetResourceManager>(() => component.CreateResourceManager("JetBrains.dotCover.Model.Interface.Resources.Strings", typeof (Strings).Assembly));
        else
          ourResourceManager = null;
      });
    }
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static JetResourceManager ResourceManager { get { var f = ourResourceManager; return f != null ? f.Value : ErrorJetResourceManager.Instance;  } }
    
    public static string Choice(string format, params object[] args)
    {  
      var chFormatter = ResourceManager.ChoiceFormatter;
      // Returns "???" when the manager offers no choice formatter.
      return chFormatter == null ? "???" : String.Format(chFormatter, format, args);
    }
    
    public static string DummyText { get { return ResourceManager.GetString("DummyText", null); } }
  }
}
