/*
 * Provides an IL interpreter frame backed by a real debugger stack frame, whose generic parameter
 * substitutions come from that frame's runtime type and method arguments. GetSubstitutionsInternal
 * reads both argument lists from the frame's physical adapter, turns each into a metadata type
 * through the frame's debugger session, and passes them with the context method to the resolution
 * helper.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Values;

namespace Mono.Debugging.Win32.Evaluation.NewGen.VirtualExecution
{
  public class CorILInterpreterStackFrame : ILInterpreterRealStackFrame<ICorDebugValue>
  {
    /// <summary>
    /// The real frame that supplies the physical adapter and the session.
    /// </summary>
    private readonly IStackFrame myStackFrame;
    private readonly IMetadataMethod myContextMethod;

    public CorILInterpreterStackFrame(IStackFrame stackFrame, IInterpreterContext<ICorDebugValue> context, IMethodBody methodBody, IMetadataMethod contextMethod) : base(context, contextMethod, methodBody)
    {
      myStackFrame = stackFrame;
      myContextMethod = contextMethod;
    }

    protected override Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionsInternal()
    {
      // Both casts throw InvalidCastException unless the frame and its session are the Cor
      // implementations.
      var physicalAdapter = (CorFramePhysicalAdapter) IStackFrameEx.ToInternal(myStackFrame).PhysicalAdapter;
      var session = (CorDebuggerSession) myStackFrame.DebuggerSession;

      var typeGenericArgTypes = physicalAdapter.TypeGenericArguments
        .Select(type => ((CorReifiedType) type).CorType).ToArray();

      var methodGenericArgTypes = physicalAdapter.MethodGenericArguments
        .Select(type => ((CorReifiedType) type).CorType).ToArray();

      // Select keeps the argument order, so each metadata type stays at the same position as in
      // the adapter's list.
      var typeGenericArguments = typeGenericArgTypes
        .Select(type => CorMetadataUtil.GetMetadataType(type, session)).ToArray();

      var methodGenericArguments = methodGenericArgTypes
        .Select(type => CorMetadataUtil.GetMetadataType(type, session)).ToArray();

      return MethodResolutionUtil.GetSubstitutionsByMethod(myContextMethod, typeGenericArguments,
        methodGenericArguments);
    }
  }
}
