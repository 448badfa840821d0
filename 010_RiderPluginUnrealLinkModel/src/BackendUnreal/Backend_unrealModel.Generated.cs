#pragma warning disable 1591

namespace RiderPlugin.UnrealLink.Model.BackendUnreal {
  public class LiveCodingModel : JetBrains.Rd.Base.RdExtBase {
    
    /// <summary>
    /// Each RdCall field takes Unit, so a request carries no payload and only the bool answer
    /// travels back from whatever handler is bound to that call.
    /// </summary>
    private readonly JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> _LC_IsEnabledByDefault;
    
    /// <summary>
    /// A bool signal sends one value per fire, and the public method of the same name is the only
    /// way this class fires it.
    /// </summary>
    private readonly JetBrains.Rd.Impl.RdSignal<bool> _LC_EnableByDefault;
    
    private readonly JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> _LC_IsEnabledForSession;
    
    private readonly JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> _LC_CanEnableForSession;
    
    private readonly JetBrains.Rd.Impl.RdSignal<bool> _LC_EnableForSession;
    
    private readonly JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> _LC_IsCompiling;
    
    private readonly JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> _LC_HasStarted;
    
    /// <summary>
    /// A Unit signal carries no data, so the fire itself is the whole message.
    /// </summary>
    private readonly JetBrains.Rd.Impl.RdSignal<JetBrains.Core.Unit> _LC_Compile;
    
    /// <summary>
    /// This signal is published only as an ISource, so code using the model can subscribe to it but
    /// has no public way here to fire it.
    /// </summary>
    private readonly JetBrains.Rd.Impl.RdSignal<JetBrains.Core.Unit> _LC_OnPatchComplete;
    
