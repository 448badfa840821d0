/*
 * Starts a hot reload agent inside the debuggee once execution reaches a chosen entry point
 * method. SetEntryPoint waits for each candidate type to load, finds a method whose name matches
 * and whose parameter type names include all expected ones, and puts a breakpoint at its start. It
 * stores that method, the breakpoint request and a callback in shared fields. When that breakpoint
 * fires, HandleBreakpoint runs the callback on the top frame, calls a static Create(int, string)
 * on the agent type with the configured port and host addresses, then notifies
 * SoftHotReloadOperations. After one success, later events are only checked against the same
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Extension;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.HotReload;
using Mono.Debugging.MetadataLite;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.MetadataLite;
using Mono.Debugging.Soft.RuntimeEvents;
using Mono.Debugging.Soft.Utils;
using Mono.Debugger.Soft;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Utils;
using JetBrains.HotReloadAgent;

namespace Mono.Debugging.Soft.HotReload;

[DebuggerSessionComponent(typeof(SoftDebuggerType))]
public class SoftHotReloadManager : HotReloadManagerBase<Value>,
                                    IBreakpointHandler
{
    private readonly Lifetime myLifetime;
    private readonly SoftDebuggerSession mySession;
    private readonly SoftHotReloadOperations mySoftHotReloadOperations;
    private readonly SoftRuntimeEventsManager myRuntimeEventsManager;
    private readonly IValueFactory<Value> myFactory;

    /// <summary>
    /// Set by the type-load callback in SetEntryPoint; while it is null, DoHandleBreakpoint
    /// declines every event.
    /// </summary>
    [CanBeNull]
    private MethodMirror myEntryPointMethod;

    /// <summary>
    /// Callback supplied with the entry points; if it returns false or throws, agent creation is
    /// abandoned for that hit.
    /// </summary>
    [CanBeNull]
    private Func<IStackFrame, bool> myOnBreakpoint;
    
    /// <summary>
    /// Breakpoint request at the entry method; incoming events are matched against it by reference.
    /// </summary>
    private BreakpointEventRequest myRequest;
    /// <summary>
    /// Becomes true after the first fully handled entry breakpoint and is not reset afterwards, so
    /// agent creation succeeds at most once per manager.
    /// </summary>
    private bool myAlreadyProcessed;
    
    public SoftHotReloadManager(Lifetime lifetime, ILogger logger, SoftDebuggerSession session, SoftHotReloadOperations softHotReloadOperations, SoftRuntimeEventsManager runtimeEventsManager,
                                IDebuggingHelper<Value> debuggingHelper, IValueFactory<Value> factory) 
        : base(lifetime, logger, session, runtimeEventsManager, debuggingHelper)
    {
        myLifetime = lifetime;
        mySession = session;
        mySoftHotReloadOperations = softHotReloadOperations;
        myRuntimeEventsManager = runtimeEventsManager;
        myFactory = factory;
    }

    /// <summary>
    /// Returns true when this manager claims the event. Until the first success, each event goes
    /// through DoHandleBreakpoint, and a failure leaves the flag false so a later hit is tried
    /// again. After success, hits from the same request are still claimed without repeating the
    /// setup, and other breakpoints are declined.
    /// </summary>
    public bool HandleBreakpoint(BreakpointEvent request)
    {
        if (myAlreadyProcessed)
            return request.Request == myRequest;

        var handled = DoHandleBreakpoint(request);
        // The hot reload id is reported only on the attempt that succeeded.
        if (handled)
            mySoftHotReloadOperations.OnStart(mySession.Options.HotReload.Id);

        myAlreadyProcessed = handled;
        return handled;
    }

    /// <summary>
    /// Runs its checks in order and returns false at the first one that fails: hot reload enabled,
    /// method and callback registered, event for that method and for our own request, a top frame
    /// present, callback succeeding, agent type found, and Create returning a value.
    /// </summary>
    private bool DoHandleBreakpoint(BreakpointEvent request)
    {
        var hotReload = mySession.Options.HotReload;
        if (!hotReload.IsEnabled)
            return false;
        
        var entryPointMethod = myEntryPointMethod;
        if (entryPointMethod == null)
            return false;
        
        var onBreakpoint = myOnBreakpoint;
        if (onBreakpoint == null)
            return false;

        // Methods are compared by id; a hit in any other method is logged and ignored.
        if (request.Method.Id != entryPointMethod.Id)
        {
            Logger.Info($"Received break event, but for another method: {request.Method.Name}. Skip");
            return false;
        }
            
        if (request.Request != myRequest)
        {
            Logger.Info($"Received unexpected break event request for method: {request.Method.Name}. Skip");
            return false;
        }

        Logger.Info("Received expected entry point breakpoint");
        
        // The stopped thread's top frame is the context for every evaluation below; an unknown
        // thread or empty stack declines the event.
        var topFrame = mySession.ThreadsManager.GetThread(request.Thread)?.CallStack.TopFrame;

        if (topFrame == null)
            return false;
        
        var evalOptions = mySession.Options.EvaluationOptions;

        try
        {
            if (!onBreakpoint(topFrame))
                return false;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to process breakpoint");
            return false;
        }

        var className = typeof(HotReloadAgent).FullName.NotNull();
        // The agent type is looked up in the debuggee by the full name of the HotReloadAgent class
        // that the debugger itself references.
        var entryPoints = mySession.AppDomainsManager.ForceGetTypesForName(className, true, true).ToArray();
        var entryPoint = entryPoints.FirstOrDefault();
        if (entryPoint == null)
        {
            Logger.Error($"Could not find {className} type in runtime.");
            return false;
        }

        // Several matches are only logged; the first match is still used.
        if (entryPoints.Length != 1)
        {
            Logger.Error($"{className} types count == {entryPoints.Length}.");
        }

        try
        {
            // Port and host addresses become debuggee values created in the same frame that is
            // used for the call.
            var agentPort = myFactory.CreatePrimitive(topFrame, evalOptions, mySession.Options.HotReload.Port);
            var agentHosts = myFactory.CreateString(topFrame, evalOptions, mySession.Options.HotReload.HostAddresses);

            var type = mySession.TypeUniverse.GetReifiedType(topFrame.GetAppDomainId(), entryPoint.ToLite());
            // For this call, the options are derived by CloneWith with EvaluationTimeout set to
            // 10000.
            var newOptions = evalOptions.CloneWith(x => x.EvaluationTimeout = 10000);
            // The selector picks the Create overload; a null result counts as a failure.
            var res = type.CallStaticMethod(topFrame, newOptions, ourCreateMethodSelector, agentPort, agentHosts);

            if (res == null)
            {
                Logger.Error($"Failed to initialize {className}");
                return false;
            }
        }
        catch (Exception e)
        {
            // The failure is logged and the breakpoint does not count as handled.
            Logger.Error(e, "Failed to create initialize HotReloadAgent");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Matches a method named Create with exactly two parameters, an Int32 then a String, which fit
    /// the port and host string values passed to the call.
    /// </summary>
    private static readonly Func<IMetadataMethodLite, bool> ourCreateMethodSelector = ml => ml.Name == "Create"
                                                                                         && ml.Parameters.Length == 2
                                                                                         && ml.Parameters[0].Type.IsInt32()
                                                                                         && ml.Parameters[1].Type.IsString();

    /// <summary>
    /// Registers one type-load watch for each entry point. Each handler stays subscribed until it
    /// returns true or the lifetime ends. The shared entryPointFound flag means that only the first
    /// matching method across all entry points gets a breakpoint, and after that every handler
    /// returns false at once.
    /// </summary>
    protected override void SetEntryPoint(List<EntryPoint> entryPoints, Func<IStackFrame, bool> onBreakpoint)
    {
        var vm = mySession.VirtualMachine;

        var entryPointFound = false;
            
        foreach (var entryPoint in entryPoints)
        {
            // A type-load request filtered to the entry point's type name makes the runtime report
            // that type's load; it is disabled once the type arrives.
            var newRequest = vm.CreateTypeLoadRequest();
            var (type, methodName, parameters) = entryPoint;
            newRequest.TypeNameFilter = new[] { type };
            newRequest.Enable();
                
            myRuntimeEventsManager.TypeLoaded.AdviseUntil(myLifetime, typeMirror =>
            {
                if (entryPointFound)
                    return false;

                // The TypeLoaded stream carries every type, so events for other types are skipped.
                if (typeMirror.FullName != type)
                    return false;

                newRequest.Disable();
                Logger.Info($"Received type load even for type: {type}");
                var methods = typeMirror.GetMethods();
                foreach (var method in methods)
                {
                    if (method.Name != methodName)
                        continue;
                    
                    // Parameters are checked by set containment. Every expected type name must
                    // appear among the method's parameter type names, but order, count and extra
                    // parameters are not checked. For example, expected {System.String[]} matches
                    // both (string[] args) and (string[], int).
                    var set = method.GetParameters().Select(x => x.ParameterType.FullName).ToJetHashSet();
                    if (parameters.Any(x => !set.Contains(x)))
                    {
                        var expected = parameters.Join(", ");
                        var actual = set.Join(", ");
                        Logger.Info($"Found method with name: {methodName}, but incorrect parameters. Expected: {expected}, Actual: {actual}");
                        continue;
                    }

                    myEntryPointMethod = method;
                    myOnBreakpoint = onBreakpoint;
                        
                    // Offset 0 places the breakpoint at the method's first instruction, so it
                    // fires on entry before the method body runs.
                    myRequest = mySession.VirtualMachine.CreateBreakpointRequest(method, 0);
                    myRequest.Enable();
                    entryPointFound = true;
                    
                    Logger.Info($"Found method for EntryPoint: {entryPoint}. Breakpoint inserted");
                    return true;
                }
                
                // No suitable method was found in this type. The handler stays subscribed, but the
                // type-load request has already been disabled above.
                return false;
            });
        }
    }

    /// <summary>
    /// Yields the agent's dependency assemblies first, then the path of the assembly that contains
    /// HotReloadAgent itself.
    /// </summary>
    protected override IEnumerable<string> GetAssembliesToLoad()
    {
        foreach (var item in HotReloadAgent.GetDependencyAssemblies())
        {
            yield return item;
        }

        yield return typeof(HotReloadAgent).Assembly.GetPath().FullPath;
    }
}
