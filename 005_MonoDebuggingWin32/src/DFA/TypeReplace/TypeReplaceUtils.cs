/*
 * Rewrites IL operands in a parsed method body so that references to compiler-generated classes,
 * their fields and methods, and generic type parameters point at matching entities in another
 * assembly, and finds the user-written method behind a debugger stack frame. CollectReplacements
 * pairs each nesting level of two methods' declaring types, plus their type parameters by
 * position, and ChangeNewClassWithOld uses those pairs to swap operands in place.
 * ChangeGeneratedClassesIfNeeded remaps operands that target closure display classes or an async
 * state machine, matching generated members by the indexes in their names. GetUserWrittenMethod
 * maps frames in lambdas, async MoveNext and iterator MoveNext to their source method, using
 * sequence points through GetUserWrittenMethodToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.CallStacks;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Debugger.CorApi;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.Utils;
using JetBrains.Diagnostics;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Win32.DFA.TypeReplace
{
  public static class TypeReplaceUtils
  {
    /// <summary>
    /// True only for a compiler-generated type that implements exactly one interface, and that
    /// interface's full name is IAsyncStateMachine; any other interface count returns false.
    /// </summary>
    private static bool IsAsyncStateMachineClass([NotNull] IMetadataClassType type)
    {
      if (type.IsCompilerGenerated() && type.Type.InterfaceImplementations.Length == 1)
      {
        // SingleOrDefault cannot throw here because the length was just checked to be one.
        var asyncStateMachine = type.Type.InterfaceImplementations.SingleOrDefault();
        return asyncStateMachine?.Interface.FullName == "System.Runtime.CompilerServices.IAsyncStateMachine";
      }

      return false;
    }

    /// <summary>
    /// The name test runs first, so the declaring type is inspected only for methods named
    /// MoveNext.
    /// </summary>
    public static bool IsAsyncStateMachineMoveNext(this IMetadataMethod method)
    {
      return method.Name == "MoveNext" && IsAsyncStateMachineClass(method.DeclaringType.ToClassType());
    }

    /// <summary>
    /// Detects an iterator's MoveNext: the method must be named MoveNext in a compiler-generated
    /// type that implements IEnumerator, IDisposable and the generic IEnumerator`1.
    /// </summary>
    public static bool IsEnumeratorStateMachineMoveNext(this IMetadataMethod method)
    {
      if (method.Name != "MoveNext" || !method.DeclaringType.IsCompilerGenerated())
        return false;
      
      var interfaces = method.DeclaringType.ToClassType().GetInterfaces();

      bool ImplementsInterface(string name)
      {
        return interfaces.Any(x => x.FullName == name);
      }
      
      bool ImplementsGenericInterface(string name)
      {
        // Compares the generic type definition, so IEnumerator<int> and IEnumerator<string> both
        // match the name IEnumerator`1.
        return interfaces.Any(x =>x.IsGenericType() && x.GetGenericTypeDefinition().FullName == name);
      }

      return
        ImplementsInterface("System.Collections.IEnumerator")
        && ImplementsInterface("System.IDisposable")
        && ImplementsGenericInterface("System.Collections.Generic.IEnumerator`1")
        ;
    }

    /// <summary>
    /// Only the JetMetadataMethodLite wrapper is unwrapped and delegated to the full metadata
    /// overload; any other implementation throws NotImplementedException.
    /// </summary>
    public static bool IsEnumeratorStateMachineMoveNext(this IMetadataMethodLite method)
    {
      if (method is JetMetadataMethodLite jetMethod)
        return jetMethod.Method.IsEnumeratorStateMachineMoveNext();
      throw new NotImplementedException();
    }

    /// <summary>
    /// @hack
    /// Method body is read in two steps: first of all, all operands that represent generated classes are kept as is,
    /// so they point to classes in the compiled assembly. Then we re-parse these operands and find all corresponding
    /// classes in the recompiled assembly.
    /// </summary>
    /// <param name="body">Method body.</param>
    /// <param name="originalMethod">Method from which body is parsed.</param>
    internal static void ChangeGeneratedClassesIfNeeded([NotNull] IMethodBody body, [NotNull] IMetadataMethod originalMethod)
    {
      // The method counts as a closure host when any nested type of its declaring type is a
      // closure frame type.
      bool thisIsClosureFrame = originalMethod.DeclaringType.GetNestedTypes().Any(x => x.ToClassType().IsClosureFrameType());
      bool thisIsAsyncStateMachine = IsAsyncStateMachineClass(originalMethod.DeclaringType.ToClassType());
      // Bodies of methods that neither host closures nor live in an async state machine are left
      // untouched.
      if (!thisIsClosureFrame && !thisIsAsyncStateMachine)
      {
        return;
      }
      
      // We can't copy recompiled method body vs just changing operands because there can be built in jump instructions;
      // instead we're going to change all operands to something adequate for original assembly.
      IMetadataClassType GetClosureFrame()
      {
        // Used for the async state machine case: fields are remapped onto the class that declares
        // originalMethod itself.
        return originalMethod.DeclaringType.ToClassType();
      }

      // Given a /generated/ display class, get the compiler-generated class in /the original body/.
      //
      // The idea is to take the index of method in generated class here and then find the method inside original
      // display class that corresponds to the method.
      IMetadataClassType GetClosureFrameOfTheOriginalBody(IMetadataClassType generatedDisplayClass)
      {
        // Together with shared closures, it is possible to have several method definitions inside one display class
        // Since in originalMethod we always have only one method definition -> take only
        // display classes that only have ctor and delegate we are interested in inside.
        //
        // Example of several method definitions inside one display class:
        //
        // text.Split('a').Select(x => x + "b" + d).Select(x => x + "c" + d)
        //
        // What display class (name) corresponds to which lambda (method)?
        //
        var displayClasses = originalMethod.DeclaringType.GetNestedTypes()
          .Where(x => x.ToClassType().IsClosureFrameType())
          .Where(x => x.GetMethods().All(m => m.IsConstructor() || IsLambdaMethod(m, originalMethod)))
          .ToArray();

        // Item2 is the generated method index parsed from the display class name, for example 1
        // from "<>c__DisplayClass0_1".
        var generatedMethodIndexes = GetGeneratedMethodIndexInfo(generatedDisplayClass);
        // Single throws unless exactly one filtered display class of the original declaring type
        // carries the same method index.
        var candidate = displayClasses.Single(x => GetGeneratedMethodIndexInfo(x.ToClassType()).Item2 == generatedMethodIndexes.Item2);

        return candidate.ToClassType();
      }
      
      // 1. Change generated classes and fields/methods
      for (int i = 0; i < body.Instructions.Length; i++)
      {
        { // 1.1 Change references to generated class to references to original class
          var instruction = body.Instructions[i];
          
          // Obvioius field s = closureframe.compilergenerated_field;
          // @Note @Feature It seems like only ldfld is possible here because after
          // load we work with closuring class instance which is on stack
          // So do not support ldsfld / stsfld / ...
          // @Note @Feature more complex transformations with locals/args also not
          // supported
          // To support them we need deep value tracking
          
          if (instruction.Operand is FieldSpecification fs)
          {
            var closureFrame = fs.OwnerType;
            
            if (closureFrame.IsClosureFrameType())
            {
              // The field keeps its name but is looked up on the matched display class; Single
              // throws if that class has no field of that name.
              var recompiledClosureFrame = GetClosureFrameOfTheOriginalBody(closureFrame);
              var recompiledField = recompiledClosureFrame.Type.GetFields().Single(x => x.Name == fs.Field.Name);
              var recompiledFieldSpec = new FieldSpecification(recompiledField, recompiledClosureFrame);
              // The instruction is rebuilt rather than edited, with the new field specification as
              // operand and the new field's token.
              body.Instructions[i] = new Instruction(instruction, recompiledFieldSpec, recompiledField.Token);
              continue;
            }

            // Fields of types that are neither closure frames nor async state machines are left as
            // they are.
            if (!IsAsyncStateMachineClass(closureFrame))
              continue;

            var stateMachine = GetClosureFrame();
            // Async state machine fields are matched purely by name against the fields of
            // originalMethod's declaring type.
            var stateMachineField = stateMachine.Type.GetFields().Single(x => x.Name == fs.Field.Name);
            var stateMachineFieldSpec = new FieldSpecification(stateMachineField, stateMachine);
            body.Instructions[i] = new Instruction(instruction, stateMachineFieldSpec, stateMachineField.Token);
            continue;
          }
          
          // generic method -> which can be inside of display class
          // In the theory (not supported so far) it can be not generic method in generic class
          if (instruction.Operand is MethodInstantiation methodInstantiation)
          {
            // Only the method specification is remapped; a null result means the owner is not a
            // closure frame and the instruction stays unchanged.
            var recompiledMethodSpecification =
              ChangedGeneratedMethodToOriginMethod(methodInstantiation.MethodSpecification);
            
            if (recompiledMethodSpecification == null)
              continue;
            
            // A generic owner type throws NotImplementedException; otherwise the instantiation is
            // rebuilt with an empty type argument array.
            var items = recompiledMethodSpecification.OwnerType.IsGenericType()
              ? throw new NotImplementedException()
              : new IMetadataType[] { };

            // The token comes from the remapped method; a null method throws
            // NullReferenceException instead of writing an instruction without a token.
            body.Instructions[i] = new Instruction(instruction,
              new MethodInstantiation(recompiledMethodSpecification, items), ((IMetadataEntity)recompiledMethodSpecification.Method)?.Token ?? throw new NullReferenceException("Can't get method"));
            continue;
          }

          if (instruction.Operand is MethodSpecification methodSpecification)
          {
            var recompiledMethodSpecification =
              ChangedGeneratedMethodToOriginMethod(methodSpecification);
            
            // When the owner is not a closure frame the original instruction is kept.
            if (recompiledMethodSpecification != null)
            body.Instructions[i] = new Instruction(instruction,
              recompiledMethodSpecification, ((IMetadataEntity)recompiledMethodSpecification.Method)?.Token ?? throw new NullReferenceException("Can't get method"));
            continue;
          }

          // Returns null for owners that are not closure frame types. Constructors map to the
          // single constructor of the matched display class; other methods map to the one
          // non-constructor whose trailing name digits match, so "<Main>b__0_3" matches any method
          // ending in 3.
          MethodSpecification ChangedGeneratedMethodToOriginMethod(MethodSpecification generated)
          {
            var ownerType = generated.OwnerType;
            var generatedMethod = generated.Method ?? throw new NullReferenceException("Can't get method");
            var closureFrame = generated.OwnerType;
            // closureFrame is the same reference as ownerType, so this null check also guards the
            // lookup below.
            if (closureFrame == null || !closureFrame.IsClosureFrameType())
              return null;
            var recompiledClosureFrame = GetClosureFrameOfTheOriginalBody(ownerType);

            IMetadataMethod recompiledMethod;
            if (generatedMethod.IsConstructor())
            {
              recompiledMethod = recompiledClosureFrame.Type.GetMethods().Single(x => x.IsConstructor());
            }
            else
            {
              var generatedMethodIndex = generatedMethod.GetGeneratedMethodIndexOnly();
              recompiledMethod = recompiledClosureFrame.Type.GetMethods().Single(x =>
                !x.IsConstructor() && x.GetGeneratedMethodIndexOnly() == generatedMethodIndex);
            }

            return new MethodSpecification(recompiledMethod, recompiledClosureFrame);
          }
        }
      }
    }

    /// <summary>
    /// Two methods match when name, parameter count, type parameter count, and each positional
    /// parameter's name and type full name agree. Return types are not compared.
    /// </summary>
    private static bool MethodEqualForDfa(IMetadataMethod x, IMetadataMethod y)
    {
      if (
        x.Name != y.Name
          || x.Parameters.Length != y.Parameters.Length
          || x.TypeParameters.Length != y.TypeParameters.Length)
      {
        return false;
      }

      // https://github.com/dotnet/roslyn/blob/8627003c91590d2e3ebd869ea61b60a61f395009/src/Compilers/CSharp/Portable/Symbols/Source/SourceMemberContainerSymbol.cs#L3389
      for (int i = 0; i < x.Parameters.Length; i++)
      {
        var parameterX = x.Parameters[i];
        var parameterY = y.Parameters[i];
        if (parameterX.Name != parameterY.Name || parameterX.Type.FullName != parameterY.Type.FullName)
          return false;
      }
      
      return true;
    }

    /// <summary>
    /// For each instruction, an operand whose owner equals the second item of a replacement pair is
    /// rebuilt against the first item. With pairs from CollectReplacements, that moves recompiled
    /// references onto the original types. Operands with no matching pair are kept, and the first
    /// matching pair wins.
    /// </summary>
    internal static void ChangeNewClassWithOld(
      IMethodBody body,
      ICollection<(IMetadataClassType, IMetadataClassType)> replacements,
      ICollection<(IMetadataTypeParameter, IMetadataTypeParameter)> genericParameterReplacements)
    {
      for (int i = 0; i < body.Instructions.Length; i++)
      {
        Instruction instruction = body.Instructions[i];
        
        if (instruction.Operand is FieldSpecification fs1)
        {
          // With no match, FirstOrDefault yields a default tuple whose Item1 is null, which is
          // what the null check below relies on.
          IMetadataClassType replacedOwner = replacements.FirstOrDefault(x => fs1.OwnerType.IsEqualTo(x.Item2)).Item1;
          if (replacedOwner == null)
            continue;
          // Fields are matched only by name; Single throws if the replacement owner has none or
          // several.
          IMetadataField newField = replacedOwner.Type.GetFields().Single(x => x.Name == fs1.Field.Name);

          FieldSpecification newFieldSpecification = new FieldSpecification(newField, replacedOwner);
          body.Instructions[i] = new Instruction(instruction, newFieldSpecification, newField.Token);
          continue;
        }
        
        if (instruction.Operand is MethodInstantiation methodInstantiation)
        {
          IMetadataClassType recompiledClosureFrame = replacements
            .FirstOrDefault(x => methodInstantiation.MethodSpecification.OwnerType.IsEqualTo(x.Item2)).Item1;

          if (recompiledClosureFrame == null)
            continue;

          // The method is matched with MethodEqualForDfa, so overloads that differ by parameter
          // names or types are told apart; Single throws on zero or multiple matches.
          MethodSpecification recompiledMethodSpecification = new MethodSpecification(
            recompiledClosureFrame.Type.GetMethods().Single(x =>
              MethodEqualForDfa(x, methodInstantiation.MethodSpecification.Method)), recompiledClosureFrame);

          var items = recompiledMethodSpecification.OwnerType.IsGenericType()
            ? throw new NotImplementedException()
            : new IMetadataType[] { };
          
          body.Instructions[i] = new Instruction(instruction, new MethodInstantiation(recompiledMethodSpecification, items), ((IMetadataEntity)recompiledMethodSpecification.Method)?.Token ?? throw new NullReferenceException("Can't get method"));
          continue;
        }

        if (instruction.Operand is MethodSpecification methodSpecification)
        {
          var ownerType = methodSpecification.OwnerType;
          
          IMetadataClassType replacedOwner = replacements
            .FirstOrDefault(x => ownerType.IsEqualTo(x.Item2)).Item1;
          if (replacedOwner == null)
            continue;

          var methodName = methodSpecification.Method?.Name ?? throw new NullReferenceException("Can't get method");
          
          // This lookup is looser than the MethodInstantiation branch, matching only name and
          // parameter count, so two same-named overloads with equal parameter counts make Single
          // throw.
          var recompiledMethod = replacedOwner.Type.GetMethods().Single(x =>
            x.Name == methodName
            && x.Parameters.Length == methodSpecification.Method.Parameters.Length
            );
          
          var methodSpec = new MethodSpecification(recompiledMethod, replacedOwner);
          
          body.Instructions[i] = new Instruction(instruction, methodSpec, (methodSpec.Method ?? throw new NullReferenceException("Can't get method")).Token);
          continue;
        }

        if (instruction.Operand is IMetadataTypeParameterReferenceType)
        {
          // Type parameters are compared by reference with ==, not by name or position.
          var recompiledTypeParameter = genericParameterReplacements
            .FirstOrDefault(x => x.Item2 == ((IMetadataTypeParameterReferenceType)instruction.Operand).TypeParameter).Item1;
          if (recompiledTypeParameter != null)
          {
            // It can happen that recompiled type parameter represent another kind of symbol: Method <-> Type
            // But it seems normal for DFA mappings
            //
            // For instance:
            // ```
            //  void ShiftEmit<T>(T x)
            //  {
            //      void Trampoline<R>() {
            //          ShiftEmit<List<R>>(x));
            //      }
            //  }
            // ```
            var updatedTypeParameterReferenceType =
              MetadataTypeFactory.CreateTypeParameterReferenceType(recompiledTypeParameter, ((IMetadataTypeParameterReferenceType)instruction.Operand).TypeModifiers, ((IMetadataTypeParameterReferenceType)instruction.Operand).Pinned);
            var tokenOfUpdatedTypeParameter = ((IMetadataEntity)recompiledTypeParameter).Token;
            body.Instructions[i] = new Instruction(instruction, updatedTypeParameterReferenceType, tokenOfUpdatedTypeParameter);
          }
          // Unmatched type parameter operands are left as they are.
          continue;
        }
      }
    }
    /// <summary>
    /// Resolves the method a user would recognize for a frame. Compiler-generated names and async
    /// MoveNext are resolved through symbol data at the current IL offset, iterator MoveNext
    /// through the IteratorStateMachineAttribute on its enclosing type, and everything else returns
    /// the frame's own method.
    /// </summary>
    public static IMetadataMethod GetUserWrittenMethod([NotNull] IStackFrame frame)
    {
      // NotNull throws when the frame has no IL frame, so native or non-IL frames fail here.
      var corILFrame = frame.CorILFrame().NotNull("frame.CorILFrame()");
      var corFunction = corILFrame.GetFunction();
      var dbgSession = (CorDebuggerSession) frame.DebuggerSession;
      MethodSpecification currentMethod =
        CorMetadataUtil.GetMethodInfo(corFunction, dbgSession) ?? throw new NullReferenceException("Can't obtain method info");

      // valid for both async methods and lambdas
      if (DotNetCompilerNamingUtil.IsCompilerGeneratedMemberName(currentMethod.Method.Name) || currentMethod.Method.IsAsyncStateMachineMoveNext())
      {
        // The first item of the IP result is used as the IL offset when searching sequence points.
        var ip = corILFrame.GetIPAndMappingResult().Item1;
        var symbolMethod = CorSymbolUtil.GetSymbolMethod(corFunction, dbgSession, false);
        var tokenOfTheAnonymousMethod = GetUserWrittenMethodToken(symbolMethod, ip);

        // The token is resolved within the same module as the running function.
        return CorMetadataUtil.GetMetadataMethod(dbgSession, corFunction.GetModule(), tokenOfTheAnonymousMethod)
               .NotNull("Can't get method by token");
      }
      if (currentMethod.Method.IsEnumeratorStateMachineMoveNext())
      {
        // Searches the state machine's declaring type for the single method whose
        // IteratorStateMachineAttribute has as its only constructor argument this state machine
        // type; Single throws on zero or several such methods.
        return currentMethod.OwnerType.Type.DeclaringType.GetMethods()
          .Where(x => x.HasCustomAttribute("System.Runtime.CompilerServices.IteratorStateMachineAttribute"))
          .Single(x => x.GetCustomAttributes("System.Runtime.CompilerServices.IteratorStateMachineAttribute").Any(
            xx => ((IMetadataClassType) xx.ConstructorArguments.Single().Value).IsEqualTo(currentMethod.OwnerType)));
      }
      return currentMethod.Method;
    }

    /// <summary>
    /// Finds which method in the source document contains the sequence point at ilOffset and
    /// returns its token, or its kickoff method token when the symbols record one.
    /// </summary>
    public static uint GetUserWrittenMethodToken(IManagedSymbolMethod managedSymbolMethod, uint ilOffset)
    {
      uint UserWrittenMethodTokenWithKickOffCheck(IManagedSymbolMethod symbolMethod)
      {
        // When the symbol method has a kickoff method, that token is returned instead of the
        // method's own token.
        if (symbolMethod.KickoffMethod.HasValue)
          return symbolMethod.KickoffMethod.Value;
        
        return symbolMethod.Token;
      }
      
      int countOfDocuments = managedSymbolMethod.Documents.Count;
      // Exactly one document is required; zero or several throw NotSupportedException.
      if (countOfDocuments == 0 || countOfDocuments > 1)
      {
        throw new NotSupportedException(string.Format("Count of documents is {0}. 1 is expected here", managedSymbolMethod.Documents.Count));
      }

      var document = managedSymbolMethod.Documents.Single();
      // A missing sequence point for the offset throws rather than yielding a candidate list.
      var currentSequencePoint = managedSymbolMethod.GetCurrentSequencePoint(ilOffset) ?? throw new NullReferenceException("Can't find any sequence point in the method");

      // Candidates are methods of the document that belong to the same source file and whose range
      // includes the start line of the current sequence point.
      var candidateMethods = document.Methods
        .Where(x => x.Documents.Any(a => a.Url.OriginUrl == document.Url.OriginUrl) && x.IsInside(currentSequencePoint.StartLine))
        .ToArray();
      
      if (candidateMethods.Length == 0)
      {
        throw new InvalidOperationException("It is expected to have a candidate here");
      }
      if (candidateMethods.Length == 1)
      {
        return UserWrittenMethodTokenWithKickOffCheck(candidateMethods[0]);
      }
      
      var foundMethod = candidateMethods[0];
      // Narrows to the innermost candidate. A candidate replaces the current pick when the pick
      // contains the first visible sequence-point line of that candidate. If the candidate has no
      // visible sequence points, start is null and the pick is kept.
      for (int i = 1; i < candidateMethods.Length; i++)
      {
        IManagedSymbolMethod currentMethod = candidateMethods[i];
        var start = currentMethod.SequencePoints.FirstOrDefault(x => !x.IsHidden)?.StartLine;
        
        // compare current method with found method.
        // If current method is inside of foundMethod, then set foundMethod to current method.
        if (start is int locs && foundMethod.IsInside(locs))
          foundMethod = currentMethod;
      }
      
      return UserWrittenMethodTokenWithKickOffCheck(foundMethod);
    }
    /// <summary>
    /// Walks both declaring-type chains outward in lockstep, pairing (original, recompiled) at each
    /// nesting level until the original chain ends. It then pairs the declaring type's type
    /// parameters and the method's own type parameters by position, in that order. Item1 is always
    /// the original entity, matching how ChangeNewClassWithOld replaces Item2 with Item1.
    /// </summary>
    internal static (List<(IMetadataClassType, IMetadataClassType)> Replacements,
      List<(IMetadataTypeParameter, IMetadataTypeParameter)> GenericParameterReplacements) CollectReplacements([NotNull] IMetadataMethod original, [NotNull] IMetadataMethod recompiled)
    {
      List<(IMetadataClassType, IMetadataClassType)> replacements = new List<(IMetadataClassType, IMetadataClassType)>();
      
      IMetadataTypeInfo recompiledParent = recompiled.DeclaringType;
      IMetadataTypeInfo originalParent = original.DeclaringType;
      while (originalParent != null)
      {
        replacements.Add((originalParent.ToClassType(), recompiledParent.ToClassType()));

        originalParent = originalParent.DeclaringType;
        recompiledParent = recompiledParent.DeclaringType;
      }
            
      List<(IMetadataTypeParameter, IMetadataTypeParameter)> genericParameterReplacements = new List<(IMetadataTypeParameter, IMetadataTypeParameter)>();
      // Indexing the recompiled arrays with the original lengths assumes both sides declare type
      // parameters in the same order and at least the same number.
      for (int i = 0; i < original.DeclaringType.TypeParameters.Length; i++)
      {
        genericParameterReplacements.Add((original.DeclaringType.TypeParameters[i], recompiled.DeclaringType.TypeParameters[i]));
      }
      for (int i = 0; i < original.TypeParameters.Length; i++)
      {
        genericParameterReplacements.Add((original.TypeParameters[i], recompiled.TypeParameters[i]));
      }

      return (replacements, genericParameterReplacements);
    }

    internal static bool IsLambdaMethod(IMetadataMethod maybeLambdaMethod, IMetadataMethod method)
    {
      // A name prefix test: for method Main, any member named like "<Main>b__0_0" counts as its
      // lambda.
      return maybeLambdaMethod.Name.StartsWith("<" + method.Name + ">");
    }
    
    internal static (int, int) GetGeneratedMethodIndexInfo(IMetadataClassType displayClassType)
    {
      // The first 17 characters are "<>c__DisplayClass", so "<>c__DisplayClass0_1" leaves "0_1",
      // split into "0" and "1" and returned as (0, 1). Text after the first underscore is cut at
      // any '<'. Names without an underscore or with non-digit parts throw.
      var parts = displayClassType.Type.Name.Remove(0, 17).Split('_');
      var displayClassInternalIndex = parts[0];
      var generatedMethodIndex = new string(parts[1].TakeWhile(x => x != '<').ToArray());

      return (int.Parse(displayClassInternalIndex), int.Parse(generatedMethodIndex));
    }
    
    /// <summary>
    /// Collects the trailing run of digits of the method name, scanning backward, so
    /// "&lt;Main&gt;b__0_12" yields 12. A name that does not end in a digit makes int.Parse throw.
    /// </summary>
    internal static int GetGeneratedMethodIndexOnly(this IMetadataMethod method)
    {
      var stringBuilder = new StringBuilder();
      for (var i = method.Name.Length - 1; i >= 0; i--)
      {
        if (!char.IsDigit(method.Name[i]))
          break;

        stringBuilder.Insert(0, method.Name[i]);
      }

      return int.Parse(stringBuilder.ToString());
    }
  }
}
