/*
 * Runs a data-flow analysis for the current debugger stack frame. It recompiles the class of the
 * method that is executing, finds that method in the new assembly and interprets its IL from the
 * current position. DoDFA drives the work: it reads the live method and its sequence point,
 * gathers the assemblies that grant InternalsVisibleTo access, compiles, then uses
 * FindRecompiledMethod to locate the method in the produced bytes. It then maps the position
 * through the new PDB, rewrites recompiled types back to the original members and runs the
 * interpreter, whose diagnostics report to the signal. One shortened lifetime bounds every step,
 * and ThreadPumpWithAssert pumps the debugger's queued tasks in between, aborting once that
 * lifetime ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Debug.Pdb;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.StaticMembersHolder;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.DFA.ReferencedAssembliesCollectors;
using Mono.Debugging.Win32.DFA.TypeReplace;
using Mono.Debugging.Win32.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;
namespace Mono.Debugging.Win32.DFA;

public static class DfaUtils
{
    /// <summary>
    /// Loads the compiled bytes with the given loader and picks the method that corresponds to
    /// currentMethod by narrowing candidates. A unique match on name, access modifiers, parameter
    /// count and parameter names wins. With no match, a compiler-generated name falls back to the
    /// type's only compiler-generated method. With several matches, comparing parameter types must
    /// leave exactly one; every other outcome throws. The returned body reader is bound to
    /// lifetime.
    /// </summary>
    private static (IMetadataMethod,IImageBodyReader) FindRecompiledMethod([NotNull] byte[] array, IMetadataMethod currentMethod, MetadataLoader loader, Lifetime lifetime)
    {
      // The new assembly is searched for a type with this same fully qualified name, so the
      // compiled class must keep the original type name.
      var outerTypeName = currentMethod.DeclaringType.FullyQualifiedName;

      ILReaderMetadataAccess access;
      // The metadata access reads from a stream that is disposed here, while the loader receives a
      // factory that opens a fresh stream over the same array whenever it needs one.
      using (var readAllBytes = new MemoryStream(array))
      {
        access = new ILReaderMetadataAccess(readAllBytes, null, DateTime.Now);
      }

      var methodMetadataAssembly = loader.LoadAssemblyModule(
        new StreamAssemblyLocation(() => new MemoryStream(array)),
        access, MetadataToken.Nil, _ => true);
      var methodMetadataBodyReader = methodMetadataAssembly.CreateImageBodyReader().WithLifetime(lifetime);
      var recompiledType = methodMetadataAssembly.GetTypeFromQualifiedName(outerTypeName) as IMetadataClassType;
      // A missing or unresolved type fails the assertion instead of returning a result.
      if (recompiledType is not { IsResolved: true })
      {
        Assertion.Fail($"Type {outerTypeName} is not found in generated assembly");
      }

      var type = recompiledType.Type;

      var methods = type.GetMethods().Where(method =>
        method.MatchesName(currentMethod.Name) && method.MatchesAccessModifiers(currentMethod) && method.Parameters.Length == currentMethod.Parameters.Length
        && method.Parameters.Zip(currentMethod.Parameters, (a, b) => a.Name == b.Name).All(x => x))
        .ToArray();

      if (methods.Length == 1)
      {
        return (methods.First(), methodMetadataBodyReader);
      }

      if (!methods.Any())
      {
        // The names of compiler-generated members are not expected to match across compilations,
        // so only a single such method in the type can be chosen.
        if (currentMethod.Name.IsCompilerGeneratedMemberName())
        {
          var compilerGeneratedMethods = type.GetMethods().Where(x => x.Name.IsCompilerGeneratedMemberName()).ToArray();

          if (compilerGeneratedMethods.Length == 1)
          {
            return (compilerGeneratedMethods.Single(), methodMetadataBodyReader);
          }
          
          throw new InvalidOperationException("Expected to have only 1 generated method");
        }
        
        throw new InvalidOperationException("We could not find the method in the recompiled assembly");
      }

      // Reached only when two or more candidates survived, e.g. overloads Foo(int x) and
      // Foo(string x); comparing assembly-qualified parameter type names keeps the one whose types
      // equal the original's.
      var methodsWithSameParamTypes = methods.Where(method => method.Parameters.Zip(currentMethod.Parameters, (a, b) => a.Type.AssemblyQualifiedName == b.Type.AssemblyQualifiedName).All(x => x))
        .ToArray();
      
      if (methodsWithSameParamTypes.Length == 1)
      {
        return (methodsWithSameParamTypes.First(), methodMetadataBodyReader);
      }
      
      // Zero or several candidates remain after the type comparison.
      throw new NotSupportedException("We couldn't find the method in recompiled assembly." +
                                      "It could happen because there is a generic argument in a parameter type which is a new compiled type. We have to implement a visitor and change parameter types of the method.");
    }
    
   
    
    /// <summary>
    /// Returns the simple names of referenced assemblies whose InternalsVisibleTo attributes name
    /// the assembly of currentMethod. References already loaded in the frame's app domain are
    /// checked through the app domain's attribute list. Others are searched for on disk beside the
    /// current module and loaded to read their attributes. A name is added once per matching
    /// attribute.
    /// </summary>
    private static ICollection<string> CollectInternalsVisibleToAssemblies(IMetadataTypeMember currentMethod, IStackFrame frame)
    {
      var appDomainInfo = frame.GetSessionInternal().AppDomainsManager.GetAppDomainInfoById(frame.GetAppDomainId())
        .NotNull("frame.GetSessionInternal().AppDomainsManager.GetAppDomainInfoById(frame.GetAppDomainId())");

      var modules = appDomainInfo?.GetAllModules().ToArray();

      var currentAssembly = currentMethod.Assembly.NotNull("currentMethod.Assembly");
      
      var assemblies = new List<string>();

      var attributes = appDomainInfo.GetAssemblyAttributes(typeof(InternalsVisibleToAttribute).FullName).ToArray();
      var referencedAssembliesNames = currentMethod.Assembly?.ReferencedAssembliesNames.NotNull(".ReferencedAssembliesNames");

      FileSystemPath? firstModuleFilePath = null;
      FileSystemPath? moduleDirectory = null;

      foreach (var assemblyNameInfo in referencedAssembliesNames)
      {
        // A reference counts as loaded when some module's metadata assembly name equals the
        // referenced name.
        var alreadyLoadedAssembly = modules.FirstOrDefault(x => x.Metadata?.MetadataAssembly.AssemblyName == assemblyNameInfo);

        if (alreadyLoadedAssembly is not null)
        {
          foreach (var metadataCustomAttribute in attributes)
          {
            // The attribute must be declared by this particular reference and must grant access to
            // the current assembly.
            if (metadataCustomAttribute.Assembly?.AssemblyName?.Equals(assemblyNameInfo) is true
                && IsInternalsVisibleToThisAssembly(metadataCustomAttribute))
            {
              assemblies.Add(assemblyNameInfo.Name);
            }
          }
        }
        else
        {
          // The path of the module whose MVID equals the current assembly's is computed on the
          // first unloaded reference and reused by the ??= on later iterations.
          firstModuleFilePath ??= modules.First(x => x.Mvid == currentAssembly.Id.Mvid).Metadata?.AssemblyLocation!;

          // With no known location there is no directory to search, so this reference is skipped.
          if (firstModuleFilePath == null)
          {
            continue;
          }

          // The directory is cached the same way as the module path, so it is parsed at most once
          // per call.
          moduleDirectory ??= (FileSystemPath.TryParse(firstModuleFilePath.FullPath)!).Directory;

          // A null result means no matching file sits beside the module, and the reference
          // contributes nothing.
          var assemblyPath = moduleDirectory.FindAssemblyFile(assemblyNameInfo);
          if (assemblyPath != null)
          {
            var readAllBytes = File.ReadAllBytes(assemblyPath.FullPath);

            ILReaderMetadataAccess access;
            using (var r = new MemoryStream(readAllBytes))
            {
              access = new ILReaderMetadataAccess(r, null, DateTime.Now);
            }

            // The file is loaded through the declaring type's own loader so that its
            // assembly-level custom attributes can be read.
            var types = currentMethod.DeclaringType.ToClassType().GetLoader()
              .NotNull("currentMethod.DeclaringType.ToClassType().GetLoader()")
              .LoadAssemblyModule(new StreamAssemblyLocation(() => new MemoryStream(readAllBytes)), access, MetadataToken.Nil, _ => true);

            var attributesFromInference = types.GetCustomAttributes(typeof(InternalsVisibleToAttribute).FullName);

            foreach (var metadataCustomAttribute in attributesFromInference)
            {
              if (IsInternalsVisibleToThisAssembly(metadataCustomAttribute))
              {
                assemblies.Add(assemblyNameInfo.Name);
              }
            }
          }
        }
      }

      return assemblies;

      // Only simple names are compared, so an argument such as "Foo.Tests, PublicKey=..." matches
      // an assembly named Foo.Tests whatever its key or version.
      bool IsInternalsVisibleToThisAssembly(IMetadataCustomAttribute metadataCustomAttribute)
      {
        var attributeValues = metadataCustomAttribute.ToLite().TryParseKnownAttribute().NotNull("metadataCustomAttribute.ToLite().TryParseKnownAttribute()");

        var assemblyNameInfo = new AssemblyNameInfo(((InternalsVisibleToAttribute)attributeValues).AssemblyName);

        return assemblyNameInfo.Name == currentAssembly.AssemblyName?.Name;
      }
    }



    /// <summary>
    /// Throws when the method info, body, sequence point, compilation or recompiled-method lookup
    /// fails. Exceptions thrown during interpretation itself are logged and swallowed, and the
    /// assumptions gathered so far are still processed, so the signal can receive partial results.
    /// </summary>
    public static void DoDFA(IStackFrame frame, IEvaluationOptions options,
      TypeRepresentationInfoForDFA typeRepresentationInfoForDfa,
      DebuggerCSharpCompiler debuggerCSharpCompiler,
      IUserObjects<ICorValue> userObjects,
      Backend.SyntheticVariable.SyntheticVariableManager<ICorValue> syntheticVariablesSupport,
      MetadataLoader loader,
      Lifetime lifetime,
      ISignal<DFAResult> signal,
      ILogger logger)
    {
      // The analysis ends one second before the configured timeout, read as milliseconds; a
      // DFATimeout of 5000 leaves 4000 ms.
      lifetime = lifetime.CreateTerminatedAfter(TimeSpan.FromMilliseconds(options.DFATimeout - 1000));
      
      logger.Info("Start DFA");
      var currentCorILFrame = frame.CorILFrame().NotNull("frame.CorILFrame()");
      var corFunction = currentCorILFrame.GetFunction();
      var debuggerSession = (CorDebuggerSession)frame.DebuggerSession;
      var methodInfo = corFunction.GetMethodInfo(debuggerSession) ?? throw new NullReferenceException("Can't obtain method info");
      
      if (!corFunction.TryReadIlMethodBody(debuggerSession, out var methodBody))
      {
        throw new InvalidOperationException("Can't run DFA because can't read method body");
      }

      // Item1 is the IL offset of the frame's instruction pointer; it selects the sequence point
      // whose column is passed to the compiler.
      var currentOffset = currentCorILFrame.GetIPAndMappingResult().Item1;

      var sequencePoint = corFunction.GetSymbolMethod(debuggerSession).GetCurrentSequencePoint(currentOffset) 
        ?? throw new NullReferenceException("Can't find any sequence point in the method");
      
      logger.Info($"Current SP: {sequencePoint}");
      
      // Must be set before CompileClass, which receives the same typeRepresentationInfoForDfa
      // object.
      typeRepresentationInfoForDfa.InternalsVisibleToAssemblies = CollectInternalsVisibleToAssemblies(methodInfo.Method, frame);
      var userWrittenMethod = TypeReplaceUtils.GetUserWrittenMethod(frame);
      var referencedAssembliesResult = ReferencedAssembliesCollector.Collect(userWrittenMethod, debuggerSession, methodBody);

      IMetadataMethod method;
      IImageBodyReader methodMetadataBodyReader = null;
      byte[] compiledAssemblyBytes;
      MemoryStream pdbStream;
      Location location;
      try
      {
        // StartColumn - 1 turns the one-based PDB column into a zero-based one; the pump callback
        // lets compilation keep servicing the debugger queue and stop once the lifetime ends.
        compiledAssemblyBytes = debuggerCSharpCompiler.CompileClass(new MethodSpecification(userWrittenMethod),
          frame, options, typeRepresentationInfoForDfa, sequencePoint.StartColumn - 1, referencedAssembliesResult, lifetime, () => ThreadPumpWithAssert(lifetime, frame, logger), out pdbStream, out location);
        logger.Info("DFA: class successfully compiled");
        
        var (recompiledMethod, recompiledBodyReader) = FindRecompiledMethod(compiledAssemblyBytes, methodInfo.Method, loader, lifetime);

        methodMetadataBodyReader = recompiledBodyReader ?? throw new NullReferenceException("methodMetadataBodyReader");
        method = recompiledMethod;
      }
      catch
      {
        logger.Warn("Exception on compilation");
        throw;
      }
      finally
      {
        // The reader is registered for disposal on lifetime end only if lookup reached the
        // assignment; on a failure it is still null and nothing is registered.
        if (methodMetadataBodyReader != null)
        {
          lifetime.OnTermination(methodMetadataBodyReader);
        }
      }
        
      // The compiler wrote the PDB into this stream, so it is rewound before reading.
      pdbStream.Seek(0, SeekOrigin.Begin);

      var debugData = Assertion.NotNull(PdbReader.ReadPdb(pdbStream, Guid.NewGuid().ToString()), "Can't read pdb of recompiled method");

      // Roslyn line positions are zero-based and PDB sequence points one-based, hence the + 1;
      // without a location the remapped line and column are used.
      var startLine = (location?.GetLineSpan().StartLinePosition.Line ?? typeRepresentationInfoForDfa.RemappedLine) + 1;
      var startColumn = (location?.GetLineSpan().StartLinePosition.Character ?? typeRepresentationInfoForDfa.RemappedColumn) + 1;

      // A point starting at the same column or one after it is accepted; for startColumn 9 both 9
      // and 10 match.
      var sequencePoints = debugData.Methods.SelectMany(x => x.SequencePoints)
        .Where(xx => xx.StartLine == startLine &&
                     (xx.StartColumn == startColumn
                     || xx.StartColumn == startColumn + 1))
        .ToArray();
      
      
      logger.Info("DFA: class successfully compiled 7");
      
      if (!sequencePoints.Any())
      {
        throw new Exception();
      }

      // With several matches the first one is taken as the start point.
      var currentSequencePoint = sequencePoints.FirstOrDefault();
      
      logger.Info("DFA: class successfully compiled 9");
      ThreadPumpWithAssert(lifetime, frame, logger);
      
      var methodBodyFromRecompiledType = methodMetadataBodyReader.GetMethodBody(method) ?? throw new NullReferenceException("Can't read recompiled method body");
      
      // These rewrites point the recompiled body's operands at the original members, so the
      // interpreter acts on the debuggee's real types and values instead of newly compiled copies.
      TypeReplaceUtils.ChangeGeneratedClassesIfNeeded(methodBodyFromRecompiledType, methodInfo.Method);

      var (classesToReplace, typesToReplaceActually) = TypeReplaceUtils.CollectReplacements(methodInfo.Method, method);

      TypeReplaceUtils.ChangeNewClassWithOld(methodBodyFromRecompiledType, classesToReplace, typesToReplaceActually);

      logger.Info("We could succesfully replace instructions operans with original members");
      
      // The context's options come from AllowFullInvokes(false) with the DFA helper method hook
      // switched on, and it keeps the compiled bytes and the recompiled type's loader.
      var interpreterContext = new CorInterpreterContext(frame,
        options.AllowFullInvokes(false).With(x =>
        {
          x.InterpreterOptions.Hook_DFAHelperMethods = true;
        }
        ), ClrArithmetic.Instance, compiledAssemblyBytes,
        method.DeclaringType.ToClassType().GetLoader() ?? throw new NullReferenceException("Can't access metadata loader"),
        userObjects, syntheticVariablesSupport, Logger.GetLogger<CorInterpreterContext>(), ((CorTypeUniverse)frame.DebuggerSession.TypeUniverse).ValueServices.ValueFactory);
      
      // The interpreter frame pairs the live frame with the rewritten recompiled body, while the
      // original method supplies the method identity.
      var stackFrame = new CorILInterpreterStackFrame(frame, interpreterContext, methodBodyFromRecompiledType, methodInfo.Method);

      // Ip is an instruction index, not a byte offset: the instruction at the sequence point's IL
      // offset is found and its position in the list is used. First throws if no instruction has
      // that offset.
      var interpreterState = new ILCodeInterpreter.ILInterpreterState(stackFrame)
      {
        Ip = methodBodyFromRecompiledType.Instructions.IndexOf(methodBodyFromRecompiledType.Instructions.First(x => x.Offset == currentSequencePoint!.IlOffset)),
      };
      
      var startLineInFile = typeRepresentationInfoForDfa.StartMethodLineInOriginalFile;
      
      // Trace logging selects the detailed diagnostics; otherwise a lighter variant only logs.
      var diagnostics = new DFAInterpreterDiagnostics(signal, startLineInFile,
        logger.IsTraceEnabled() ? InterpreterDiagnostics.Create(logger, lifetime) : new LightInterpreterDiagnostic(logger),
        typeRepresentationInfoForDfa.CurrentNodeIds,
        () => ThreadPumpWithAssert(lifetime, frame, logger));

      try
      {
        logger.Info("Start DFA interpretation");
        ILCodeInterpreter.Execute(interpreterContext, stackFrame, StaticMembersHolder.Create(interpreterContext), lifetime, diagnostics, 
          interpreterState);
        logger.Info("DFA interpretation finished succesfully");
      }
      catch (Exception)
      {
        // Ip - 1 points at the last instruction reached when the exception escaped.
        logger.Info($"Exception is thrown while DFA interpreting on {methodBodyFromRecompiledType.Instructions[interpreterState.Ip - 1]} instruction");
      }
      // Runs whether or not interpretation completed, using the index of the last instruction
      // reached.
      diagnostics.ProcessLeftAssumptions(methodBodyFromRecompiledType, interpreterState.Ip - 1);
    }

    /// <summary>
    /// The lifetime is checked before and after pumping queued tasks for up to 200 ms, so a
    /// timed-out analysis aborts with an exception at the next pump.
    /// </summary>
    private static void ThreadPumpWithAssert(Lifetime lifetime, IStackFrame frame, ILogger logger)
    {
      lifetime.ThrowIfNotAlive();
      using (logger.PerformanceCookie("Pumping while doing DFA"))
      {
        frame.DebuggerSession.QueuedTasks.PumpWhilePossible(TimeSpan.FromMilliseconds(200));
        lifetime.ThrowIfNotAlive();
      }
    }
}
