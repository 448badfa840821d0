/*
 * Presents the type arguments of a stack frame as a value group named "Type variables", with one
 * child per type parameter. Child names come from the Roslyn data provider, which is given frame
 * info from the compilation info provider. The matching types are the reified types the runtime
 * reports through the frame's physical adapter. Both lists put the containing type's arguments
 * first and the method's after, and they are matched by position. The group itself shows an empty
 * value, and each child shows its type formatted as C# and has no children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.TypeArguments
{
  public class TypeVariablesGroupEntity : IValueGroup
  {
    private readonly IStackFrame myStackFrame;
    private readonly ICompilationInfoProvider myCompilationInfoProvider;
    private readonly ILogger myLogger;
    private readonly IRoslynDataProvider myDataProvider;

    public TypeVariablesGroupEntity(IStackFrame stackFrame, IRoslynDataProvider dataProvider, ICompilationInfoProvider compilationInfoProvider, ILogger logger)
    {
      myStackFrame = stackFrame;
      myCompilationInfoProvider = compilationInfoProvider;
      myLogger = logger;
      myDataProvider = dataProvider;
    }

    public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default)
    {
      return new ValueKeyPresentation("Type variables", ValueOriginKind.TypeVariableGroup, ValueFlags.None, null, null);
    }

    public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default)
    {
      return SimplePresentation.EmptyPresentation;
    }

    public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default)
    {
      // Requires the frame to implement IStackFrameInternal; the cast throws otherwise.
      IFramePhysicalAdapter adapter = ((IStackFrameInternal)myStackFrame).PhysicalAdapter;
      MethodInfoForCompilation frameInfo = myCompilationInfoProvider.GetFrameInfo(myStackFrame, options);
      myLogger.Trace()?.Log($"Method: {adapter.Method?.Name}, Containing type: {adapter.ContainingType?.MetadataType.FullName}");
      IReadOnlyList<IReifiedType> runtimeTypeTypeParameters = adapter.TypeGenericArguments;
      IReadOnlyList<IReifiedType> runtimeMethodTypeParameters = adapter.MethodGenericArguments;
      // Example: a frame of Foo<int>.Bar<string> gives [int, string]. The names are joined the
      // same way, for instance [T, U], so index 0 pairs T with int.
      IReifiedType[] allTypeParameters = runtimeTypeTypeParameters.Concat(runtimeMethodTypeParameters).ToArray();
      var typeArguments = myDataProvider.GetTypeArguments(myStackFrame, frameInfo, myStackFrame.DebuggerSession.Options.EvaluationOptions);
      string[] compilerTypeTypeParameterNames = typeArguments.TypeTypeArgs;
      string[] compilerMethodTypeParameterNames = typeArguments.MethodTypeArgs;
      string[] allTypeArgumentNames = compilerTypeTypeParameterNames.Concat(compilerMethodTypeParameterNames).ToArray();
      // These checks only write diagnostics. Count mismatches per list are logged here, but only
      // the combined count is enforced below.
      if (myLogger.IsTraceEnabled())
      {
        myLogger.Trace($"Roslyn info: Type argument names: {compilerTypeTypeParameterNames.AggregateString(", ")}, Method argument names: {compilerMethodTypeParameterNames.AggregateString(", ")}");
        myLogger.Trace($"Runtime info: Type arguments: {runtimeTypeTypeParameters.Select(x => x.MetadataType.FullName).AggregateString(", ")}, Method arguments: {runtimeMethodTypeParameters.Select(x => x.MetadataType.FullName).AggregateString(", ")}");
        // The logged wording depends only on whether the adapter reports a containing metadata
        // type.
        var isInClosure = adapter.ContainingType?.MetadataType != null;
        var isInClosureAsString = isInClosure ? "we are in a compiler-generated type" : "we aren't in a compiler-generated type";
        if (runtimeTypeTypeParameters.Count != compilerTypeTypeParameterNames.Length)
        {
          myLogger.Trace($"Mismatch in the count of type type arguments provided by runtime and compiler. {isInClosureAsString}");
        }
        if (runtimeMethodTypeParameters.Count != compilerMethodTypeParameterNames.Length)
        {
          myLogger.Trace($"Mismatch in the count of method type arguments provided by runtime and compiler. {isInClosureAsString}");
        }
      }

      // GetChildren is an iterator, so this exception and all the work above happen when the
      // sequence is first enumerated, not when GetChildren is called.
      if (allTypeParameters.Length != allTypeArgumentNames.Length)
      {
        throw new InvalidOperationException("Mismatch between the number of type parameters provided by runtime and provided by compiler");
      }
      int typeParametersCount = allTypeParameters.Length;
      for (int i = 0; i < typeParametersCount; i++)
      {
        string key = allTypeArgumentNames[i];
        IReifiedType reifiedType = allTypeParameters[i];
        yield return new TypeVariableValueEntity(key, reifiedType.MetadataType);
      }
    }

    public string SimpleName => "Type variables";
    public bool IsTop => false;

    /// <summary>
    /// Leaf entry for one type parameter: the key is the parameter name and the value is the
    /// runtime type.
    /// </summary>
    private class TypeVariableValueEntity : ITypeVariableValueEntity
    {
      public TypeVariableValueEntity(string key, IMetadataTypeLite type)
      {
        SimpleName = key;
        Type = type;
      }

      public IMetadataTypeLite Type { get; }

      public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default)
      {
        return new ValueKeyPresentation(SimpleName, ValueOriginKind.TypeVariable, ValueFlags.None, null, null);
      }

      public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default)
      {
        var formattedValue = Type.FormatCSharp(options);
        // The presentation carries the formatted text and the type itself, and is flagged
        // NoChildren to match the empty GetChildren.
        return SimplePresentation.CreateSuccess(PresentationBuilder.New().Default(formattedValue), ValueFlags.NoChildren, Type);
      }

      public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default)
      {
        return EmptyArray<IValueEntity>.Instance;
      }

      public string SimpleName { get; }
    }
  }
}
