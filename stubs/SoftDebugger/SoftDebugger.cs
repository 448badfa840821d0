// Stand-in for the soft-debugger wire client (Mono.Debugger.Soft): the debuggee's virtual machine,
// its mirrors, events and event requests. The test or example plays the runtime: it builds the
// domains, assemblies and types, raises the events, and the stand-in keeps the requests and their filters.
// A type of an assembly's file loads when it is first asked for, with its methods.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Mono.Debugger.Soft
{
  public class VersionInfo
  {
    public VersionInfo(int major, int minor, string vmVersion = "Mono stand-in")
    {
      MajorVersion = major;
      MinorVersion = minor;
      VMVersion = vmVersion;
    }

    public int MajorVersion { get; }
    public int MinorVersion { get; }
    public string VMVersion { get; }

    public bool AtLeast(int major, int minor) =>
      MajorVersion > major || MajorVersion == major && MinorVersion >= minor;

    public override string ToString() => $"{MajorVersion}.{MinorVersion}";
  }

  public class VirtualMachine
  {
    private readonly List<EventRequest> myRequests = new List<EventRequest>();
    private readonly List<AppDomainMirror> myDomains = new List<AppDomainMirror>();
    private readonly BlockingCollection<EventSet> myEvents = new BlockingCollection<EventSet>();
    private EventSet myCurrentSet;
    private long myNextId;

    public VirtualMachine(VersionInfo version)
    {
      Version = version;
      RootDomain = CreateAppDomain("root");
    }

    public VersionInfo Version { get; }
    public AppDomainMirror RootDomain { get; }
    public List<Invocation> Invocations { get; } = new List<Invocation>();

    internal long NextId() => ++myNextId;

    /// <summary>The requests the debugger has enabled and not disabled since.</summary>
    public IEnumerable<EventRequest> EnabledRequests => myRequests.Where(r => r.Enabled);

    public AppDomainMirror CreateAppDomain(string friendlyName)
    {
      var domain = new AppDomainMirror(this, friendlyName);
      myDomains.Add(domain);
      return domain;
    }

    public TypeLoadEventRequest CreateTypeLoadRequest() => Add(new TypeLoadEventRequest(this));

    public BreakpointEventRequest CreateBreakpointRequest(MethodMirror method, long ilOffset) =>
      Add(new BreakpointEventRequest(this, method, ilOffset));

    /// <summary>
    /// The exception type is dropped, so the request carries no type; in the wire client the
    /// request keeps that type and reports only exceptions of it, with a null type meaning every
    /// exception.
    /// </summary>
    public ExceptionEventRequest CreateExceptionRequest(TypeMirror exceptionType) => Add(new ExceptionEventRequest(this));

    private T Add<T>(T request) where T : EventRequest
    {
      myRequests.Add(request);
      return request;
    }

    /// <summary>
    /// The runtime's side: raises the events as one set, the debuggee suspended, and waits until the
    /// debugger has handled them; true when it resumed the debuggee.
    /// </summary>
    public bool Raise(params Event[] events)
    {
      var set = new EventSet(events);
      myEvents.Add(set);
      set.Handled.Wait();
      return set.Resumed;
    }

    /// <summary>The debugger's side: waits for the next event set; null once the debugger detached.</summary>
    public EventSet GetNextEventSet()
    {
      myCurrentSet?.Handled.Set();
      return myEvents.TryTake(out myCurrentSet, System.Threading.Timeout.Infinite) ? myCurrentSet : null;
    }

    public void Resume()
    {
      // With no event set being handled, this call just returns; the wire client throws
      // InvalidOperationException when the virtual machine is not suspended.
      if (myCurrentSet == null)
        return;
      myCurrentSet.Resumed = true;
      myCurrentSet.Handled.Set();
    }

    public void Detach()
    {
      myEvents.CompleteAdding();
      myCurrentSet?.Handled.Set();
    }

    public IList<TypeMirror> GetTypes(string name, bool ignoreCase) =>
      myDomains.SelectMany(d => d.GetAssemblies()).Select(a => a.GetType(name, false, ignoreCase)).Where(t => t != null).ToList();
  }

  public abstract class Mirror
  {
    protected Mirror(VirtualMachine vm, long id)
    {
      VirtualMachine = vm;
      Id = id;
    }

    public VirtualMachine VirtualMachine { get; }
    public long Id { get; }
  }

  public abstract class Value : Mirror
  {
    protected Value(VirtualMachine vm, long id) : base(vm, id) { }
    public abstract TypeMirror Type { get; }
  }

  public class ObjectMirror : Value
  {
    private readonly TypeMirror myType;

    public ObjectMirror(TypeMirror type) : base(type.VirtualMachine, type.VirtualMachine.NextId())
    {
      myType = type;
    }

    public override TypeMirror Type => myType;
  }

  public class AppDomainMirror : Mirror
  {
    private readonly List<AssemblyMirror> myAssemblies = new List<AssemblyMirror>();

    internal AppDomainMirror(VirtualMachine vm, string friendlyName) : base(vm, vm.NextId())
    {
      FriendlyName = friendlyName;
    }

    public string FriendlyName { get; }

    /// <summary>The first assembly loaded into the domain.</summary>
    public AssemblyMirror Corlib => myAssemblies.FirstOrDefault();

    public AssemblyMirror[] GetAssemblies() => myAssemblies.ToArray();

    public AssemblyMirror LoadAssembly(string name, string location)
    {
      var assembly = new AssemblyMirror(this, new AssemblyName(name), location);
      myAssemblies.Add(assembly);
      return assembly;
    }

    /// <summary>A type of this domain by its full name; the corlib gets the types that no assembly has.</summary>
    public TypeMirror TypeByName(string fullName) =>
      myAssemblies.Select(a => a.GetType(fullName, false, false)).FirstOrDefault(t => t != null) ?? Corlib.DefineType(fullName);
  }

  public class AssemblyMirror : Mirror
  {
    private readonly AssemblyName myName;
    private readonly List<TypeMirror> myTypes = new List<TypeMirror>();
    private readonly Mono.Cecil.ModuleDefinition myModule;

    internal AssemblyMirror(AppDomainMirror domain, AssemblyName name, string location) : base(domain.VirtualMachine, domain.VirtualMachine.NextId())
    {
      Domain = domain;
      myName = name;
      Location = location;
      myModule = File.Exists(location) ? Mono.Cecil.ModuleDefinition.ReadModule(location) : null;
      ManifestModule = new ModuleMirror(this, myModule?.Mvid ?? Guid.Empty);
    }

    public AppDomainMirror Domain { get; }
    public string Location { get; }
    public ModuleMirror ManifestModule { get; }
    public IReadOnlyList<TypeMirror> Types => myTypes;

    public AssemblyName GetName() => myName;

    /// <summary>A type of the assembly; one of its file that nobody asked for yet loads now, as the runtime loads a type on its first use.</summary>
    public TypeMirror GetType(string name, bool throwOnError, bool ignoreCase)
    {
      var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
      var type = myTypes.FirstOrDefault(t => string.Equals(t.FullName, name, comparison))
        ?? (myModule?.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, name, comparison)) is { } definition ? DefineType(definition.FullName, definition) : null);
      if (type == null && throwOnError)
        throw new TypeLoadException(name);
      return type;
    }

    public TypeMirror DefineType(string fullName) => DefineType(fullName, null);

    private TypeMirror DefineType(string fullName, Mono.Cecil.TypeDefinition definition)
    {
      var type = new TypeMirror(this, fullName, definition);
      myTypes.Add(type);
      return type;
    }

    public override string ToString() => myName.FullName;
  }

  public class ModuleMirror : Mirror
  {
    internal ModuleMirror(AssemblyMirror assembly, Guid mvid) : base(assembly.VirtualMachine, assembly.VirtualMachine.NextId())
    {
      Assembly = assembly;
      ModuleVersionId = mvid;
    }

    public AssemblyMirror Assembly { get; }
    /// <summary>The MVID of the assembly file's module; empty when there is no file.</summary>
    public Guid ModuleVersionId { get; }
    public string FullyQualifiedName => Assembly.Location;
  }

  public class TypeMirror : Mirror
  {
    private readonly List<MethodMirror> myMethods = new List<MethodMirror>();
    private Mono.Cecil.TypeDefinition myDefinition;

    internal TypeMirror(AssemblyMirror assembly, string fullName, Mono.Cecil.TypeDefinition definition) : base(assembly.VirtualMachine, assembly.VirtualMachine.NextId())
    {
      Assembly = assembly;
      FullName = fullName;
      myDefinition = definition;
    }

    public AssemblyMirror Assembly { get; }
    public ModuleMirror Module => Assembly.ManifestModule;
    public string FullName { get; }
    /// <summary>
    /// A nested type read from a module file has a full name that joins it to the outer type with
    /// '/', and that part stays in Name here, whereas the runtime reports the nested type's own
    /// name.
    /// </summary>
    public string Name => FullName.Substring(FullName.LastIndexOf('.') + 1);

    /// <summary>The type's methods; those its assembly's file gives it are read on the first call.</summary>
    public MethodMirror[] GetMethods()
    {
      foreach (var method in System.Threading.Interlocked.Exchange(ref myDefinition, null)?.Methods ?? Enumerable.Empty<Mono.Cecil.MethodDefinition>())
        DefineMethod(method.Name, method.Parameters.Select(p => Assembly.Domain.TypeByName(p.ParameterType.FullName)).ToArray()).MetadataToken = method.MetadataToken.ToInt32();
      return myMethods.ToArray();
    }

    /// <summary>
    /// Runs a static method of the type on the thread: the stand-in records the call and runs the method
    /// of the assembly file in this process, with the primitive and string arguments; the result comes
    /// back as a value of the domain, and an assembly the method loaded is loaded into the domain too.
    /// </summary>
    public Value InvokeMethod(ThreadMirror thread, MethodMirror method, IList<Value> arguments)
    {
      // The thread is not used: the method runs by reflection in this process instead of in the
      // debuggee on that thread, and any argument that is neither a string nor a primitive value
      // reaches it as null.
      VirtualMachine.Invocations.Add(new Invocation(method, arguments.ToArray()));
      var file = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.Location == Assembly.Location) ?? System.Reflection.Assembly.LoadFrom(Assembly.Location);
      var code = file.ManifestModule.ResolveMethod(method.MetadataToken);
      var result = code.Invoke(null, arguments.Select(a => a is StringMirror s ? s.Value : (a as PrimitiveValue)?.Value).ToArray());
      if (result == null)
        return null;
      if (result is string text)
        return new StringMirror(Assembly.Domain, text);
      if (result is System.Reflection.Assembly loaded && Assembly.Domain.GetAssemblies().All(a => a.Location != loaded.Location))
        Assembly.Domain.LoadAssembly(loaded.GetName().Name, loaded.Location);
      return result.GetType().IsPrimitive ? new PrimitiveValue(Assembly.Domain, result) : (Value) new ObjectMirror(Assembly.Domain.TypeByName(result.GetType().FullName));
    }

    public MethodMirror DefineMethod(string name, params TypeMirror[] parameterTypes)
    {
      var method = new MethodMirror(this, name, parameterTypes);
      myMethods.Add(method);
      return method;
    }

    public override string ToString() => FullName;
  }

  public class MethodMirror : Mirror
  {
    private readonly ParameterInfoMirror[] myParameters;

    internal MethodMirror(TypeMirror declaringType, string name, TypeMirror[] parameterTypes) : base(declaringType.VirtualMachine, declaringType.VirtualMachine.NextId())
    {
      DeclaringType = declaringType;
      Name = name;
      myParameters = parameterTypes.Select(t => new ParameterInfoMirror(this, t)).ToArray();
    }

    public TypeMirror DeclaringType { get; }
    public string Name { get; }
    public string FullName => DeclaringType.FullName + ":" + Name;
    /// <summary>The method's token in its module's metadata, which its debug symbols refer to.</summary>
    public int MetadataToken { get; set; }

    public ParameterInfoMirror[] GetParameters() => myParameters;
  }

  public class ParameterInfoMirror : Mirror
  {
    internal ParameterInfoMirror(MethodMirror method, TypeMirror type) : base(method.VirtualMachine, method.VirtualMachine.NextId())
    {
      ParameterType = type;
    }

    public TypeMirror ParameterType { get; }
  }

  public class ThreadMirror : Mirror
  {
    private readonly List<StackFrame> myFrames = new List<StackFrame>();

    public ThreadMirror(VirtualMachine vm, string name) : base(vm, vm.NextId())
    {
      Name = name;
    }

    public string Name { get; }

    /// <summary>The frames of the thread, the top one first.</summary>
    public StackFrame[] GetFrames() => myFrames.ToArray();

    /// <summary>The thread calls the method and stops at its start.</summary>
    public StackFrame Enter(MethodMirror method, AppDomainMirror domain)
    {
      var frame = new StackFrame(this, method, domain);
      myFrames.Insert(0, frame);
      return frame;
    }
  }

  public class StackFrame : Mirror
  {
    internal StackFrame(ThreadMirror thread, MethodMirror method, AppDomainMirror domain) : base(thread.VirtualMachine, thread.VirtualMachine.NextId())
    {
      Thread = thread;
      Method = method;
      Domain = domain;
    }

    public ThreadMirror Thread { get; }
    public MethodMirror Method { get; }
    public AppDomainMirror Domain { get; }
  }

  public class PrimitiveValue : Value
  {
    private readonly TypeMirror myType;

    public PrimitiveValue(AppDomainMirror domain, object value) : base(domain.VirtualMachine, domain.VirtualMachine.NextId())
    {
      Value = value;
      myType = domain.TypeByName(value.GetType().FullName);
    }

    public object Value { get; }
    public override TypeMirror Type => myType;
  }

  public class StringMirror : ObjectMirror
  {
    public StringMirror(AppDomainMirror domain, string value) : base(domain.TypeByName("System.String"))
    {
      Value = value;
    }

    public string Value { get; }
  }

  /// <summary>A method the debugger ran in the debuggee, with its arguments.</summary>
  public class Invocation
  {
    public Invocation(MethodMirror method, Value[] arguments)
    {
      Method = method;
      Arguments = arguments;
    }

    public MethodMirror Method { get; }
    public Value[] Arguments { get; }
  }

  public abstract class EventRequest
  {
    protected EventRequest(VirtualMachine vm)
    {
      VirtualMachine = vm;
    }

    public VirtualMachine VirtualMachine { get; }
    public bool Enabled { get; private set; }

    /// <summary>
    /// Enabling an already enabled request is accepted here; the wire client throws
    /// InvalidOperationException for it.
    /// </summary>
    public void Enable() => Enabled = true;
    public void Disable() => Enabled = false;
  }

  public class TypeLoadEventRequest : EventRequest
  {
    internal TypeLoadEventRequest(VirtualMachine vm) : base(vm) { }

    /// <summary>
    /// The filters can be set while the request is enabled, and this stub never applies them
    /// itself; the wire client lets a request be changed only while it is disabled.
    /// </summary>
    public string[] TypeNameFilter { get; set; }
    public string[] SourceFileFilter { get; set; }
  }

  public class BreakpointEventRequest : EventRequest
  {
    internal BreakpointEventRequest(VirtualMachine vm, MethodMirror method, long location) : base(vm)
    {
      Method = method;
      Location = location;
    }

    public MethodMirror Method { get; }
    public long Location { get; }
  }

  public class ExceptionEventRequest : EventRequest
  {
    internal ExceptionEventRequest(VirtualMachine vm) : base(vm) { }
  }

  /// <summary>Events the runtime raised together; the debuggee stays suspended until the debugger resumes it.</summary>
  public class EventSet
  {
    internal EventSet(Event[] events)
    {
      Events = events;
    }

    public Event[] Events { get; }
    internal bool Resumed { get; set; }
    internal System.Threading.ManualResetEventSlim Handled { get; } = new System.Threading.ManualResetEventSlim();
  }

  public abstract class Event
  {
    protected Event(VirtualMachine vm, ThreadMirror thread, EventRequest request)
    {
      VirtualMachine = vm;
      Thread = thread;
      Request = request;
    }

    public VirtualMachine VirtualMachine { get; }
    public ThreadMirror Thread { get; }
    public EventRequest Request { get; }
  }

  public class AppDomainCreateEvent : Event
  {
    public AppDomainCreateEvent(AppDomainMirror domain, ThreadMirror thread = null) : base(domain.VirtualMachine, thread, null)
    {
      Domain = domain;
    }

    public AppDomainMirror Domain { get; }
  }

  public class AppDomainUnloadEvent : Event
  {
    public AppDomainUnloadEvent(AppDomainMirror domain, ThreadMirror thread = null) : base(domain.VirtualMachine, thread, null)
    {
      Domain = domain;
    }

    public AppDomainMirror Domain { get; }
  }

  public class AssemblyLoadEvent : Event
  {
    public AssemblyLoadEvent(AssemblyMirror assembly, ThreadMirror thread = null) : base(assembly.VirtualMachine, thread, null)
    {
      Assembly = assembly;
    }

    public AssemblyMirror Assembly { get; }
  }

  public class AssemblyUnloadEvent : Event
  {
    public AssemblyUnloadEvent(AssemblyMirror assembly, ThreadMirror thread = null) : base(assembly.VirtualMachine, thread, null)
    {
      Assembly = assembly;
    }

    public AssemblyMirror Assembly { get; }
  }

  public class TypeLoadEvent : Event
  {
    public TypeLoadEvent(TypeMirror type, TypeLoadEventRequest request, ThreadMirror thread = null) : base(type.VirtualMachine, thread, request)
    {
      Type = type;
    }

    public TypeMirror Type { get; }
  }

  public class BreakpointEvent : Event
  {
    public BreakpointEvent(BreakpointEventRequest request, ThreadMirror thread) : base(request.VirtualMachine, thread, request)
    {
      Method = request.Method;
    }

    public MethodMirror Method { get; }
  }

  public class VMStartEvent : Event
  {
    public VMStartEvent(VirtualMachine vm, ThreadMirror thread = null) : base(vm, thread, null) { }
  }

  public class VMDeathEvent : Event
  {
    public VMDeathEvent(VirtualMachine vm) : base(vm, null, null) { }
  }

  /// <summary>An exception the debuggee did not handle.</summary>
  public class ExceptionEvent : Event
  {
    public ExceptionEvent(ObjectMirror exception, ThreadMirror thread) : base(exception.VirtualMachine, thread, null)
    {
      Exception = exception;
    }

    public ObjectMirror Exception { get; }
  }
}
