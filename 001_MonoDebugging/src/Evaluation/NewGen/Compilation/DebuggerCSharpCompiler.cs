/*
 * Compiles C# debugger expressions, debugger display strings and whole source classes with Roslyn
 * against the debuggee's assemblies, and returns either an emitted assembly or a failure message.
 * Expression and display-string requests both go through DoCompileExpression. It picks a reference
 * set, consults an optional results cache, builds a compilation with access-check attributes and
 * an intrinsics assembly, and retries with a pruned or widened reference set when errors appear.
 * Class compilation for data-flow analysis parses prepared source trees, appends a generated
 * tracker class and emits once. On a few known binding errors it rewrites the affected trees and
 * emits a second time. The intrinsics assembly is built on first use and reused afterwards, tied
 * to the constructor's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Text;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.SymReader;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.ExpressionEvaluator;
using Microsoft.CodeAnalysis.CSharp.Symbols;
using Microsoft.CodeAnalysis.CSharp.Symbols.Metadata.PE;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.ExpressionEvaluator;
using Microsoft.CodeAnalysis.PooledObjects;
using Microsoft.DiaSymReader;
using Microsoft.VisualStudio.Debugger.Clr;
using Microsoft.VisualStudio.Debugger.Evaluation;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Evaluation.NewGen.Compilation.Cache;
using Mono.Debugging.Evaluation.NewGen.Compilation.DFA;
using Roslyn.Utilities;
using ImportTargetKind = Microsoft.CodeAnalysis.Debugging.ImportTargetKind;
using MethodSpecification = JetBrains.Metadata.Reader.API.MethodSpecification;
using AssemblyNameInfo = JetBrains.Metadata.Utils.AssemblyNameInfo;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
	using EvaluationContext = Microsoft.CodeAnalysis.CSharp.ExpressionEvaluator.EvaluationContext;

	[DebuggerSessionComponent(typeof(DebuggerType))]
	public class DebuggerCSharpCompiler : IDebuggerExpressionCompiler, IRoslynDataProvider, IDebuggerClassCompiler
	{
		/// <summary>
		/// The results cache is created per instance, so cached compilations are shared only by
		/// calls made through this compiler object.
		/// </summary>
		public DebuggerCSharpCompiler(ILogger logger, IRoslynReferencesProvider referencesProvider, IImportedNamespacesProvider namespacesProvider, Lifetime lifetime)
		{
			myLogger = logger;
			myReferencesProvider = referencesProvider;
			myNamespacesProvider = namespacesProvider;
			myLifetime = lifetime;
			myCache = new RoslynCompilationResultsCache();
		}

		/// <summary>
		/// No compilation is attempted here; the answer rests only on whether the references
		/// provider reports references for the frame.
		/// </summary>
		public bool CanCompile(IStackFrame frame)
		{
			return myReferencesProvider.HasReferences(frame);
		}

		private readonly ILogger myLogger;
		private readonly IRoslynReferencesProvider myReferencesProvider;
		private readonly IImportedNamespacesProvider myNamespacesProvider;
		private readonly Lifetime myLifetime;
		private readonly RoslynCompilationResultsCache myCache;
		/// <summary>
		/// Null until GetOrCreateIntrinsicsAssembly first runs. From then on the same metadata is
		/// reused, even when later calls pass a different reference set.
		/// </summary>
		[CanBeNull] private AssemblyMetadata myIntrinsicsAssembly;

		/// <summary>
		/// Preview language version, so the newest syntax parses in expressions, helper trees and
		/// class sources alike.
		/// </summary>
		private static readonly CSharpParseOptions ourCSharpParseOptions = CSharpParseOptions.Default.WithLanguageVersion(LanguageVersion.Preview);

		/// <summary>
		/// Roslyn's expression evaluator binds exception, return-value, object-id and alias
		/// pseudo-variables to calls on this type, so every expression compilation needs these
		/// signatures. The bodies only return null or throw.
		/// </summary>
		private static readonly SyntaxTree Intrinsics = ParseSyntaxTree(@"
			namespace Microsoft.VisualStudio.Debugger.Clr
			{
				public static class IntrinsicMethods
				{
					public static object GetObjectAtAddress(ulong address) { return null; }
					public static System.Exception GetException() { return null; }
					public static System.Exception GetStowedException() { return null; }
					public static object GetReturnValue(int index) { return null; }
					public static void CreateVariable(System.Type type, string name, System.Guid customTypeInfoPayloadTypeId, byte[] customTypeInfoPayload){}
					public static object GetObjectByAlias(string name) {return null;}
					public static ref T GetVariableAddress<T>(string name){throw null;}

					//TODO: investigate
					//		CreateVariable
					
					//TODO: investigate
					// GetVariableAddress

				}
			}");

		/// <summary>
		/// Added as a syntax tree to every expression and DFA compilation, so the assembly-level
		/// IgnoresAccessChecksTo attributes generated in GetCompilation have a type to bind to.
		/// </summary>
		private static readonly SyntaxTree IgnoresAccessChecks = ParseSyntaxTree(@"
			namespace System.Runtime.CompilerServices
			{
			    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
			    public class IgnoresAccessChecksToAttribute : Attribute
			    {
			        public IgnoresAccessChecksToAttribute(string assemblyName)
			        {
			            AssemblyName = assemblyName;
			        }
			
			        public string AssemblyName { get; }
			    }
			}");

		/// <summary>
		/// The helper and main DFA assembly names are also passed to
		/// WithIgnoreAccessibilityOptions. Renaming them changes which assemblies receive
		/// access-check exemptions.
		/// </summary>
		public const string DFAHelperAssemblyName = "___GeneratedEvaluationAssembly___RoslynDFAHelper";
		public const string DFAAssemblyName = "___GeneratedEvaluationAssembly___RoslynDFACompiler";
		public const string DFAHelperNamespace = "___GeneratedEvaluationAssembly___RoslynDFACompiler__Helper";
		public const string DFAHelperClass = "DFAHelper";
		public const string DFAHelperClassName = "___GeneratedEvaluationAssembly___RoslynDFACompiler__Helper.DFAHelper";
		public const string DFAHelper_AsOriginal = "AsOriginal";
		
		/// <summary>
		/// These names must match the methods written into Tracker and AddMethodsWithIndexes.
		/// Indexed ones get a suffix, so index 3 of Tracker_GrayOutAddAssumption becomes
		/// GrayOutAddAssumption_3.
		/// </summary>
		public const string TrackerClassName = "___GeneratedEvaluationAssembly___Tracker";
		public const string Tracker_GrayOut = "GrayOut";
		public const string Tracker_AddGrayOutRestOfLoopAssumption = "AddGrayOutRestOfLoopAssumption";
		public const string Tracker_DropGrayOutRestOfLoopAssumption = "DropGrayOutRestOfLoopAssumption";
		public const string Tracker_GrayOutRestOfLoop = "GrayOutRestOfLoop";
		public const string Tracker_GrayOutRestOfLoopReturnTrue = "GrayOutRestOfLoopReturnTrue";
		public const string Tracker_ThrowSwitchExpressionException = "ThrowSwitchExpressionException";
		public const string Tracker_Track = "Track";
		public const string Tracker_StartWalkingNode = "StartWalkingNode";
		/// <summary>
		/// Matches the As&lt;T&gt; method that GetTrackerText appends only when it is given a type
		/// name.
		/// </summary>
		public const string Tracker_AsRecompiledType = "As";
		public const string Tracker_GrayOutAddAssumption = "GrayOutAddAssumption";
		public const string Tracker_GrayOutDropAssumption = "GrayOutDropAssumption";
		public const string Tracker_AddFalseHint = "AddFalseHint";
		public const string Tracker_DropFalseHintAddTrueHint = "DropFalseHintAddTrueHint";
		public const string Tracker_AddLoopNotEnteredAssumption = "AddLoopNotEnteredAssumption";
		public const string Tracker_DropLoopNotEnteredAssumption = "DropLoopNotEnteredAssumption";
		public const string Tracker_GrayOutIfNotNull = "GrayOutIfNotNull";
		

		/// <summary>
		/// Opening of the tracker class, deliberately left without its closing brace;
		/// GetTrackerText appends the indexed methods and the brace. Each method returns its value
		/// argument, true or null, so instrumented code keeps its values and branches.
		/// </summary>
		public string
			Tracker =
				"public static class ___GeneratedEvaluationAssembly___Tracker {\r\n    public static void GrayOut(int[] nodeIds, int sl, int sc, int el, int ec){}\r\n    public static void GrayOutRestOfLoop(int[] nodeIds, int loopId, int sl, int sc, int el, int ec){}\r\n    public static bool GrayOutRestOfLoopReturnTrue(int[] nodeIds, int loopId, int sl, int sc, int el, int ec) => true;\r\n\r\n    public static T GrayOut<T>(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec, T value) => value;\r\n\t\tpublic static System.Exception ThrowSwitchExpressionException(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => null; \r\n\t\tpublic static void Track(){}\r\n\t\tpublic static T StartWalkingNode<T>(int nodeId, T value) => value;\r\n\t\tpublic static bool StartWalkingNode(int nodeId) => true;\r\n\t\tpublic static bool GrayOut(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => true;\r\n    public static T GrayOutIfNotNull<T>(int[] nodeIds, int sl, int sc, int el, int ec, T value) => value;\r\n";

		/// <summary>
		/// Passed as the LINQ library identity when a compile error is mapped to the assemblies it
		/// reports as missing.
		/// </summary>
		public static readonly AssemblyIdentity LinqLibraryAssemblyIdentity = AssemblyIdentity.FromAssemblyReference(new System.Reflection.AssemblyName(@"System.Linq"));
		
		/// <summary>
		/// The constructor arguments are overridden by the chained calls. The final options are:
		/// Release optimization, import of all metadata including private members, higher reference
		/// versions superseding lower ones, and binder flags that skip obsolete and accessibility
		/// checks and allow unsafe code. Assembly identities are unified with the desktop comparer.
		/// DFA compilations derive their options from this shared static value.
		/// </summary>
		private static CSharpCompilationOptions myCompilationOptions = 
			new CSharpCompilationOptions(
					OutputKind.DynamicallyLinkedLibrary, 
					deterministic:false, 
					optimizationLevel:OptimizationLevel.Debug, 
					metadataImportOptions:MetadataImportOptions.Public)
				.WithOptimizationLevel(OptimizationLevel.Release)
				.WithMetadataImportOptions(MetadataImportOptions.All)
				.WithReferencesSupersedeLowerVersions(true)
				.WithTopLevelBinderFlags(
					BinderFlags.SuppressObsoleteChecks
					| BinderFlags.IgnoreAccessibility 
					| BinderFlags.UnsafeRegion 
					| BinderFlags.UncheckedRegion
					| BinderFlags.AllowAwaitInUnsafeContext 
					| BinderFlags.IgnoreCorLibraryDuplicatedTypes)
				.WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);

		/// <summary>
		/// Compiles an expression in the context of a method at an IL offset. Blank namespace
		/// imports are dropped. The actual work is passed to DoCompileExpression as three
		/// callbacks: compile, cache lookup and cache store.
		/// </summary>
		public ICompilationResult CompileExpression(IStackFrame frame, MethodInfoForCompilation methodInfo, string exp, IEvaluationOptions options)
		{
			var namespaces = options.NamespaceImports
				.Where(import => !string.IsNullOrWhiteSpace(import))
				.ToImmutableArray();

			// The module version id both locates the method's module inside each compilation and
			// forms part of the cache key.
			var methodModuleVersionId = methodInfo.Module.MetadataAssembly.Id.Mvid;
			HashSet<string> namespaceHashset = null;
			HashSet<string> aliasesHashSet = null;
			// The sets are built only when caching, because DoCompileExpression invokes the cache
			// callbacks only under the same flag. As sets, the order of imports and aliases does
			// not change the key.
			if (options.AllowCachingCompilationResult)
			{
				namespaceHashset = new HashSet<string>(namespaces);
				aliasesHashSet = new HashSet<string>(methodInfo.UserObjects.Select(x => x.Name).ToArray());
			}

			return DoCompileExpression(frame, options,
				(compilation, diagnosticBag) =>
				{
					// This callback runs again on every attempt in DoCompileExpression, so the
					// module, method symbol and evaluation context are rebuilt against each new
					// reference set.
					var module = compilation.GetModule(methodModuleVersionId);
					// When the caller supplies no local signature token, it is read from the
					// method body in the module's metadata.
					var localSigToken = methodInfo.LocalSigToken ?? GetLocalSigToken(module, methodInfo.MethodToken);
					var methodHandle = (MethodDefinitionHandle) MetadataTokens.Handle(methodInfo.MethodToken);
					var sourceMethod =  compilation.GetSourceMethod(methodModuleVersionId, methodHandle);
					var unmanagedReader = methodInfo.SymbolReader.TryGetUnmanagedReader<ISymUnmanagedReader>();
					EvaluationContext evaluationContext;
					// With a native symbol reader, Roslyn reads scopes and imports itself.
					// Otherwise CreateMethodDebugInfo assembles the same data from managed
					// symbols.
					if (unmanagedReader is not null)
					{
						myLogger.Trace("Passing unmanaged reader to Roslyn");
						evaluationContext = EvaluationContext.CreateMethodContext(
							compilation,
							unmanagedReader,
							methodModuleVersionId,
							methodInfo.MethodToken,
							methodInfo.MethodVersion,
							methodInfo.ILOffset,
							localSigToken);
					}
					else
					{
						myLogger.Trace("Unmanaged reader is null, passing simple symbols to Roslyn");
						evaluationContext = EvaluationContext.CreateMethodContext(
							compilation,
							methodModuleVersionId,
							methodInfo.MethodToken,
							methodInfo.MethodVersion,
							methodInfo.ILOffset,
							localSigToken,
							provider => CreateMethodDebugInfo(frame, options, provider, methodInfo.SymbolMethod, sourceMethod, methodInfo.ILOffset));
					}
					
					// Each user object becomes a variable alias with an empty GUID and no custom
					// type info payload.
					var aliases = new List<Alias>(methodInfo.UserObjects.Count);
					foreach (var userObject in methodInfo.UserObjects)
					{
						aliases.Add(new Alias(
							DkmClrAliasKind.Variable,
							userObject.Name,
							userObject.FullName,
							userObject.Type,
							Guid.Empty,
							null));
					}
					var aliasesVar = aliases.ToImmutableArray();

					// A limit of 5 allows up to six attempts in total. Errors reported through the
					// diagnostic bag do not throw, so only thrown exceptions are retried.
					return CompileExpressionWithRetrying(exp, evaluationContext, namespaces, aliasesVar, diagnosticBag, 5);
				},
				referencesForRoslyn => 
				{
					// The key covers the expression, method token, MVID, IL offset, alias names,
					// imports and the current reference identities. A null result counts as a
					// miss.
					myCache.TryGetExpressionCompilationResult(exp, methodInfo.MethodToken, methodModuleVersionId, methodInfo.ILOffset, aliasesHashSet, namespaceHashset, referencesForRoslyn, out var cacheResult);
					return cacheResult;
				},
				(referenceForRoslyn, result) =>
				{
					myCache.AddExpressionCompilationResult(exp, methodInfo.MethodToken, methodModuleVersionId, methodInfo.ILOffset, aliasesHashSet, namespaceHashset, referenceForRoslyn, result);
				});
		}

		/// <summary>
		/// Repeats the same call with unchanged inputs whenever any exception escapes. With max 5,
		/// failures 1 to 5 raise callCount from 0 to 5 and loop; the sixth sees 5 &gt;= 5, logs and
		/// rethrows.
		/// </summary>
		private CompileResult CompileExpressionWithRetrying(string exp, EvaluationContextBase evaluationContext, ImmutableArray<string> additionalImports, ImmutableArray<Alias> aliases, DiagnosticBag diagnosticBag, int maxRetryingCount)
		{
			var callCount = 0;
			while (true)
			{
				try
				{
					return evaluationContext.CompileExpression(exp, DkmEvaluationFlags.None, aliases, additionalImports, diagnosticBag, out var _, null);
				}
				catch (Exception e)
				{
					if (callCount++ >= maxRetryingCount)
					{
						myLogger.Error(e, $"Failed to compile expression: {exp}");
						throw;
					}
					myLogger.Warn($"Failed to compile expression: {exp}, Try to recompile. Retrying count = {callCount}, Max retrying count = {maxRetryingCount}");
				}
			}
		}

		/// <summary>
		/// Converts the method token to a definition handle and reads the StandAloneSig handle from
		/// the method body. It returns that handle as a token; GetMethodBodyOrThrow throws for
		/// methods without a body.
		/// </summary>
		private static int GetLocalSigToken(PEModuleSymbol module, int methodHandle)
		{
			var metadata = module.GetMetadata();
			StandaloneSignatureHandle localSignatureHandle = metadata.Module
				.GetMethodBodyOrThrow((MethodDefinitionHandle) MetadataTokens.EntityHandle(methodHandle))
				.LocalSignature;
			return MetadataTokens.GetToken(metadata.MetadataReader, localSignatureHandle);
		}

		/// <summary>
		/// Builds the debug info that Roslyn would otherwise read from a native PDB: hoisted
		/// scopes, import groups, local names and a reuse span. Constants, extern aliases, dynamic
		/// and tuple maps are left empty.
		/// </summary>
		private MethodDebugInfo<TypeSymbol, LocalSymbol> CreateMethodDebugInfo(IStackFrame frame, IEvaluationOptions options, CSharpEESymbolProvider provider, [CanBeNull] IManagedSymbolMethod symbolMethod, PEMethodSymbol sourceMethod, int ilOffset, bool isVbMethod = false)
		{
			// State-machine scopes become hoisted-local records and null scopes are skipped.
			// Without a symbol method or scopes, the array is empty.
			var hoistedLocalScopes = symbolMethod?.StateMachineHoistedLocalScopes?.Scopes is {} scopes
				? scopes.WhereNotNull().SelectAsArray(scope => new HoistedLocalScopeRecord(scope.StartOffset, scope.Length))
				: ImmutableArray<HoistedLocalScopeRecord>.Empty;
			// Pooled builders; PdbHelpers.GetAllScopes fills the two scope builders.
			var importScopes = ArrayBuilder<ISymUnmanagedScope>.GetInstance();
			var localScopes = ArrayBuilder<ISymUnmanagedScope>.GetInstance();
			var importRecordGroups = ArrayBuilder<ImmutableArray<ImportRecord>>.GetInstance();

			var importRecords = new List<ImportRecord>();
			// Imports from the provider come first, then the method's own symbol imports. Both are
			// recorded as namespace imports, with a null target namespace turned into an empty
			// string.
			var imports = myNamespacesProvider.GetImports(frame, options);
			importRecords.AddRange(imports.Select(ns => new ImportRecord(ImportTargetKind.Namespace, alias: null, targetType: null, targetString: ns, targetAssembly: null, targetAssemblyAlias: null)).ToImmutableArray());
			if (symbolMethod is not null)
			{
				var methodImports = symbolMethod?.GetImports();
				importRecords.AddRange(methodImports.Select(import =>
				    {
						var kind =  ImportTargetKind.Namespace;
						var str = import.TargetNamespace ?? "";
				        return new ImportRecord(kind, alias:import.Alias, targetType:null, targetString:str, targetAssembly:null, targetAssemblyAlias:null);
				    }).ToImmutableArray());
			}
			// One empty group is added per enclosing non-global namespace, then one final group
			// holding every import. For a type in A.B.C this gives three empty groups and then the
			// import group, matching the namespace nesting Roslyn expects.
			var sourceMethodContainingNamespace = sourceMethod.ContainingType.ContainingNamespace;
			while (sourceMethodContainingNamespace is not null)
			{
				if (sourceMethodContainingNamespace.IsGlobalNamespace)
				{
					break;
				}
				importRecordGroups.Add(ImmutableArray<ImportRecord>.Empty);
				sourceMethodContainingNamespace = sourceMethodContainingNamespace?.ContainingNamespace;
			}
			importRecordGroups.Add(importRecords.ToImmutableArray());


			// Without managed symbols both scope builders stay empty. There are then no local
			// names, and the reuse span is computed from no scopes.
			if (symbolMethod is not null)
			{
				PdbHelpers.GetAllScopes(new ManagedMethodAdapter(symbolMethod), importScopes, localScopes, ilOffset, isVbMethod);
			}

			var reuseSpan = GetReuseSpan(importScopes, ilOffset, isVbMethod);
			var localNames = localScopes.GetLocalNames();
			return new MethodDebugInfo<TypeSymbol, LocalSymbol>(
				hoistedLocalScopes,
				importRecordGroups.ToImmutable(),
				ImmutableArray<ExternAliasRecord>.Empty,
				dynamicLocalMap: null,
				tupleLocalMap: null,
				defaultNamespaceName: "",
				localVariableNames: localNames,
				localConstants: ImmutableArray<LocalSymbol>.Empty,
				reuseSpan: reuseSpan, currentSourceMethod: null);
		}

		/// <summary>
		/// Turns each scope into an IL span and lets Roslyn narrow the whole-method range to the
		/// part around ilOffset that those scopes allow. When isEndInclusive, one is added to the
		/// end, so an inclusive scope 10..20 becomes the span [10, 21).
		/// </summary>
		private static ILSpan GetReuseSpan(ArrayBuilder<ISymUnmanagedScope> scopes, int ilOffset, bool isEndInclusive)
		{
			return MethodContextReuseConstraints.CalculateReuseSpan(ilOffset, ILSpan.MaxValue,
				scopes.Select(scope => new ILSpan((uint) scope.GetStartOffset(), (uint) (scope.GetEndOffset() + (isEndInclusive ? 1 : 0)))));
		}

		/// <summary>
		/// Compiles a display-string expression in a type context, with no aliases and as a plain
		/// expression. Caching is forced on in a cloned options object, so the key is the
		/// expression, type token, MVID and reference identities.
		/// </summary>
		public ICompilationResult CompileDisplayString(IStackFrame frame, TypeInfoForCompilation typeInfoForCompilation, string exp, IEvaluationOptions options)
		{
			return DoCompileExpression(frame, options.MutableCloneWith(x => x.AllowCachingCompilationResult = true),
				(compilation, diagnosticBag) =>
				{
					var evaluationContext = EvaluationContext.CreateTypeContext(compilation, typeInfoForCompilation.Module.MetadataAssembly.Id.Mvid, typeInfoForCompilation.TypeToken);
					return evaluationContext.CompileExpression(exp, DkmEvaluationFlags.TreatAsExpression, ImmutableArray<Alias>.Empty, diagnosticBag, out var _, null);
				},
				identities =>
				{
					myCache.TryGetDisplayCompilationResult(exp, typeInfoForCompilation.TypeToken, typeInfoForCompilation.Module.MetadataAssembly.Id.Mvid, identities, out var result);
					return result;
				},
				(identities, result) =>
				{
					myCache.AddDisplayCompilationResult(exp, typeInfoForCompilation.TypeToken, typeInfoForCompilation.Module.MetadataAssembly.Id.Mvid, identities, result);
				});
		}
		
		/// <summary>
		/// Starts from the narrow reference set and loops. A CS0433 error prunes ambiguous
		/// references, which can repeat only while each pass removes some. Any other first error,
		/// or the first thrown exception, switches once to all references. After that, errors
		/// return a FailedResult and exceptions propagate.
		/// </summary>
		private ICompilationResult DoCompileExpression(IStackFrame frame, IEvaluationOptions options, Func<CSharpCompilation, DiagnosticBag, CompileResult> compileResultProvider, 
			Func<HashSet<AssemblyIdentity>, ICompilationResult> checkCache = null,
			Action<HashSet<AssemblyIdentity>, ICompilationResult> addToCache = null)
		{
			var prepareRefsIsAlreadyChangedWithAll = false;
			var references = PrepareReferences(frame, options, false).ToIReadOnlyList();
			while (true)
			{
				try
				{
					HashSet<AssemblyIdentity> assemblyIdentitySet = null;
					if (options.AllowCachingCompilationResult)
					{
						// Because of the null-conditional call, the identity set is built only
						// when checkCache is present. The key follows the current references, so
						// after widening the cache is consulted again.
						var checkResult = checkCache?.Invoke(assemblyIdentitySet = new HashSet<AssemblyIdentity>(references.Select(x => x.Identity)));
						if (checkResult != null)
						{
							return checkResult;
						}
					}
					
					// A fresh pooled bag per attempt keeps diagnostics from earlier reference sets
					// out of this one.
					var diagnosticBag = DiagnosticBag.GetInstance();
					var compilation = GetCompilation(references.Select(x => x.Reference));
					var compileResult = compileResultProvider(compilation, diagnosticBag);

					if (diagnosticBag.HasAnyErrors())
					{
						// Only the first error-severity diagnostic decides whether to retry and
						// which message to return.
						var diagnostic = diagnosticBag.ToReadOnlyAndFree().First(x => x.Severity == DiagnosticSeverity.Error);
						var missingReferences = EvaluationContext.GetMissingAssemblyIdentitiesHelper((ErrorCode) diagnostic.Code, diagnostic.Arguments, LinqLibraryAssemblyIdentity);
						// Pruning loops without using up the single switch to all references.
						if (TryFixAmbiguousReferences(frame, diagnostic, ref references))
						{
							continue;
						}
						// Widening happens at most once; the flag also disables the exception
						// filter below.
						if (!prepareRefsIsAlreadyChangedWithAll)
						{
							prepareRefsIsAlreadyChangedWithAll = true;
							references = PrepareReferences(frame, options, true).ToIReadOnlyList();
							continue;
						}
						myLogger.Trace("Compilation errors: {0}", diagnosticBag);

						// A default array from the missing-assembly helper is replaced with an
						// empty one.
						var failedResult = new FailedResult(diagnostic.GetMessage(), missingReferences.IsDefault ? ImmutableArray<AssemblyIdentity>.Empty : missingReferences);
						if (options.AllowCachingCompilationResult)
						{
							addToCache?.Invoke(assemblyIdentitySet, failedResult);
						}
						return failedResult;
					}
					
					// Null format specifiers become an empty list.
					var successResult = new SuccessResult(compileResult.Assembly, compileResult.MethodName, compileResult.TypeName, compileResult.FormatSpecifiers ?? EmptyList<string>.Instance);
					if (options.AllowCachingCompilationResult)
					{
						addToCache?.Invoke(assemblyIdentitySet, successResult);
					}
					return successResult;
				}
				catch when(!prepareRefsIsAlreadyChangedWithAll)
				{
					prepareRefsIsAlreadyChangedWithAll = true;
					references = PrepareReferences(frame, options, true).ToIReadOnlyList();
				}
			}
		}

		/// <summary>
		/// Handles CS0433, where one type name resolves in several assemblies. The current assembly
		/// is always kept, and references not named in the error are kept. A named reference that
		/// is also static is kept only when the current assembly is not among those named. For
		/// example, if A and B are named and A is static, B is removed; if the current assembly C
		/// and D are named, D is removed.
		/// </summary>
		private bool TryFixAmbiguousReferences(IStackFrame frame, [NotNull] Diagnostic diagnostic, [NotNull] ref IReadOnlyList<MetadataReferenceForRoslyn> references)
		{
			if (diagnostic.Id == @"CS0433")
			{
				var ambiguousReferences = diagnostic.Arguments.OfType<PEAssemblySymbol>().Select(x => x.Identity).ToArray();
				if (ambiguousReferences.IsNullOrEmpty())
				{
					return false;
				}

				// Static identities are compared with the assembly identity comparer; with none
				// available, nothing is pruned.
				var staticIdentities = myReferencesProvider
					.GetStaticReferences(frame, out var currentAssemblyReference)
					.SelectNotNull(x => x.Identity)
					.ToJetHashSet(AssemblyIdentityEqualityComparer.Instance);

				if (staticIdentities.IsNullOrEmpty())
				{
					return false;
				}

				var currentAssemblyIdentity = currentAssemblyReference.Identity;

				var shouldNotFilterAllAmbiguous = !ambiguousReferences.Contains(currentAssemblyIdentity);

				var fixedRefs = references.
					Where(candidate => 
						candidate.Identity == currentAssemblyIdentity || 
						!ambiguousReferences.Contains(candidate.Identity) ||
						(shouldNotFilterAllAmbiguous && staticIdentities.Contains(candidate.Identity)))
					.ToArray();
				// True is returned only when the list shrank, which bounds how often the caller
				// can loop on pruning.
				if (fixedRefs.Length != references.Count)
				{
					references = fixedRefs;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Deduplicates the frame's references by identity and drops empty ones; that full list is
		/// the result when all is true. Otherwise the result is the static references plus the
		/// current assembly, a core library if one is missing, and any full-list references
		/// matching the extra assembly infos. The full list is a lazy query and is enumerated again
		/// at each use.
		/// </summary>
		private IEnumerable<MetadataReferenceForRoslyn> PrepareReferences(IStackFrame frame, IEvaluationOptions options, bool all, bool forDfa = false)
		{
			var references = myReferencesProvider.GetReferences(frame)
				.Distinct(x => x.Identity)
				.Where(x => !x.IsEmpty);
			if (all)
			{
				return references;
			}

			var staticReferences = myReferencesProvider.GetStaticReferences(frame, out var currentAssemblyReference)
				.Union(currentAssemblyReference)
				.ToList();
			// Runs after staticReferences exists, because the local functions add to that list.
			AddCoreLibrary();

			var extraAssemblyInfos = options.ExtraAssemblyInfos;
			if (extraAssemblyInfos == null || extraAssemblyInfos.Count == 0)
			{
				return staticReferences;
			}

			// Identities are built from the extra assembly name infos. A missing public key gives
			// a default array and hasPublicKey false, and the set uses the identity comparer.
			var set = extraAssemblyInfos
				.Select(x => x.AssemblyNameInfo)
				.Select(x =>
				{
					var name = x.Name;
					var version = x.Version;
					var culture = x.Culture;
					var publicKey = x.GetPublicKey();
					var publicKeyArray = publicKey is null
						? default(ImmutableArray<byte>)
						: publicKey.ToImmutableArray();
					return new AssemblyIdentity(name, version, culture, publicKeyArray, hasPublicKey: !publicKeyArray.IsDefaultOrEmpty, isRetargetable: x.IsRetargetable);
				})
				.ToJetHashSet(AssemblyIdentityEqualityComparer.Instance);
			// Extras are matched against the full reference list and then merged with the static
			// references.
			return references.Where(x => set.Contains(x.Identity)).Union(staticReferences);

			// Does nothing when a static reference is already mscorlib or System.Private.CoreLib.
			// Otherwise only System.Private.CoreLib is looked up in the full list and added.
			void AddCoreLibrary()
			{
				// For DFA, the full list's netstandard and System.Runtime references are added
				// before the core library check.
				if (forDfa)
				{
					AddNetStandard();
					AddSystemRuntime();
				}

				if (staticReferences.Any(x => x.Identity?.Name == "mscorlib" || x.Identity?.Name == "System.Private.CoreLib"))
				{
					return;
				}

				var coreLibrary = references.FirstOrDefault(x => x.Identity?.Name == "System.Private.CoreLib");
				if (coreLibrary == null)
				{
					myLogger.Trace("System.Private.CoreLib is not found.");
					return;
				}
				staticReferences.Add(coreLibrary);
			}

			void AddNetStandard()
			{
				if (!staticReferences.All(x => x.Identity?.Name == "netstandard"))
				{
					var netStandard = references.SingleOrDefault(x => x.Identity?.Name == "netstandard");
					if (netStandard != null)
					{
						staticReferences.Add(netStandard);
					}
				}
			}

			void AddSystemRuntime()
			{
				if (!staticReferences.All(x => x.Identity?.Name == "System.Runtime"))
				{
					var systemRuntime = references.SingleOrDefault(x => x.Identity?.Name == "System.Runtime");
					if (systemRuntime != null)
					{
						staticReferences.Add(systemRuntime);
					}
				}
			}
		}

		/// <summary>
		/// Creates the compilation and then, for each referenced assembly name as Roslyn resolved
		/// it, writes an IgnoresAccessChecksTo attribute line with a verbatim string. References to
		/// mscorlib and App give two lines. The names are read before the intrinsics reference is
		/// added, so that assembly gets no attribute.
		/// </summary>
		private CSharpCompilation GetCompilation(IEnumerable<PortableExecutableReference> metadataReferencesForRoslyn)
		{
			LogReferences();
			var compilation = CSharpCompilation.Create("___GeneratedEvaluationAssembly___RoslynExpressionCompiler", new[] { IgnoresAccessChecks }, metadataReferencesForRoslyn, myCompilationOptions);
			var attributesText = new StringBuilder("using System.Runtime.CompilerServices;\n");
			foreach (var assemblyName in compilation.ReferencedAssemblyNames.Select(x => x.Name))
			{
				attributesText.Append("[assembly: IgnoresAccessChecksTo(@\"");
				attributesText.Append(assemblyName);
				attributesText.Append("\")]\n");
			}

			// Built from the references of the first call only; later calls reuse it.
			var intrinsicsReference = GetOrCreateIntrinsicsAssembly(metadataReferencesForRoslyn).GetReference();
			compilation = compilation.AddReferences(intrinsicsReference);
			var attributesTree = ParseSyntaxTree(attributesText.ToString());
			return compilation.AddSyntaxTrees(attributesTree);

			void LogReferences()
			{
				if (!myLogger.IsTraceEnabled())
				{
					return;
				}

				var builder = new StringBuilder("Roslyn references:\n");
				foreach (var reference in metadataReferencesForRoslyn)
				{
					builder.AppendLine("\t" + reference.Display);
				}
				builder.AppendLine();
				myLogger.Trace(builder.ToString());
			}
		}

		private static SyntaxTree ParseSyntaxTree(string text)
		{
			return SyntaxFactory.ParseSyntaxTree(text, ourCSharpParseOptions);
		}

		/// <summary>
		/// Compiles the Intrinsics tree to memory. On failure it throws and caches nothing, so the
		/// next call tries again. The stream is rewound before the metadata reads it, and the
		/// metadata is disposed with the compiler's lifetime.
		/// </summary>
		private AssemblyMetadata GetOrCreateIntrinsicsAssembly(IEnumerable<MetadataReference> references)
		{
			if (myIntrinsicsAssembly != null)
			{
				return myIntrinsicsAssembly;
			}

			var compilation = CSharpCompilation.Create("intrinsicsRuntimeAssembly", new[] { Intrinsics }, references, myCompilationOptions);
			var peStream = new MemoryStream();
			if (!compilation.Emit(peStream).Success)
			{
				throw new Exception("Roslyn Intrinsics compilation error");
			}

			peStream.Position = 0;
			return myIntrinsicsAssembly = LifetimeUtil.WithLifetime(AssemblyMetadata.CreateFromStream(peStream, false), myLifetime);
		}

		public const string DebuggerStateMachineClassName = "___GeneratedEvaluationAssembly___ClassInspect";

		/// <summary>
		/// Parse options carry the project's preprocessor symbols, so #if blocks resolve as in the
		/// build. The current file's tree goes first, because CompileClassWithRetrying treats index
		/// 0 as the current file.
		/// </summary>
		public byte[] CompileClass(MethodSpecification currentMethod, IStackFrame frame, IEvaluationOptions options, TypeRepresentationInfoForDFA typeRepresentationInfoForDfa, int execColumn, DfaCollectedAssembliesResult references, Lifetime lifetime, Action pump, out MemoryStream pdbStream, out Location remappedCurrentPoint)
		{
			var trees = new List<SyntaxTree>();
			var preprocessorSymbols = typeRepresentationInfoForDfa.PreprocessorSymbols;
			var cSharpParseOptions = ourCSharpParseOptions.WithPreprocessorSymbols(preprocessorSymbols);
			trees.Add(SyntaxFactory.ParseSyntaxTree(typeRepresentationInfoForDfa.PreparedCurrentFileClassInfo, cSharpParseOptions));
			trees.AddRange(typeRepresentationInfoForDfa.PreparedOtherClassInfo.Select(otherInfo => SyntaxFactory.ParseSyntaxTree(otherInfo, cSharpParseOptions)));

			return CompileClassWithRetrying(frame, options, trees, currentMethod.Method, references, lifetime, pump, typeRepresentationInfoForDfa, out pdbStream, out remappedCurrentPoint);
		}

		/// <summary>
		/// Same as the expression flags without IgnoreAccessibility; DFA compilations instead
		/// exempt only named assemblies through WithIgnoreAccessibilityOptions.
		/// </summary>
		private static BinderFlags DfaBinderFlags => BinderFlags.SuppressObsoleteChecks | BinderFlags.UnsafeRegion | BinderFlags.UncheckedRegion | BinderFlags.AllowAwaitInUnsafeContext | BinderFlags.IgnoreCorLibraryDuplicatedTypes;

		/// <summary>
		/// Derives DFA options from the shared ones: Debug optimization, unsafe code allowed, and
		/// access exemptions only for the listed assemblies. Top-level statements need an
		/// executable output kind, hence ConsoleApplication.
		/// </summary>
		private CSharpCompilation GetCompilationForDfa(IEnumerable<PortableExecutableReference> metadataReferencesForRoslyn, ICollection<string> ignoreInternalAccessToAssemblies = null, bool isTopLevelStatementsCompilation = false)
		{
			LogReferences();
			var options = myCompilationOptions.WithOptimizationLevel(OptimizationLevel.Debug).WithTopLevelBinderFlags(DfaBinderFlags).WithAllowUnsafe(true);
			if (ignoreInternalAccessToAssemblies is not null)
			{
				options = (CSharpCompilationOptions)options.WithIgnoreAccessibilityOptions(ignoreInternalAccessToAssemblies.ToImmutableArray(), DFAAssemblyName);
			}
			if (isTopLevelStatementsCompilation)
			{
				options = options.WithOutputKind(OutputKind.ConsoleApplication);	
			}
			return CSharpCompilation.Create(DFAAssemblyName, new[] { IgnoresAccessChecks }, metadataReferencesForRoslyn, options);

			void LogReferences()
			{
				if (!myLogger.IsTraceEnabled())
				{
					return;
				}

				var builder = new StringBuilder("Roslyn references:\n");
				foreach (var reference in metadataReferencesForRoslyn)
				{
					builder.AppendLine("\t" + reference.Display);
				}
				builder.AppendLine();
				myLogger.Trace(builder.ToString());
			}
		}

		/// <summary>
		/// Finds the current method's assembly among allAssemblies by simple name, then looks for
		/// the requested assembly file in that file's directory. First throws when no name matches,
		/// a null file path throws, and a missing file gives null.
		/// </summary>
		[CanBeNull]
		private static PortableExecutableReference FindNotYetLoadedReference(AssemblyNameInfo assemblyName, IMetadataMethod currentMethod, ICollection<MetadataReferenceForRoslyn> allAssemblies)
		{
			var currentAssemblyPath = allAssemblies.First(x => x.Identity?.Name == currentMethod.Assembly?.AssemblyName?.Name).Reference?.FilePath ?? throw new NullReferenceException();
			var assemblyFile = FileSystemPath.TryParse(currentAssemblyPath).Directory.FindAssemblyFile(assemblyName, false);
			if (assemblyFile != null)
			{
				return MetadataReference.CreateFromFile(assemblyFile.FullPath);
			}
			return null;
		}

		/// <summary>
		/// Emits a one-method helper assembly whose AsOriginal&lt;T&gt; is declared to return the
		/// current type; for typefqn N.C the method reads internal static N.C AsOriginal&lt;T&gt;(T
		/// item). Access checks into the current assembly are lifted, so internal types can appear
		/// there. A failed emit logs the code and throws.
		/// </summary>
		private PortableExecutableReference CompileDFAHelperAssembly(string typefqn, ICollection<PortableExecutableReference> references, string currentAssemblyName)
		{
			var code = $@"
				namespace {DFAHelperNamespace}
				{{
					public static class {DFAHelperClass} 
					{{
						internal static {typefqn} {DFAHelper_AsOriginal}<T>(T item) => throw null;
					}}
				}}
			";
			var options = myCompilationOptions.WithTopLevelBinderFlags(DfaBinderFlags).WithIgnoreAccessibilityOptions(ImmutableArray<string>.Empty.Add(currentAssemblyName), DFAHelperAssemblyName);
			var compilation = CSharpCompilation.Create(DFAHelperAssemblyName, new[] { ParseSyntaxTree(code) }, references, (CSharpCompilationOptions)options);
			var peStream = new MemoryStream();
			var emitResult = compilation.Emit(peStream);
			CSharpExpressionCompilerUtils.LogCompilationResult(emitResult, myLogger, "DFA Helper compilation");
			if (!emitResult.Success)
			{
				myLogger.WhenTrace()?.Log("Code of DFA Helper: " + code);
				throw new InvalidOperationException("Exception on DFA helper assembly compilation");
			}
			peStream.Seek(0, SeekOrigin.Begin);
			return MetadataReference.CreateFromStream(peStream);
		}

		/// <summary>
		/// Gathers all references plus assemblies the DFA collected but that are not loaded, read
		/// from disk, then emits. On failure, trees with rewritable binding errors are replaced and
		/// a second emit runs. If that emit also fails, or nothing was rewritten, an
		/// InvalidOperationException is thrown.
		/// </summary>
		private byte[] CompileClassWithRetrying(IStackFrame frame, IEvaluationOptions options, IList<SyntaxTree> trees, IMetadataMethod currentMethod, DfaCollectedAssembliesResult referencesFromMetadata, Lifetime lifetime, Action pump, TypeRepresentationInfoForDFA infoForDfa, out MemoryStream pdbStream, out Location changedLocation)
		{
			changedLocation = null;
			var cancellationToken = lifetime.ToCancellationToken();
			
			var references = PrepareReferences(frame, options, true, forDfa: true).ToList();
			var currentAssemblyName = currentMethod?.Assembly?.AssemblyName?.Name ?? throw new NullReferenceException("Not null assembly name is expected here");

			var allReferences = references.Select(x => x.Reference).ToList();
			// Hands control to the caller's callback between the long-running stages.
			pump();
			foreach (var metadataAssembly in referencesFromMetadata.Assemblies)
			{
				// Matches by simple name only, so an assembly loaded in another version counts as
				// present and is not read from disk.
				if (!references.Any(x => x.Identity?.Name == metadataAssembly?.AssemblyName?.Name))
				{
					var notLoadedReference = FindNotYetLoadedReference(metadataAssembly.AssemblyName, currentMethod, references);
					if (notLoadedReference == null)
					{
						myLogger.Warn("Can't read file on the disk");
						continue;
					}
					allReferences.Add(notLoadedReference);
				}
			}
			foreach (var assemblyNameInfo in referencesFromMetadata.AssemblyNameInfo)
			{
				if (!references.Any(x => x.Identity?.Name == assemblyNameInfo.Name))
				{
					var notLoadedReference = FindNotYetLoadedReference(assemblyNameInfo, currentMethod, references);
					if (notLoadedReference == null)
					{
						myLogger.Warn("Can't read file on the disk");
						continue;
					}
					allReferences.Add(notLoadedReference);
				}
			}

			// The PDB stream from this emit is replaced by the second emit if one runs.
			var emitResult = EmitDfaAssembly(out var peStream, out pdbStream, false);
			CSharpExpressionCompilerUtils.LogCompilationResult(emitResult, myLogger, "First DFA compilation");
			if (emitResult.Success)
			{
				peStream.Seek(0, SeekOrigin.Begin);

				return peStream.ToArray();
			}
			pump();
			var changedSomething = false;

			// Only four error kinds are treated as rewritable: single or dotted type name not
			// found, no implicit conversion, and bad argument type. Trees with none of these are
			// left unchanged.
			var diags = emitResult.Diagnostics.Where(x => x.Code is (int) ErrorCode.ERR_SingleTypeNameNotFound or (int) ErrorCode.ERR_DottedTypeNameNotFoundInNS or (int) ErrorCode.ERR_NoImplicitConv or (int) ErrorCode.ERR_BadArgType).ToArray();

			var loadDFAHelperAssembly = false;
			var addAsMethodToTracker = false;
			// loadDFAHelperAssembly and addAsMethodToTracker gather the needs of every fixed tree for the second compilation.
			foreach ((SyntaxTree sourceTree, IEnumerable<Diagnostic> treeDiagnostics) in diags.GroupBy(x => x.Location.SourceTree))
			{
				var canBeFixed = CompilationFixer.TryFix(treeDiagnostics.ToArray(), infoForDfa, out var fixedNode, out var needToLoadDFAHelperAssembly, out var needToAddAsMethodInTracker);
				loadDFAHelperAssembly |= needToLoadDFAHelperAssembly;
				addAsMethodToTracker |= needToAddAsMethodInTracker;
				myLogger.WhenTrace()?.Log($"We encountered some exceptions that can be fixed after syntax tree rewriting. Can we anything after rewriting? {(canBeFixed ? "Yes" : "No")}!");

				if (canBeFixed)
				{
					var index = trees.IndexOf(sourceTree);
					trees.Remove(sourceTree);
					// Keeps the original parse options, so the preprocessor symbols still apply to
					// the rewritten tree.
					var fixedTree = SyntaxFactory.SyntaxTree(fixedNode, sourceTree?.Options.NotNull());
					if (index == 0)
					{
						// The rewritten current file must hold exactly one node annotated
						// "currentNode"; Single throws otherwise. Its location is returned to the
						// caller.
						changedLocation = fixedTree.GetRoot().GetAnnotatedNodesAndTokens("currentNode").Single().GetLocation();
					}
					// Reinserted at the same index, so index 0 stays the current file.
					trees.Insert(index, fixedTree);
					
					changedSomething = true;
				}
			}

			pump();
			if (changedSomething)
			{
				// The helper assembly is compiled against allReferences and then added to it.
				// EmitDfaAssembly reads allReferences when it runs, so the second emit sees the
				// helper.
				if (loadDFAHelperAssembly)
				{
					myLogger.WhenTrace()?.Log("We are going to add DFAHelper assembly into compilation");
					var currentTypeFqn = GetCurrentFileCSharpFqn();
					var peReferenceForHelperAssembly = CompileDFAHelperAssembly(currentTypeFqn, allReferences, currentAssemblyName);
					allReferences.Add(peReferenceForHelperAssembly);
				}

				emitResult = EmitDfaAssembly(out var peStream1, out pdbStream, addAsMethodToTracker);
				CSharpExpressionCompilerUtils.LogCompilationResult(emitResult, myLogger, "Second DFA compilation");
				if (emitResult.Success)
				{
					peStream1.Seek(0, SeekOrigin.Begin);

					return peStream1.ToArray();
				}
			}

			throw new InvalidOperationException("Exception on compilation");

			// Both streams are disposed with the given lifetime. Each call copies the trees,
			// appends a fresh tracker tree and builds a new compilation. Access-check exemptions
			// go to the helper assembly, the current assembly and the InternalsVisibleTo
			// assemblies, in that order.
			EmitResult EmitDfaAssembly(out MemoryStream peStream, out MemoryStream pdbStream, bool addTrackerWithAsMethod = false)
			{
				peStream = LifetimeUtil.WithLifetime(new MemoryStream(), lifetime);
				pdbStream = LifetimeUtil.WithLifetime(new MemoryStream(), lifetime);
				
				var ts = trees.ToList();
				// LastNodeId sets how many indexed method groups the tracker receives.
				var trackerNodeCount = infoForDfa.LastNodeId;
				ts.Add(addTrackerWithAsMethod ? ParseSyntaxTree(GetTrackerText(trackerNodeCount, GetCurrentFileCSharpFqn())) : ParseSyntaxTree(GetTrackerText(trackerNodeCount, null)));

				var ignorableAssemblies = infoForDfa.InternalsVisibleToAssemblies.Prepend(currentAssemblyName).Prepend(DFAHelperAssemblyName).ToArray();
				var compilation = GetCompilationForDfa(allReferences, ignorableAssemblies, infoForDfa.IsTopLevelStatement);
				return compilation
					.AddSyntaxTrees(ts)
					.Emit(peStream, pdbStream, cancellationToken: cancellationToken);
			}

			// Formats the declaring type with full namespaces and without keyword aliases, such as
			// System.Int32 instead of int.
			string GetCurrentFileCSharpFqn()
			{
				return currentMethod.DeclaringType.ToClassType().ToLite().FormatCSharp(new TypeFormattingOptions()
				{
					UseTypeAliases = false,
					FullyQualifiedNames = true
				});
			}
		}

		/// <summary>
		/// Writes eight stub methods for one index, each returning true, with names ending in
		/// _index, for example AddFalseHint_2 for index 2.
		/// </summary>
		private void AddMethodsWithIndexes(int index, StringBuilder sb)
		{
			sb.AppendLine($"public static bool {Tracker_GrayOutAddAssumption}_{index}(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => true;");
			sb.AppendLine($"public static bool {Tracker_GrayOutDropAssumption}_{index}(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => true;");
			sb.AppendLine($"public static bool {Tracker_AddFalseHint}_{index}(int[] nodeIds, int l, int c) => true;");
			sb.AppendLine($"public static bool {Tracker_DropFalseHintAddTrueHint}_{index}(int[] nodeIds, int l, int c) => true;");
			sb.AppendLine($"public static bool {Tracker_AddLoopNotEnteredAssumption}_{index}(int[] nodeIds, int loopNodeId, int sl, int sc, int el, int ec) => true;");
			sb.AppendLine($"public static bool {Tracker_DropLoopNotEnteredAssumption}_{index}(int[] nodeIds, int loopNodeId, int sl, int sc, int el, int ec) => true;");
			sb.AppendLine($"public static bool {Tracker_AddGrayOutRestOfLoopAssumption}_{index}(int[] nodeIds, int loopNodeId, int sl, int sc, int el, int ec) => true;");
			sb.AppendLine($"public static bool {Tracker_DropGrayOutRestOfLoopAssumption}_{index}(int[] nodeIds, int loopNodeId, int sl, int sc, int el, int ec) => true;");
		}

		/// <summary>
		/// Produces the full tracker class. For lastNodeId n it adds indexed groups 0 to n-1, so 8n
		/// extra methods, and none when n is zero or less. It adds As&lt;T&gt; only when a type
		/// name is given, then closes the brace that Tracker leaves open.
		/// </summary>
		public string GetTrackerText(int lastNodeId, string currentTypeFQN = null)
		{
			var sb = new StringBuilder();
			sb.Append(Tracker);
			for (var index = 0; index < lastNodeId; index++)
			{
				AddMethodsWithIndexes(index, sb);
			}
			if (currentTypeFQN != null)
			{
				sb.AppendLine("public static " + currentTypeFQN + " As<T>(T t) => throw null;");
			}
			sb.Append("}");
			return sb.ToString();
		}

		/// <summary>
		/// Uses all references and a full expression compilation, intrinsics included, then
		/// resolves the method symbol by module MVID and method token.
		/// </summary>
		private PEMethodSymbol GetPeMethodSymbol(IStackFrame frame, MethodInfoForCompilation methodInfo, IEvaluationOptions options)
		{
			var references = PrepareReferences(frame, options, true).Select(x => x.Reference).ToArray();

			var compilation = GetCompilation(references);

			var methodModuleVersionId = methodInfo.Module.MetadataAssembly.Id.Mvid;
			var methodHandle = (MethodDefinitionHandle) MetadataTokens.Handle(methodInfo.MethodToken);
			return compilation.GetSourceMethod(methodModuleVersionId, methodHandle);
		}

		/// <summary>
		/// Collects type parameter names of the containing type, including those of enclosing types
		/// as GetAllTypeParameters returns them, and separately the method's own type parameters.
		/// </summary>
		public TypeArguments GetTypeArguments(IStackFrame frame, MethodInfoForCompilation methodInfo, IEvaluationOptions options)
		{
			var peMethodSymbol = GetPeMethodSymbol(frame, methodInfo, options);
			var typeArguments = peMethodSymbol.ContainingType.GetAllTypeParameters().Select(x => x.Name).ToArray();
			var methodArguments = peMethodSymbol.TypeParameters.Select(x => x.Name).ToArray();
			return new TypeArguments(typeArguments, methodArguments);
		}
	}
}