    //fields
    public JetBrains.Rd.Tasks.IRdCall<JetBrains.Core.Unit, bool> LC_IsEnabledByDefault {get {return _LC_IsEnabledByDefault;}}
    public void LC_EnableByDefault(bool value) { _LC_EnableByDefault.Fire(value);}
    public JetBrains.Rd.Tasks.IRdCall<JetBrains.Core.Unit, bool> LC_IsEnabledForSession {get {return _LC_IsEnabledForSession;}}
    public JetBrains.Rd.Tasks.IRdCall<JetBrains.Core.Unit, bool> LC_CanEnableForSession {get {return _LC_CanEnableForSession;}}
    public void LC_EnableForSession(bool value) { _LC_EnableForSession.Fire(value);}
    public JetBrains.Rd.Tasks.IRdCall<JetBrains.Core.Unit, bool> LC_IsCompiling {get {return _LC_IsCompiling;}}
    public JetBrains.Rd.Tasks.IRdCall<JetBrains.Core.Unit, bool> LC_HasStarted {get {return _LC_HasStarted;}}
    /// <summary>
    /// ReactiveEx.Fire is needed because a Unit signal has no natural argument, and it fires with
    /// the single Unit value.
    /// </summary>
    public void LC_Compile() { JetBrains.Collections.Viewable.ReactiveEx.Fire(_LC_Compile);}
    public JetBrains.Collections.Viewable.ISource<JetBrains.Core.Unit> LC_OnPatchComplete {get {return _LC_OnPatchComplete;}}
    //initializer
    private LiveCodingModel(JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> lC_IsEnabledByDefault, JetBrains.Rd.Impl.RdSignal<bool> lC_EnableByDefault, JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> lC_IsEnabledForSession, JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> lC_CanEnableForSession, JetBrains.Rd.Impl.RdSignal<bool> lC_EnableForSession, JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> lC_IsCompiling, JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool> lC_HasStarted, JetBrains.Rd.Impl.RdSignal<JetBrains.Core.Unit> lC_Compile, JetBrains.Rd.Impl.RdSignal<JetBrains.Core.Unit> lC_OnPatchComplete) {
      // Every endpoint must be non-null, and the first missing one throws ArgumentNullException
      // naming that parameter before any field is assigned.
      if (lC_IsEnabledByDefault == null) throw new System.ArgumentNullException("lC_IsEnabledByDefault");
      if (lC_EnableByDefault == null) throw new System.ArgumentNullException("lC_EnableByDefault");
      if (lC_IsEnabledForSession == null) throw new System.ArgumentNullException("lC_IsEnabledForSession");
      if (lC_CanEnableForSession == null) throw new System.ArgumentNullException("lC_CanEnableForSession");
      if (lC_EnableForSession == null) throw new System.ArgumentNullException("lC_EnableForSession");
      if (lC_IsCompiling == null) throw new System.ArgumentNullException("lC_IsCompiling");
      if (lC_HasStarted == null) throw new System.ArgumentNullException("lC_HasStarted");
      if (lC_Compile == null) throw new System.ArgumentNullException("lC_Compile");
      if (lC_OnPatchComplete == null) throw new System.ArgumentNullException("lC_OnPatchComplete");
      _LC_IsEnabledByDefault = lC_IsEnabledByDefault;
      _LC_EnableByDefault = lC_EnableByDefault;
      _LC_IsEnabledForSession = lC_IsEnabledForSession;
      _LC_CanEnableForSession = lC_CanEnableForSession;
      _LC_EnableForSession = lC_EnableForSession;
      _LC_IsCompiling = lC_IsCompiling;
      _LC_HasStarted = lC_HasStarted;
      _LC_Compile = lC_Compile;
      _LC_OnPatchComplete = lC_OnPatchComplete;
      // The string keys label each endpoint for binding, and one entry is added per endpoint, nine
      // in all, so an endpoint left out of this list is never attached to the connection.
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_IsEnabledByDefault", _LC_IsEnabledByDefault));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_EnableByDefault", _LC_EnableByDefault));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_IsEnabledForSession", _LC_IsEnabledForSession));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_CanEnableForSession", _LC_CanEnableForSession));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_EnableForSession", _LC_EnableForSession));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_IsCompiling", _LC_IsCompiling));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_HasStarted", _LC_HasStarted));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_Compile", _LC_Compile));
      BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("lC_OnPatchComplete", _LC_OnPatchComplete));
    }
    /// <summary>
    /// Each endpoint gets a matching reader and writer: ReadVoid and WriteVoid for Unit, and
    /// ReadBool and WriteBool for bool. The arguments are positional, so swapping two of the same
    /// type would still compile but would silently swap those endpoints.
    /// </summary>
    internal LiveCodingModel() : this(
      new JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool), 
      new JetBrains.Rd.Impl.RdSignal<bool>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool), 
      new JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool), 
      new JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool), 
      new JetBrains.Rd.Impl.RdSignal<bool>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool), 
      new JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool), 
      new JetBrains.Rd.Tasks.RdCall<JetBrains.Core.Unit, bool>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool), 
      new JetBrains.Rd.Impl.RdSignal<JetBrains.Core.Unit>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid), 
      new JetBrains.Rd.Impl.RdSignal<JetBrains.Core.Unit>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid)
    ) {}
    
    /// <summary>
    /// RdExtBase reads this fixed constant as the model's serialization hash, and it is not
    /// computed from the fields at run time.
    /// </summary>
    protected override long SerializationHash => -1876100804104359916;
    
    //serializer.register
    protected override System.Action<JetBrains.Rd.ISerializers> Register => RegisterDeclaredTypesSerializers;
    /// <summary>
    /// The model declares no custom types because every endpoint uses built-in bool or void
    /// serializers, so it only forwards to RdEditorRoot's registration. RegisterToplevelOnce keeps
    /// that from repeating when several models trigger it.
    /// </summary>
    public static void RegisterDeclaredTypesSerializers(JetBrains.Rd.ISerializers serializers) {
      serializers.RegisterToplevelOnce(typeof(RiderPlugin.UnrealLink.Model.BackendUnreal.RdEditorRoot), RiderPlugin.UnrealLink.Model.BackendUnreal.RdEditorRoot.RegisterDeclaredTypesSerializers);
    }
    
    /// <summary>
    /// Each endpoint is printed as "name = value" on its own line inside the indent cookie, and the
    /// using block restores the indent before the closing parenthesis.
    /// </summary>
    public override void Print(JetBrains.Rd.Util.PrettyPrinter printer) {
      printer.Println("LiveCodingModel (");
      using (printer.IndentCookie()) {
        printer.Print("lC_IsEnabledByDefault = "); _LC_IsEnabledByDefault.PrintEx(printer); printer.Println();
        printer.Print("lC_EnableByDefault = "); _LC_EnableByDefault.PrintEx(printer); printer.Println();
        printer.Print("lC_IsEnabledForSession = "); _LC_IsEnabledForSession.PrintEx(printer); printer.Println();
        printer.Print("lC_CanEnableForSession = "); _LC_CanEnableForSession.PrintEx(printer); printer.Println();
        printer.Print("lC_EnableForSession = "); _LC_EnableForSession.PrintEx(printer); printer.Println();
        printer.Print("lC_IsCompiling = "); _LC_IsCompiling.PrintEx(printer); printer.Println();
        printer.Print("lC_HasStarted = "); _LC_HasStarted.PrintEx(printer); printer.Println();
        printer.Print("lC_Compile = "); _LC_Compile.PrintEx(printer); printer.Println();
        printer.Print("lC_OnPatchComplete = "); _LC_OnPatchComplete.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    /// <summary>
    /// Routing through Print with a single-line printer gives the same content as Print but
    /// collapsed onto one line.
    /// </summary>
    public override string ToString() {
      var printer = new JetBrains.Rd.Util.SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
  
  public static class RdEditorModelLiveCodingModelEx {
    /// <summary>
    /// GetOrCreateExtension returns the extension already stored under "liveCodingModel" and runs
    /// the lambda only when none exists, so all callers of one editor model share a single
    /// LiveCodingModel.
    /// </summary>
    public static LiveCodingModel GetLiveCodingModel(this RiderPlugin.UnrealLink.Model.BackendUnreal.RdEditorModel rdEditorModel) {
      return rdEditorModel.GetOrCreateExtension("liveCodingModel", () => new LiveCodingModel());
    }
  }
}
#pragma warning restore 1591
