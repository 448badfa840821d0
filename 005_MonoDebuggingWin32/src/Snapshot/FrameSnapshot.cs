/*
 * Freezes one call-stack frame for a debugger snapshot. It keeps the frame's tag, index,
 * properties and source range, plus the name, origin kind, flags and declared type of each
 * argument, local, this, active exception and extra value, but not the values themselves. Each
 * value getter resolves the live thread through the owning ThreadSnapshot, takes the live frame at
 * the same Index and queries it again. Anything the live side no longer supplies is replaced by an
 * UnreachableSnapshotValueReference placeholder built from the recorded info. CallStack must be
 * set, with a ThreadSnapshot as its Thread, before any getter runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.Ranges;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.Snapshot
{
  public class FrameSnapshot : IStackFrame
  {
    private readonly Nullable<PositionSpan> myPositionSpan;
    private readonly IReadOnlyList<SnapshotValueInfo> myArgumentInfos;
    private readonly IReadOnlyList<SnapshotValueInfo> myLocalInfos;
    private readonly SnapshotValueInfo myThisInfo;
    private readonly SnapshotValueInfo myExceptionInfo;
    private readonly IReadOnlyList<SnapshotValueInfo> myExtraValueInfos;
    private readonly CorDebuggerSession myCorDebuggerSession;

    public static FrameSnapshot CopyFrom(IStackFrame stackFrame, CorDebuggerSession debuggerSession, bool isActiveThread, int handlerFrameIndex)
    {
      // The source frame must also implement IPersistentTagOwner; otherwise this cast throws
      // InvalidCastException.
      var tag = ((IPersistentTagOwner) stackFrame).Tag;
      var index = stackFrame.Index;
      var properties = stackFrame.Properties;
      var session = stackFrame.DebuggerSession;
      var positionSpan = stackFrame.GetFrameRange();
      // Values are recorded only for frames of the active thread at or above the handler frame.
      // With handlerFrameIndex 2, frames 0, 1 and 2 capture their values, while frame 3, or any
      // frame of another thread, gets empty lists and a null this and exception.
      if (!isActiveThread || index > handlerFrameIndex)
        return new FrameSnapshot(tag, index, properties, positionSpan, EmptyList<SnapshotValueInfo>.Instance, EmptyList<SnapshotValueInfo>.Instance,
          null, null, EmptyList<SnapshotValueInfo>.Instance, debuggerSession);
      return new FrameSnapshot(tag, index, properties, positionSpan,
        stackFrame.GetArguments2(session.EvaluationOptions).Select(SnapshotValueInfo.CreateFrom).ToIReadOnlyList(),
        stackFrame.GetLocalVariables2(session.EvaluationOptions).Select(SnapshotValueInfo.CreateFrom).ToIReadOnlyList(),
        SnapshotValueInfo.CreateFrom(stackFrame.GetThis(session.EvaluationOptions)),
        SnapshotValueInfo.CreateFrom(stackFrame.GetActiveException(session.EvaluationOptions)),
        stackFrame.GetExtraValues().SelectNotNull(SnapshotValueInfo.CreateFrom).ToIReadOnlyList(), debuggerSession);
    }

    public IDebuggerHierarchyObject Parent => null;

    public IPersistentTag Tag { get; }
    public ICallStack CallStack { get; internal set; }
    public int Index { get; }
    public IStackFrameProperties Properties { get; }
    public void ResetProperties()
    {
    }

    public void SetOptions(FramePropertiesCalculationOptions options)
    {
    }

    public IDebuggerSession DebuggerSession => myCorDebuggerSession;

    public IValue GetActiveException(IValueFetchOptions options) => CreateFrom(myExceptionInfo, frame => frame.GetActiveException(options));

    public IValue GetThis(IPresentationOptions options) => CreateFrom(myThisInfo, frame => frame.GetThis(options));

    public IEnumerable<IValue> GetLocalVariables2(IPresentationOptions options) => CreateFrom(myLocalInfos, frame => frame.GetLocalVariables2(options));

    public IEnumerable<IValue> GetArguments2(IValueFetchOptions options) => CreateFrom(myArgumentInfos, frame => frame.GetArguments2(options));

    public IEnumerable<IValueEntity> GetExtraValues() => CreateFrom(myExtraValueInfos, frame => frame.GetExtraValues().OfType<IValue>());

    /// <summary>
    /// Runs the expression on the live frame at the same Index. If the thread is gone or the live
    /// stack is now too shallow, it returns an error-origin placeholder named after the expression
    /// text, with no declared type.
    /// </summary>
    public IValue EvaluateExpression(string expression, IEvaluationOptions options)
    {
      var threadSnapshot = CallStack.Thread as ThreadSnapshot;
      var realThread = threadSnapshot?.GetMatchingRealThread();
      if (realThread == null)
        return CreateInvalidValue(new SnapshotValueInfo(expression, ValueOriginKind.Error, ValueFlags.Expandable, null));
      if (realThread.CallStack.FrameCount <= Index)
        return CreateInvalidValue(new SnapshotValueInfo(expression, ValueOriginKind.Error, ValueFlags.Expandable, null));
      var frame = realThread.CallStack.GetFrame(Index);
      return frame.EvaluateExpression(expression, options);
    }

    public Nullable<PositionSpan> GetFrameRange()
    {
      return myPositionSpan;
    }

    private FrameSnapshot(IPersistentTag tag, int index, IStackFrameProperties stackFrameProperties, Nullable<PositionSpan> positionSpan,
      IReadOnlyList<SnapshotValueInfo> argumentInfos, IReadOnlyList<SnapshotValueInfo> localInfos, SnapshotValueInfo thisInfo, SnapshotValueInfo exceptionInfo,
      IReadOnlyList<SnapshotValueInfo> extraValueInfos, CorDebuggerSession corDebuggerSession)
    {
      myPositionSpan = positionSpan;
      myArgumentInfos = argumentInfos;
      myLocalInfos = localInfos;
      myThisInfo = thisInfo;
      myExceptionInfo = exceptionInfo;
      myExtraValueInfos = extraValueInfos;
      myCorDebuggerSession = corDebuggerSession;
      Tag = tag;
      Index = index;
      Properties = stackFrameProperties;
    }

    private IValueReference<ICorValue> CreateInvalidValueReference(SnapshotValueInfo snapshotValueInfo)
    {
      // This is a direct cast, so the frame's thread must be a ThreadSnapshot here. Its
      // AppDomainId is what the placeholder later uses to reify the declared type.
      var threadSnapshot = (ThreadSnapshot)CallStack.Thread;
      var appDomainId = threadSnapshot.AppDomainId;
      return new UnreachableSnapshotValueReference(snapshotValueInfo.Name, this, snapshotValueInfo.OriginKind, snapshotValueInfo.DefaultFlags, snapshotValueInfo.DeclaredType,
        appDomainId, DebuggerSession.TypeUniverse);
    }

    private IValue<ICorValue> CreateInvalidValue(SnapshotValueInfo valueInfo)
    {
      var typeUniverse = (CorTypeUniverse) myCorDebuggerSession.TypeUniverse;
      return CreateInvalidValueReference(valueInfo).ToValue(typeUniverse.ValueServices);
    }

    private IReadOnlyList<IValue<ICorValue>> CreateInvalidValues(IReadOnlyList<SnapshotValueInfo> valueInfos)
    {
      return valueInfos.Select(CreateInvalidValue).ToIReadOnlyList();
    }

    private IValue CreateFrom(SnapshotValueInfo valueInfo, Func<IStackFrame, IValue> creationFunc)
    {
      // A null info means nothing was recorded, as for this and the exception in frames that were
      // not captured, so the getter returns null instead of a placeholder.
      if (valueInfo == null)
        return null;
      var threadSnapshot = CallStack.Thread as ThreadSnapshot;
      var realThread = threadSnapshot?.GetMatchingRealThread();
      if (realThread == null)
        return CreateInvalidValue(valueInfo);
      // Frames are matched by Index alone. A live stack with FrameCount 3 has no frame at Index 3,
      // so that value becomes a placeholder.
      if (realThread.CallStack.FrameCount <= Index)
        return CreateInvalidValue(valueInfo);
      var frame = realThread.CallStack.GetFrame(Index);
      var createdValue = creationFunc(frame);
      // A live frame that has the slot but returns null still yields a placeholder from the
      // recorded info.
      return createdValue ?? CreateInvalidValue(valueInfo);
    }

    /// <summary>
    /// Returns one value per recorded info, in snapshot order, looking each live value up by its
    /// SimpleName against the recorded Name. Live values with no recorded counterpart are dropped,
    /// and an empty recorded list gives an empty result whatever the live frame holds.
    /// </summary>
    private IEnumerable<IValue> CreateFrom(IReadOnlyList<SnapshotValueInfo> valueInfos, Func<IStackFrame, IEnumerable<IValue>> creationFunc)
    {
      var threadSnapshot = CallStack.Thread as ThreadSnapshot;
      var realThread = threadSnapshot?.GetMatchingRealThread();
      if (realThread == null)
        return CreateInvalidValues(valueInfos);

      if (realThread.CallStack.FrameCount <= Index)
        return CreateInvalidValues(valueInfos);
      var frame = realThread.CallStack.GetFrame(Index);
      // ToDictionary throws ArgumentException if two live values share a SimpleName.
      var createdValues = creationFunc(frame).ToDictionary(value => value.SimpleName, value => value);
      var result = new List<IValue>();
      // Example: recorded locals a and b with live locals b and c give a placeholder for a,
      // followed by the live b.
      foreach (var valueInfo in valueInfos)
        result.Add(!createdValues.ContainsKey(valueInfo.Name) ? CreateInvalidValue(valueInfo) : createdValues[valueInfo.Name]);
      return result;
    }
  }
}
