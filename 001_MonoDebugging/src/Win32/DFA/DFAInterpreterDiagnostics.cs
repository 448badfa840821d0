/*
 * Listens to calls into the generated ___GeneratedEvaluationAssembly___Tracker type during virtual
 * execution and turns them into gray-out spans and true/false hints, firing each one through the
 * signal. Some tracker calls report at once; others record an assumption tied to a node id. An
 * assumption is reported when a later tracker call arrives whose node-id path no longer contains
 * that id, or at the end through ProcessLeftAssumptions, which first cancels assumptions whose
 * drop calls lie in code that was never executed. A node walked twice becomes banned, and any
 * later tracker call whose path includes it is ignored. Every other diagnostic callback is
 * forwarded to the wrapped diagnostics, and LogInstruction also runs the optional pump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.AssemblyLoading;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.SpecialMethods;

namespace Mono.Debugging.Win32.DFA;

/// <summary>
/// Nothing here ever clears the node sets or assumption dictionaries, so one instance holds the
/// state of a single interpretation run.
/// </summary>
public class DFAInterpreterDiagnostics : NullInterpreterDiagnostics
{
  /// <summary>
  /// Node ids already walked by StartWalkingNode, seeded with loopIdsWeStayIn. Walking an id that
  /// is already here bans it.
  /// </summary>
  private readonly HashSet<int> myCrossedNodeIds = new HashSet<int>();
  /// <summary>
  /// Once an id is added here it is never removed. Every tracker case except StartWalkingNode skips
  /// its work when the call's node-id path contains a banned id.
  /// </summary>
  private readonly HashSet<int> myBannedNodeIds = new HashSet<int>();

  /// <summary>
  /// Counts how often AddLoopNotEnteredAssumption was seen for each loop id and condition span.
  /// DropLoopNotEnteredAssumption withdraws the assumption only while the count is 1.
  /// </summary>
  private readonly Dictionary<(int loopId, DFAGraySpanInfo condition), int>
    myLoopConditionStart = new Dictionary<(int loopId, DFAGraySpanInfo condition), int>();

  private readonly ISignal<DFAResult> mySignal;

  /// <summary>
  /// A single reused result: each fire clears both lists and adds exactly one span or hint, so
  /// subscribers that keep the data must copy it before the next fire.
  /// </summary>
  private readonly DFAResult mySingle =
    new DFAResult(new List<DFAGraySpanInfo>(), new List<DFAHintInfo>());
  /// <summary>
  /// Added to line numbers only; columns are passed through unchanged.
  /// </summary>
  private readonly int myOffsetToMethod;
  /// <summary>
  /// Pending gray-out spans, each mapped to the last node id of the path that added it;
  /// TryResolveAssumptions compares that id against later paths.
  /// </summary>
  private readonly Dictionary<DFAGraySpanInfo, int> myDoGrayOutAssumptions = new Dictionary<DFAGraySpanInfo, int>();

  /// <summary>
  /// Pending rest-of-loop spans mapped to the loop node id, not to the last path id.
  /// </summary>
  private readonly Dictionary<DFAGraySpanInfo, int> myGrayOutRestLoopAssumption =
    new Dictionary<DFAGraySpanInfo, int>();

  /// <summary>
  /// Pending false hints mapped to the last node id of the adding path.
  /// </summary>
  private readonly Dictionary<DFAHintInfo, int> myFalseHintAssumptions = new Dictionary<DFAHintInfo, int>();
  /// <summary>
  /// Pending "loop not entered" condition spans mapped to the loop node id.
  /// </summary>
  private readonly Dictionary<DFAGraySpanInfo, int> myLoopGrayOutAssumption = new Dictionary<DFAGraySpanInfo, int>();

  private readonly IInterpreterDiagnostics myAdditionalDiagnostics;
  private int instructionCounter;
  private readonly Action? myPump;

  public DFAInterpreterDiagnostics(
    ISignal<DFAResult> signal, int offsetToMethod, IInterpreterDiagnostics additionalDiagnostics,
    ICollection<int> loopIdsWeStayIn, Action? pump)
  {
    // Seeding these ids means the first StartWalkingNode for one of them bans it at once, instead
    // of the usual second visit.
    myCrossedNodeIds.AddRange(loopIdsWeStayIn);
    mySignal = signal;
    myOffsetToMethod = offsetToMethod;
    myAdditionalDiagnostics = additionalDiagnostics;
    myPump = pump;
  }

  private void AddGrayOutSpanInfo(DFAGraySpanInfo graySpanInfo)
  {
    // Both lists are emptied first so the fired result carries only this one span, even if the
    // previous fire was a hint.
    mySingle.GraySpanInfos.Clear();
    mySingle.DFAHintInfos.Clear();

    var offset = new DFAGraySpanInfo(
      graySpanInfo.StartLine + myOffsetToMethod, graySpanInfo.EndLine + myOffsetToMethod,
      graySpanInfo.StartColumn, graySpanInfo.EndColumn);
    mySingle.GraySpanInfos.Add(offset);
    mySignal.Fire(mySingle);
  }

  private void AddHintInfo(DFAHintInfo dfaHintInfo)
  {
    mySingle.GraySpanInfos.Clear();
    mySingle.DFAHintInfos.Clear();

    var offset = new DFAHintInfo(
      dfaHintInfo.Line + myOffsetToMethod, dfaHintInfo.Column,
      dfaHintInfo.Value);
    mySingle.DFAHintInfos.Add(offset);
    mySignal.Fire(mySingle);
  }


  /// <summary>
  /// Reads the five int-array arguments in the tracker order: node path, start lines, start
  /// columns, end lines, end columns. The DFAGraySpanInfo constructor takes start line, end line,
  /// start column, end column, so callers reorder them. An argument that is not an
  /// SZArrayStackValue makes the cast throw.
  /// </summary>
  public void ReadMethodArgs(
    IILInterpreterStackFrame frame, out int[] nodeIds, out int[] sls,
    out int[] scs,
    out int[] els, out int[] ecs)
  {
    nodeIds = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(0).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>()");
    sls = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(1).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>()");
    scs = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(2).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(2).GetStackValue()).ToPrimitiveArray<int>()");
    els = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(3).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>()");
    ecs = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(4).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>()");
  }

  /// <summary>
  /// Layout for the loop calls: node path, loop node id, then start line, start column, end line
  /// and end column as single ints.
  /// </summary>
  public void ReadMethodArgs(
    IILInterpreterStackFrame frame, out int[] nodeIds, out int loopNodeId,
    out int sl,
    out int sc, out int el, out int ec)
  {
    nodeIds = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(0).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>()");
    loopNodeId = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
    sl = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
    sc = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
    el = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
    ec = frame.GetArgument(5).GetStackValue().GetPrimitiveValue<int>();
  }


  /// <summary>
  /// Layout for GrayOutIfNotNull: node path, the four span ints, then the tested value in argument
  /// 5, returned as a raw stack value.
  /// </summary>
  public void ReadMethodArgs(
    IILInterpreterStackFrame frame, out int[] nodeIds, out int sl, out int sc,
    out int el, out int ec, out IInterpreterStackValue value)
  {
    nodeIds = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(0).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>()");
    sl = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
    sc = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
    el = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
    ec = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
    value = frame.GetArgument(5).GetStackValue();
  }

  /// <summary>
  /// Layout for the hint calls: node path, line, column.
  /// </summary>
  public void ReadMethodArgs(
    IILInterpreterStackFrame frame, out int[] nodeIds, out int l,
    out int c)
  {
    nodeIds = IInterpreterStackValueEx.ToPrimitiveArray<int>(((SZArrayStackValue)frame.GetArgument(0).GetStackValue()))
      .NotNull("((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>()");
    l = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
    c = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
  }

  /// <summary>
  /// An assumption counts as confirmed once execution reaches a tracker call whose path no longer
  /// holds the assumption's node id; it is then removed and fired. For example, an assumption
  /// stored under node 7 fires on a path of [1, 3, 5] but stays pending on [1, 7, 9]. An empty path
  /// confirms everything.
  /// </summary>
  public void TryResolveAssumptions(int[] nodeIds)
  {
    // Each set of matches is copied with ToArray before any removal, so the dictionaries are not
    // changed while they are being enumerated.
    var doGrayOut = myDoGrayOutAssumptions.Where(x => !nodeIds.Contains(x.Value)).ToArray();
    var hint = myFalseHintAssumptions.Where(x => !nodeIds.Contains(x.Value)).ToArray();
    var loopGrayOut = myLoopGrayOutAssumption.Where(x => !nodeIds.Contains(x.Value)).ToArray();
    var dropLoop = myGrayOutRestLoopAssumption.Where(x => !nodeIds.Contains(x.Value)).ToArray();

    foreach (var (info, _) in doGrayOut)
    {
      myDoGrayOutAssumptions.Remove(info);
      AddGrayOutSpanInfo(info);
    }

    foreach (var (info, _) in hint)
    {
      myFalseHintAssumptions.Remove(info);
      AddHintInfo(info);
    }

    foreach (var (info, _) in loopGrayOut)
    {
      myLoopGrayOutAssumption.Remove(info);
      AddGrayOutSpanInfo(info);
    }

    foreach (var (info, _) in dropLoop)
    {
      myGrayOutRestLoopAssumption.Remove(info);
      AddGrayOutSpanInfo(info);
    }
  }

  /// <summary>
  /// Called after execution stops. It scans the instructions after the last executed one for
  /// tracker drop calls, cancels the matching pending assumptions, and then fires every assumption
  /// still pending. Fired entries remain in the dictionaries.
  /// </summary>
  public void ProcessLeftAssumptions(IMethodBody methodBody, int lastExecutedInstruction)
  {
    // Only code that did not run is scanned, since drop calls that did run were already handled in
    // EnterMethod.
    for (int position = lastExecutedInstruction + 1; position < methodBody.Instructions.Length; position++)
    {
      var instructionOnPosition = methodBody.Instructions[position];
      if (instructionOnPosition.Code != Opcodes.Call)
      {
        continue;
      }

      // A tracker call may be referenced directly or through a generic instantiation; both resolve
      // to the same method specification.
      if (instructionOnPosition.Operand is not MethodSpecification methodSpecification ||
          methodSpecification.OwnerType?.FullName != "___GeneratedEvaluationAssembly___Tracker")
      {
        if (instructionOnPosition.Operand is not MethodInstantiation methodInstantiation ||
            methodInstantiation.MethodSpecification?.OwnerType?.FullName !=
            "___GeneratedEvaluationAssembly___Tracker")
        {
          continue;
        }

        methodSpecification = methodInstantiation.MethodSpecification;
      }

      var methodName = methodSpecification.Method.NotNull("We expect not null method here").Name;
      // Names such as "GrayOutDropAssumption_12" give the prefix "GrayOutDropAssumption", and the
      // part after the first underscore is parsed as node id 12. The drop cases below need that
      // numeric suffix: a name without '_' makes Split(...)[1] throw, and a non-numeric suffix
      // makes int.Parse throw.
      var methodNamePrefix =
        methodName.Contains("_") ? methodName.Split('_')[0] : methodName;

      switch (methodNamePrefix)
      {
        case "GrayOutDropAssumption":
        {
          int nodeId = int.Parse(methodName.Split('_')[1]);
          // Every gray-out assumption with this node id is cancelled, while the other three cases
          // remove only the first match.
          var grayOutToDrop =
            myDoGrayOutAssumptions.Where(x => x.Value == nodeId).Select(x => x.Key).ToArray();
          if (grayOutToDrop.Length == 0)
          {
            continue;
          }

          foreach (var info in grayOutToDrop)
            myDoGrayOutAssumptions.Remove(info);
          break;
        }
        case "DropFalseHintAddTrueHint":
        {
          int nodeId = int.Parse(methodName.Split('_')[1]);
          // When no entry matches, FirstOrDefault returns a default KeyValuePair whose Key is
          // null, which the next check catches.
          var dropHint =
            myFalseHintAssumptions.FirstOrDefault(x => x.Value == nodeId).Key;
          if (dropHint is null)
          {
            continue;
          }

          myFalseHintAssumptions.Remove(dropHint);
          break;
        }
        case "DropLoopNotEnteredAssumption":
        {
          int nodeId = int.Parse(methodName.Split('_')[1]);
          var loopInfoToDrop =
            myLoopGrayOutAssumption.FirstOrDefault(x => x.Value == nodeId).Key;
          if (loopInfoToDrop is null)
          {
            continue;
          }

          myLoopGrayOutAssumption.Remove(loopInfoToDrop);
          break;
        }
        case "DropGrayOutRestOfLoopAssumption":
        {
          int nodeId = int.Parse(methodName.Split('_')[1]);
          var grayOutRestLoopToDrop = myGrayOutRestLoopAssumption.FirstOrDefault(x => x.Value == nodeId).Key;
          if (grayOutRestLoopToDrop is not null)
          {
            myGrayOutRestLoopAssumption.Remove(grayOutRestLoopToDrop);
          }
          break;
        }
      }
    }

    // What is left was neither confirmed by a later path nor cancelled by an unexecuted drop call,
    // so it is reported as final.
    foreach (var (info, _) in myDoGrayOutAssumptions)
    {
      AddGrayOutSpanInfo(info);
    }

    foreach (var (info, _) in myFalseHintAssumptions)
    {
      AddHintInfo(info);
    }

    foreach (var (info, _) in myLoopGrayOutAssumption)
    {
      AddGrayOutSpanInfo(info);
    }

    foreach (var (info, _) in myGrayOutRestLoopAssumption)
    {
      AddGrayOutSpanInfo(info);
    }
  }

  public override void HookedMethodExecuted(IMetadataMethod method, IMetadataType type, IInterpreterStackValue? result)
  {
    myAdditionalDiagnostics.HookedMethodExecuted(method, type, result);
  }

  public override void LeaveMethod(IInterpreterStackValue? result)
  {
    myAdditionalDiagnostics.LeaveMethod(result);
  }

  public override void LogInstruction(
    int position, Instruction instruction,
    IInterpreterStackValue?[] stackValueOrigins,
    int sp)
  {
    // Post-increment makes the pump run on the 10th, 20th, 30th instruction and so on (counter
    // values 9, 19, 29).
    if (instructionCounter++ % 10 == 9)
    {
      myPump?.Invoke();
    }

    myAdditionalDiagnostics.LogInstruction(position, instruction, stackValueOrigins, sp);
  }

  public override void LogRuntimeCall(IMetadataMethod method, IMetadataType type)
  {
    myAdditionalDiagnostics.LogRuntimeCall(method, type);
  }

  public override void LogStackState(IInterpreterStackValueOrigin[] values)
  {
    myAdditionalDiagnostics.LogStackState(values);
  }

  public override void LogRestOfInstructionsOnException(Exception exception, Instruction currentInstruction)
  {
    myAdditionalDiagnostics.LogRestOfInstructionsOnException(exception, currentInstruction);
  }

  public override void EnterMethod(
    IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame)
  {
    // Forwarding happens before the type filter, so the wrapped diagnostics see every method, not
    // only tracker calls.
    myAdditionalDiagnostics.EnterMethod(method, type, frame);

    if (type.FullName != "___GeneratedEvaluationAssembly___Tracker")
      return;

    // Overloads are told apart by an underscore suffix, so only the text before the first '_'
    // chooses the case.
    string methodName = method.Name.Contains("_") ? method.Name.Split('_')[0] : method.Name;
    switch (methodName)
    {
      // Pending assumptions are resolved against this path before the new spans are added. Each
      // span is keyed to the path's last id, so an empty path makes Last() throw, and a span that
      // is already pending makes Add throw.
      case "GrayOutAddAssumption":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var sls, out var scs, out var els, out var ecs);
        TryResolveAssumptions(nodeIds);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;
        
        for (int i = 0; i < sls.Length; i++)
        {
          myDoGrayOutAssumptions.Add(
            new DFAGraySpanInfo(sls[i], els[i], scs[i], ecs[i]), nodeIds.Last());
        }
        break;
      }
      // Withdraws pending spans equal to the given ones; spans that are not pending are ignored by
      // Remove.
      case "GrayOutDropAssumption":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var sls, out var scs, out var els, out var ecs);
        TryResolveAssumptions(nodeIds);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;
        
        for (int i = 0; i < sls.Length; i++)
        {
          var graySpan = new DFAGraySpanInfo(sls[i], els[i], scs[i], ecs[i]);
          myDoGrayOutAssumptions.Remove(graySpan);
        }
        break;
      }
      // Unlike most cases, this one does not resolve pending assumptions. Only the first sighting
      // of a loop and condition pair records the assumption; later sightings only raise the count.
      case "AddLoopNotEnteredAssumption":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var loopNodeId, out var sl,
          out var sc, out var el, out int ec);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;
        
        var conditionInfo = new DFAGraySpanInfo(sl, el, sc, ec);
        if (!myLoopConditionStart.ContainsKey((loopNodeId, conditionInfo)))
        {
          myLoopConditionStart[(loopNodeId, conditionInfo)] = 1;
          myLoopGrayOutAssumption.Add(conditionInfo, loopNodeId);
        }
        else
        {
          myLoopConditionStart[(loopNodeId, conditionInfo)]++;
        }
        break;
      }
      // The indexer needs a count recorded by an earlier AddLoopNotEnteredAssumption for the same
      // pair, or it throws. With a count above 1 the assumption stays pending.
      case "DropLoopNotEnteredAssumption":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var loopNodeId, out var sl,
          out var sc, out var el, out int ec);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;

        var info = new DFAGraySpanInfo(sl, el, sc, ec);
        if (myLoopConditionStart[(loopNodeId, info)] == 1)
        {
          myLoopGrayOutAssumption.Remove(info);
        }

        break;
      }
      // Records a false hint at the given line and column, keyed to the path's last node id; it is
      // fired only if it is later confirmed or left over.
      case "AddFalseHint":
      {
        ReadMethodArgs(frame, out var nodeIds, out var l, out var c);
        TryResolveAssumptions(nodeIds);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;

        myFalseHintAssumptions.Add(new DFAHintInfo(l, c, false), nodeIds.Last());
        break;
      }
      // Removes the pending false hint and fires a true hint at once. Value is set only after
      // Remove, so the lookup uses the same false value the hint was stored with.
      case "DropFalseHintAddTrueHint":
      {
        ReadMethodArgs(frame, out var nodeIds, out var l, out var c);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;

        var hintInfo = new DFAHintInfo(l, c, false);

        myFalseHintAssumptions.Remove(hintInfo);
        hintInfo.Value = true;
        AddHintInfo(hintInfo);
        break;
      }
      // Fired at once, never stored as an assumption. The type of parameter 1 picks the overload:
      // a single Int32 start line means one span, and an array type means parallel arrays of
      // spans.
      case "GrayOut":
      {
        if (method.Parameters[1].Type?.FullName == "System.Int32")
        {
          var nodeIds = ((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>().NotNull(
            "((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>()");
          TryResolveAssumptions(nodeIds);
          if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
            break;

          int sl = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
          int sc = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
          int el = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
          int ec = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
          AddGrayOutSpanInfo(new DFAGraySpanInfo(sl, el, sc, ec));
        }
        else if (method.Parameters[1].Type is IMetadataArrayType)
        {
          var nodeIds = ((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>().NotNull(
            "((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>()");
          TryResolveAssumptions(nodeIds);
          if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
            break;

          int[] sls = ((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>()
            .NotNull("((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>()");
          int[] scs = ((SZArrayStackValue)frame.GetArgument(2).GetStackValue()).ToPrimitiveArray<int>()
            .NotNull("((SZArrayStackValue)frame.GetArgument(2).GetStackValue()).ToPrimitiveArray<int>()");
          int[] els = ((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>()
            .NotNull("((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>()");
          int[] ecs = ((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>()
            .NotNull("((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>()");

          for (int i = 0; i < sls.Length; i++)
          {
            AddGrayOutSpanInfo(new DFAGraySpanInfo(sls[i], els[i], scs[i], ecs[i]));
          }
        }

        break;
      }
      // Bans a node on its second walk: the first StartWalkingNode for an id records it as
      // crossed, and the next one bans it. This case runs even for banned paths.
      case "StartWalkingNode":
      {
        int nodeId = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<int>();
        if (myCrossedNodeIds.Contains(nodeId))
        {
          myBannedNodeIds.Add(nodeId);
        }
        else
        {
          myCrossedNodeIds.Add(nodeId);
        }

        break;
      }
      // The span is grayed out only when the value is non-null. A null reference, or a nullable
      // whose underlying value is null, fires nothing.
      case "GrayOutIfNotNull":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var sl, out var sc, out var el, out var ec,
          out IInterpreterStackValue value);
        TryResolveAssumptions(nodeIds);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;

        if (value is NullStackValue ||
            value.TryGetUnderlyingNullableValue(out var notNullableValue) && notNullableValue is NullStackValue)
        {
          break;
        }

        AddGrayOutSpanInfo(new DFAGraySpanInfo(sl, el, sc, ec));
        break;
      }
      // Fires the span, then bans the loop node so later tracker calls inside that loop are
      // ignored. Removing the loop node from the crossed set means a later walk of it records it
      // as crossed again.
      case "GrayOutRestOfLoop":
      case "GrayOutRestOfLoopReturnTrue":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var nodeId, out var sl, out var sc, out var el, out int ec);
        TryResolveAssumptions(nodeIds);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;

        AddGrayOutSpanInfo(new DFAGraySpanInfo(sl, el, sc, ec));
        myBannedNodeIds.Add(nodeId);
        myCrossedNodeIds.Remove(nodeId);
        break;
      }
      // The indexer overwrites, so registering the same span again replaces its loop id instead of
      // throwing.
      case "AddGrayOutRestOfLoopAssumption":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var loopNodeId, out var sl, out var sc, out var el, out int ec);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;

        var info = new DFAGraySpanInfo(sl, el, sc, ec);
        myGrayOutRestLoopAssumption[info] = loopNodeId;
        break;
      }
      // Removes the pending span by equality; the loop node id read here is not checked.
      case "DropGrayOutRestOfLoopAssumption":
      {
        ReadMethodArgs(
          frame, out var nodeIds, out var loopNodeId, out var sl, out var sc, out var el, out int ec);
        if (nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId)))
          break;

        var info = new DFAGraySpanInfo(sl, el, sc, ec);
        myGrayOutRestLoopAssumption.Remove(info);
        break;
      }
    }
  }
}
