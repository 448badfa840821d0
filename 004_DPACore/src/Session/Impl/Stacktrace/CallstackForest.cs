using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model.Session;
using JetBrains.Annotations;

namespace DPA.Core.Session.Impl.Stacktrace
{
  /// <summary>
  /// The resolved stacks of a session, stored as a forest: a node is a frame, its parent is the
  /// frame that called it, so stacks that share their outer frames share nodes. A stack is named by
  /// its innermost node.
  /// </summary>
  public class CallstackForest
  {
    private readonly List<Node> myNodes = new List<Node>();
    private readonly Dictionary<(int Parent, ulong Method, int IlOffset), int> myChildren = new Dictionary<(int, ulong, int), int>();

    private struct Node
    {
      public int Parent;
      public RuntimeStackFrame Frame;
      public long Amount;
    }

    public readonly record struct NodeEntry(int NodeIndex)
    {
      public static readonly IEqualityComparer<NodeEntry> NodeIndexComparer = EqualityComparer<NodeEntry>.Default;

      public override string ToString() => $"Node {NodeIndex}";
    }

    /// <summary>
    /// Adds a stack, innermost frame first, and returns the node of its innermost frame.
    /// </summary>
    public NodeEntry Add([NotNull] IReadOnlyList<RuntimeStackFrame> frames)
    {
      if (frames.Count == 0) throw new ArgumentException("A stack needs a frame", nameof(frames));
      lock (myNodes)
      {
        var parent = -1;
        for (var i = frames.Count - 1; i >= 0; i--)
        {
          var frame = frames[i];
          var key = (parent, frame.Method.RuntimeId, frame.IlOffset);
          if (!myChildren.TryGetValue(key, out var index))
          {
            index = myNodes.Count;
            myNodes.Add(new Node { Parent = parent, Frame = frame });
            myChildren.Add(key, index);
          }
          parent = index;
        }
        return new NodeEntry(parent);
      }
    }

    /// <summary>
    /// The frames of the stack that ends at the node, innermost first.
    /// </summary>
    public RuntimeStackFrame[] GetFrames(NodeEntry entry)
    {
      var frames = new List<RuntimeStackFrame>();
      lock (myNodes)
        for (var index = entry.NodeIndex; index >= 0; index = myNodes[index].Parent)
          frames.Add(myNodes[index].Frame);
      return frames.ToArray();
    }

    public void AddAmount(NodeEntry entry, long amount)
    {
      lock (myNodes)
      {
        var node = myNodes[entry.NodeIndex];
        node.Amount += amount;
        myNodes[entry.NodeIndex] = node;
      }
    }

    public long GetAmount(NodeEntry entry)
    {
      lock (myNodes) return myNodes[entry.NodeIndex].Amount;
    }

    public int NodeCount
    {
      get { lock (myNodes) return myNodes.Count; }
    }
  }

  /// <summary>
  /// Resolves every frame it can and keeps the whole stack; a stack of which no frame resolves is
  /// dropped.
  /// </summary>
  public class AccurateCallStackResolver : ICallstackResolver
  {
    private readonly IStackframeResolver myStackframeResolver;

    public AccurateCallStackResolver(CallstackForest callstackForest, IStackframeResolver stackframeResolver)
    {
      Forest = callstackForest;
      myStackframeResolver = stackframeResolver;
    }

    protected CallstackForest Forest { get; }

    public virtual bool TryResolve(CallStack callstack, out CallstackForest.NodeEntry entry, long? accumulationAmount = null)
    {
      var frames = new List<RuntimeStackFrame>(callstack.Count);
      foreach (var instructionPointer in callstack.InstructionPointers)
      {
        var frame = myStackframeResolver.ResolveByInstructionPointer(instructionPointer);
        if (frame != null)
          frames.Add(frame);
      }
      if (frames.Count == 0)
      {
        entry = default;
        return false;
      }
      entry = Forest.Add(frames);
      return true;
    }
  }

  /// <summary>
  /// Used when the tree threshold is set: besides resolving, it sums the amounts per stack and drops
  /// the allocations of stacks whose sum is still under the threshold, so that only stacks big
  /// enough to become issues reach the inspections.
  /// </summary>
  public class StatisticsCallstackResolver : AccurateCallStackResolver
  {
    private readonly long myTreeThreshold;

    public StatisticsCallstackResolver(CallstackForest callstackForest, IStackframeResolver stackframeResolver, long treeThreshold)
      : base(callstackForest, stackframeResolver)
    {
      myTreeThreshold = treeThreshold;
    }

    public override bool TryResolve(CallStack callstack, out CallstackForest.NodeEntry entry, long? accumulationAmount = null)
    {
      if (!base.TryResolve(callstack, out entry, accumulationAmount))
        return false;
      if (accumulationAmount == null)
        return true;
      Forest.AddAmount(entry, accumulationAmount.Value);
      return Forest.GetAmount(entry) >= myTreeThreshold;
    }
  }

  /// <summary>
  /// Finds the method compiled at an address among the session's modules.
  /// </summary>
  public class StackframeResolver : IStackframeResolver
  {
    private readonly ISessionModules mySessionModules;

    public StackframeResolver(ISessionModules sessionModules) => mySessionModules = sessionModules;

    private IEnumerable<MetadataMethod> Methods => mySessionModules.Modules.Values.SelectMany(module => module.Methods.Values.ToList());

    public RuntimeStackFrame ResolveByInstructionPointer(ulong instructionPointer)
    {
      var method = Methods.FirstOrDefault(m => m.Contains(instructionPointer));
      return method == null ? null : new RuntimeStackFrame(method, method.GetIlOffset(instructionPointer));
    }

    public RuntimeStackFrame ResolveByMethodHandle(ulong methodId)
    {
      var method = Methods.FirstOrDefault(m => m.RuntimeId == methodId);
      return method == null ? null : new RuntimeStackFrame(method, -1);
    }

    public RuntimeStackFrame ResolveByMethodToken(Guid mvid, int token)
    {
      var method = Methods.FirstOrDefault(m => m.MetadataToken.Value == (uint) token && m.MetadataModule.Module.Mvid == mvid);
      return method == null ? null : new RuntimeStackFrame(method, -1);
    }
  }
}
