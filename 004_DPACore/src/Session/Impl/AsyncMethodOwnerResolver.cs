/*
 * Links compiler-generated async state-machine MoveNext methods found in suspicion stack traces
 * back to the methods that declared them. OnIncomingSuspicion records candidate MoveNext methods
 * per module and holds each suspicion in a queue. When the inspector's ProcessingState turns
 * Ready, OnSuspicionsFinished resolves owners module by module, re-fires the queued suspicions
 * through OnSuspicion in arrival order, and only then reports its own ProcessingState as Ready.
 * Subscribers therefore receive suspicions after the owners have been attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl
{
  public class AsyncMethodOwnerResolver : IAsyncMethodOwnerResolver
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<AsyncMethodOwnerResolver>();

    [NotNull] private readonly IProcessingStatisticsCollector myProcessingStatisticsCollector;
    /// <summary>
    /// Starts as Processing and is switched to Ready at the end of OnSuspicionsFinished, so
    /// consumers can wait on it for resolution to finish.
    /// </summary>
    private readonly IAsyncDataController<ProcessingState> myProcessingStateController = DataProviders.CreateAsync(Processing.ProcessingState.Processing);
    /// <summary>
    /// Suspicions held back until owner resolution is done, then drained first-in first-out by
    /// RaiseSuspicions.
    /// </summary>
    private readonly Queue<Suspicion> mySuspicions = new Queue<Suspicion>();


    public AsyncMethodOwnerResolver(Lifetime lifetime, [NotNull] IInspector inspector, [NotNull] IProcessingStatisticsCollector processingStatisticsCollector)
    {
      myProcessingStatisticsCollector = processingStatisticsCollector ?? throw new ArgumentNullException(nameof(processingStatisticsCollector));
      inspector.OnSuspicion.Advise(lifetime, OnIncomingSuspicion);
      // Resolution runs only once the inspector reaches Ready; suspicions that arrive before that
      // are just collected.
      inspector.ProcessingState.SubscribeFirst(lifetime, f => f == Processing.ProcessingState.Ready, _ => OnSuspicionsFinished());
    }


    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>(nameof(OnSuspicion));

    /// <summary>
    /// Group 1 is the enclosing type and group 2 the name between the angle brackets; the whole
    /// string must match, and the d__ suffix must be digits.
    /// </summary>
    private static readonly Regex ourAsyncStateMachineNameRegex = new("^(.*)\\+<([^<]+)>d__[0-9]+$");

    /// <summary>
    /// Returns true only for a MoveNext whose declaring type looks like a nested async state
    /// machine: type Foo.Bar+&lt;DoWork&gt;d__5 gives Foo.Bar.DoWork, while a type without + gives
    /// false and a null name.
    /// </summary>
    private bool TryGetAsyncMethodName(Method method, out string name)
    {
      name = null;
      if (method.NameParts.Name != "MoveNext")
        return false;
      var match = ourAsyncStateMachineNameRegex.Matches(method.NameParts.NamespaceAndType);
      if (match.Count == 0)
        return false;
      name = match[0].Groups[1].Value + "." + match[0].Groups[2].Value;
      return true;
    }


    /// <summary>
    /// Per module, each state-machine MoveNext still waiting for an owner, paired with the owner
    /// name derived from its type.
    /// </summary>
    private readonly Dictionary<MetadataModule, List<(MetadataMethod method, string asyncName)>> myUnresolvedAsyncMethods = new();

    private void OnMethod(MetadataMethod method)
    {
      // The marker keeps a method that appears in many frames or suspicions from being queued
      // twice; it is set before the name test, so non-async methods are also skipped on later
      // visits.
      if (method.OwnerMethodResolverMarker)
        return;
      method.OwnerMethodResolverMarker = true;

      if (TryGetAsyncMethodName(method.Method, out string name))
        AddUnresolvedMethod(method, name);
    }

    private void AddUnresolvedMethod(MetadataMethod method, string asyncName)
    {
      if (!myUnresolvedAsyncMethods.TryGetValue(method.MetadataModule, out var list))
      {
        list = new List<(MetadataMethod method, string asyncName)>();
        myUnresolvedAsyncMethods.Add(method.MetadataModule, list);
      }

      list.Add((method, asyncName));
    }

    private void OnIncomingSuspicion(Suspicion suspicion)
    {
      foreach (var frame in suspicion.RuntimeStackTrace.StackFrames)
        OnMethod(frame.Method);
      mySuspicions.Enqueue(suspicion);
    }

    /// <summary>
    /// Groups MoveNext methods by derived owner name (Item1) and gathers the module methods whose
    /// full name equals that name (Item2). A group with exactly one of each is linked directly; any
    /// other non-empty group is settled by reading the module metadata.
    /// </summary>
    private void ProcessModule(MetadataModule module, List<(MetadataMethod method, string asyncName)> unresolvedMethods)
    {
      var asyncSuspicions = new Dictionary<string, Tuple<List<MetadataMethod>, List<MetadataMethod>>>(unresolvedMethods.Count);
      foreach (var tuple in unresolvedMethods)
      {
        if (!asyncSuspicions.TryGetValue(tuple.asyncName, out var suspicion))
        {
          suspicion = new Tuple<List<MetadataMethod>, List<MetadataMethod>>(new List<MetadataMethod>(), new List<MetadataMethod>());
          asyncSuspicions.Add(tuple.asyncName, suspicion);
        }

        suspicion.Item1.Add(tuple.method);
      }

      foreach (MetadataMethod metadataMethod in module.Methods.Select(f => f.Value))
      {
        // Key is built like TryGetAsyncMethodName's result, so type Foo.Bar with method DoWork
        // gives Foo.Bar.DoWork, and overloads all land in the same group.
        if (asyncSuspicions.TryGetValue(metadataMethod.Method.NameParts.NamespaceAndType + "." + metadataMethod.Method.NameParts.Name, out var suspicion))
          suspicion.Item2.Add(metadataMethod);
      }

      var problemPairs = new List<Tuple<List<MetadataMethod>, List<MetadataMethod>>>();

      foreach (var suspicion in asyncSuspicions.Values)
      {
        // No module method carries that name; only the first state machine of the group is named
        // in the warning.
        if (suspicion.Item2.Count == 0)
          ourLogger.Warn($"Method owner no found for: {module.Path} {suspicion.Item1[0].Method.NameParts}");
        else if (suspicion.Item2.Count == 1 && suspicion.Item1.Count == 1)
        {
          MetadataMethod stateMachineMove = suspicion.Item2[0];
          MetadataMethod stateMachine = suspicion.Item1[0];
          // The MoveNext Method is replaced by one with an empty id, the same module and name
          // parts, and the owner passed as the last argument; the OwnerMethod check further down
          // reads this link.
          stateMachine.Method = new Method(MethodId.Empty, stateMachine.Method.Module, stateMachine.Method.NameParts, stateMachineMove.Method);
        }
        else
          problemPairs.Add(suspicion);
      }

      if (problemPairs.Count > 0)
      {
        // Metadata is opened from the module file only when some name is ambiguous, and it is
        // disposed after all ambiguous groups are handled.
        using (var metadataReader = new ModuleMetadata(module.Path))
          foreach (var suspicion in problemPairs)
          {
            foreach (MetadataMethod stateMachineMove in suspicion.Item2)
            {
              // Reads the state machine type named by the candidate's attribute; each MoveNext
              // whose declaring type equals that name is linked to this candidate.
              string stateMachineType = metadataReader.GetStateMachineAttribute(stateMachineMove.MetadataToken);
              foreach (MetadataMethod stateMachine in suspicion.Item1)
              {
                if (stateMachine.Method.NameParts.NamespaceAndType == stateMachineType)
                {
                  stateMachine.Method = new Method(MethodId.Empty, stateMachine.Method.Module, stateMachine.Method.NameParts, stateMachineMove.Method);
                }
              }
            }

            // A state machine still without OwnerMethod after all candidates keeps its original
            // Method and is only logged.
            foreach (MetadataMethod stateMachine in suspicion.Item1)
            {
              if (stateMachine.Method.OwnerMethod == null)
                ourLogger.Warn($"Method owner no found for: {module.Path} {stateMachine.Method.NameParts}");
            }
          }
      }
    }

    private void OnSuspicionsFinished()
    {
      using (myProcessingStatisticsCollector.AsyncResolver())
      {
        foreach (var pair in myUnresolvedAsyncMethods)
          ProcessModule(pair.Key, pair.Value);
      }

      RaiseSuspicions();
      // Set after the queue is drained, so a consumer waiting for Ready has already been given
      // every queued suspicion.
      myProcessingStateController.Value = Processing.ProcessingState.Ready;
    }

    private void RaiseSuspicions()
    {
      while (mySuspicions.Count > 0)
        OnSuspicion.Fire(mySuspicions.Dequeue());
    }


    public IAsyncDataProvider<ProcessingState> ProcessingState => myProcessingStateController;
  }
}
