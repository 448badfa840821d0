// Stand-in for the soft-debugger wire client (Mono.Debugger.Soft): the debuggee's virtual machine,
// its mirrors, events and event requests. The test or example plays the runtime: it builds the
// domains, assemblies and types, and the stand-in keeps the requests and their filters.
using System;
using System.Collections.Generic;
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

    public ExceptionEventRequest CreateExceptionRequest(TypeMirror exceptionType) => Add(new ExceptionEventRequest(this));

    private T Add<T>(T request) where T : EventRequest
    {
      myRequests.Add(request);
      return request;
    }

    public IList<TypeMirror> GetTypes(string name, bool ignoreCase) =>
      myDomains.SelectMany(d => d.GetAssemblies()).SelectMany(a => a.Types)
        .Where(t => string.Equals(t.FullName, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)).ToList();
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

    /// <summary>Loads an assembly file with its types and methods, as the runtime does for Assembly.LoadFrom.</summary>
    public AssemblyMirror LoadAssemblyFrom(string location)
    {
      using (var module = Mono.Cecil.ModuleDefinition.ReadModule(location))
      {
        var assembly = LoadAssembly(module.Assembly.Name.FullName, location);
        foreach (var typeDefinition in module.Types)
        {
          var type = assembly.DefineType(typeDefinition.FullName);
          foreach (var methodDefinition in typeDefinition.Methods)
            type.DefineMethod(methodDefinition.Name, methodDefinition.Parameters.Select(p => TypeByName(p.ParameterType.FullName)).ToArray())
              .MetadataToken = methodDefinition.MetadataToken.ToInt32();
        }
        return assembly;
      }
    }

    /// <summary>A type of this domain by its full name; the corlib gets the types that no assembly has.</summary>
    public TypeMirror TypeByName(string fullName) =>
      myAssemblies.Select(a => a.GetType(fullName, false, false)).FirstOrDefault(t => t != null) ?? Corlib.DefineType(fullName);
  }

  public class AssemblyMirror : Mirror
  {
    private readonly AssemblyName myName;
    private readonly List<TypeMirror> myTypes = new List<TypeMirror>();

    internal AssemblyMirror(AppDomainMirror domain, AssemblyName name, string location) : base(domain.VirtualMachine, domain.VirtualMachine.NextId())
    {
      Domain = domain;
      myName = name;
      Location = location;
      ManifestModule = new ModuleMirror(this);
    }

    public AppDomainMirror Domain { get; }
    public string Location { get; }
    public ModuleMirror ManifestModule { get; }
    public IReadOnlyList<TypeMirror> Types => myTypes;

    public AssemblyName GetName() => myName;

    public TypeMirror GetType(string name, bool throwOnError, bool ignoreCase)
    {
      var type = myTypes.FirstOrDefault(t => string.Equals(t.FullName, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
      if (type == null && throwOnError)
        throw new TypeLoadException(name);
      return type;
    }

    public TypeMirror DefineType(string fullName)
    {
      var type = new TypeMirror(this, fullName);
      myTypes.Add(type);
      return type;
    }

    public override string ToString() => myName.FullName;
  }

  public class ModuleMirror : Mirror
  {
    internal ModuleMirror(AssemblyMirror assembly) : base(assembly.VirtualMachine, assembly.VirtualMachine.NextId())
    {
      Assembly = assembly;
    }

    public AssemblyMirror Assembly { get; }
    public Guid ModuleVersionId { get; } = Guid.NewGuid();
    public string FullyQualifiedName => Assembly.Location;
  }

  public class TypeMirror : Mirror
  {
    private readonly List<MethodMirror> myMethods = new List<MethodMirror>();

    internal TypeMirror(AssemblyMirror assembly, string fullName) : base(assembly.VirtualMachine, assembly.VirtualMachine.NextId())
    {
      Assembly = assembly;
      FullName = fullName;
    }

    public AssemblyMirror Assembly { get; }
    public ModuleMirror Module => Assembly.ManifestModule;
    public string FullName { get; }
    public string Name => FullName.Substring(FullName.LastIndexOf('.') + 1);

    public MethodMirror[] GetMethods() => myMethods.ToArray();

    /// <summary>Runs a static method of the type on the thread; the stand-in records it and gives an object of the type back.</summary>
    public Value InvokeMethod(ThreadMirror thread, MethodMirror method, IList<Value> arguments)
    {
      VirtualMachine.Invocations.Add(new Invocation(method, arguments.ToArray()));
      return new ObjectMirror(this);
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

    public void Enable() => Enabled = true;
    public void Disable() => Enabled = false;
  }

  public class TypeLoadEventRequest : EventRequest
  {
    internal TypeLoadEventRequest(VirtualMachine vm) : base(vm) { }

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
}
