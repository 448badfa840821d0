// Stand-in for the compiler's expression-evaluator layer (Microsoft.CodeAnalysis.ExpressionEvaluator,
// Microsoft.CodeAnalysis.CSharp.ExpressionEvaluator). An expression is compiled into a static method
// of a generated class whose parameters are the frame's this and arguments; the frame's locals in
// scope are bound by name and the emitted method reads them with ldloc from the frame's own local
// slots, as the debugger's evaluation contract wants (the method's locals start with the frame's).
// The frame's method is read with Mono.Cecil from the referenced module's file; the compiling is
// done by the public C# compiler.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis.CSharp.Symbols;
using Microsoft.CodeAnalysis.CSharp.Symbols.Metadata.PE;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Debugging;
using Microsoft.CodeAnalysis.ExpressionEvaluator;
using Microsoft.CodeAnalysis.PooledObjects;
using Microsoft.DiaSymReader;
using Microsoft.VisualStudio.Debugger.Clr;
using Microsoft.VisualStudio.Debugger.Evaluation;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;
using TypeDefinition = Mono.Cecil.TypeDefinition;
using MethodDefinition = Mono.Cecil.MethodDefinition;
using ModuleDefinition = Mono.Cecil.ModuleDefinition;
using TypeReference = Mono.Cecil.TypeReference;
using GenericParameter = Mono.Cecil.GenericParameter;
using ImportTargetKind = Microsoft.CodeAnalysis.Debugging.ImportTargetKind;

namespace Microsoft.CodeAnalysis.ExpressionEvaluator
{

  public readonly struct ILSpan
  {
    public static readonly ILSpan MaxValue = new ILSpan(0, uint.MaxValue);

    public ILSpan(uint start, uint end)
    {
      StartOffset = start;
      EndOffsetExclusive = end;
    }

    public uint StartOffset { get; }
    public uint EndOffsetExclusive { get; }
    public bool Contains(int offset) => offset >= StartOffset && offset < EndOffsetExclusive;
  }
  /// <summary>
  /// This stub keeps no fields, unlike Roslyn's ResultProperties, which carries the result's flags,
  /// category and access details; CompileExpression here always hands back the default value.
  /// </summary>
  public readonly struct ResultProperties { }

  public class CompilationTestData { }

  public class CompileResult
  {
    public CompileResult(byte[] assembly, string typeName, string methodName, ReadOnlyCollection<string> formatSpecifiers)
    {
      Assembly = assembly;
      TypeName = typeName;
      MethodName = methodName;
      FormatSpecifiers = formatSpecifiers;
    }

    public byte[] Assembly { get; }
    public string TypeName { get; }
    public string MethodName { get; }
    public ReadOnlyCollection<string> FormatSpecifiers { get; }
  }

  public class Alias
  {
    /// <summary>
    /// Only the name and the type are kept: the kind, full name and custom type info that Roslyn's
    /// Alias exposes are dropped in this stub.
    /// </summary>
    public Alias(DkmClrAliasKind kind, string name, string fullName, string type, Guid customTypeInfoId, ReadOnlyCollection<byte> customTypeInfo)
    {
      Name = name;
      Type = type;
    }

    public string Name { get; }
    /// <summary>Assembly-qualified name of the alias's type.</summary>
    public string Type { get; }
  }

  public class ImportRecord
  {
    /// <summary>
    /// targetType, targetAssembly and targetAssemblyAlias are ignored here, whereas Roslyn's
    /// ImportRecord keeps them as properties; this stub uses only namespace imports given by name.
    /// </summary>
    public ImportRecord(ImportTargetKind targetKind, string alias = null, ITypeSymbol targetType = null, string targetString = null,
      IAssemblySymbol targetAssembly = null, string targetAssemblyAlias = null)
    {
      TargetKind = targetKind;
      Alias = alias;
      TargetString = targetString;
    }

    public ImportTargetKind TargetKind { get; }
    public string Alias { get; }
    public string TargetString { get; }
  }

  public class ExternAliasRecord { }

  public readonly struct HoistedLocalScopeRecord
  {
    /// <summary>
    /// Both arguments are ignored in this stub, while Roslyn's record keeps the hoisted scope's
    /// start offset and length.
    /// </summary>
    public HoistedLocalScopeRecord(int startOffset, int length) { }
  }

  public class MethodDebugInfo<TTypeSymbol, TLocalSymbol> where TTypeSymbol : class where TLocalSymbol : class
  {
    /// <summary>
    /// Only the import groups and the local names are kept; Roslyn's MethodDebugInfo also exposes
    /// the hoisted local scopes, extern aliases, default namespace, local constants and reuse span.
    /// </summary>
    public MethodDebugInfo(ImmutableArray<HoistedLocalScopeRecord> hoistedLocalScopeRecords, ImmutableArray<ImmutableArray<ImportRecord>> importRecordGroups,
      ImmutableArray<ExternAliasRecord> externAliasRecords, object dynamicLocalMap, object tupleLocalMap, string defaultNamespaceName,
      ImmutableArray<string> localVariableNames, ImmutableArray<TLocalSymbol> localConstants, ILSpan reuseSpan, object currentSourceMethod)
    {
      ImportRecordGroups = importRecordGroups;
      LocalVariableNames = localVariableNames;
    }

    public ImmutableArray<ImmutableArray<ImportRecord>> ImportRecordGroups { get; }
    /// <summary>Names of the locals in scope by slot; null where a slot has no name in scope.</summary>
    public ImmutableArray<string> LocalVariableNames { get; }
  }

  public static class MethodContextReuseConstraints
  {
    /// <summary>The part of the initial span, around the offset, that no scope boundary crosses.</summary>
    public static ILSpan CalculateReuseSpan(int ilOffset, ILSpan initialSpan, IEnumerable<ILSpan> scopes)
    {
      uint start = initialSpan.StartOffset, end = initialSpan.EndOffsetExclusive;
      foreach (var scope in scopes)
      {
        if (scope.Contains(ilOffset))
        {
          start = Math.Max(start, scope.StartOffset);
          end = Math.Min(end, scope.EndOffsetExclusive);
        }
        else if (scope.EndOffsetExclusive <= ilOffset) start = Math.Max(start, scope.EndOffsetExclusive);
        else end = Math.Min(end, scope.StartOffset);
      }
      return new ILSpan(start, end);
    }
  }

  public static class PdbHelpers
  {
    /// <summary>Fills all scopes of the method and those containing the offset, outermost first.</summary>
    public static void GetAllScopes(ISymUnmanagedMethod method, ArrayBuilder<ISymUnmanagedScope> allScopes,
      ArrayBuilder<ISymUnmanagedScope> containingScopes, int offset, bool isScopeEndInclusive)
    {
      method.GetRootScope(out var root);
      if (root != null) Walk(root);

      void Walk(ISymUnmanagedScope scope)
      {
        allScopes.Add(scope);
        scope.GetStartOffset(out var start);
        scope.GetEndOffset(out var end);
        if (offset >= start && (isScopeEndInclusive ? offset <= end : offset < end)) containingScopes.Add(scope);
        scope.GetChildren(0, out var count, null);
        var children = new ISymUnmanagedScope[count];
        scope.GetChildren(count, out count, children);
        foreach (var child in children) Walk(child);
      }
    }
  }

  public static class SymUnmanagedScopeEx
  {
    /// <summary>Local names by slot of the locals these scopes declare; inner scopes win.</summary>
    public static ImmutableArray<string> GetLocalNames(this ArrayBuilder<ISymUnmanagedScope> scopes)
    {
      var names = new Dictionary<int, string>();
      foreach (var scope in scopes)
      {
        scope.GetLocals(0, out var count, null);
        var locals = new ISymUnmanagedVariable[count];
        scope.GetLocals(count, out count, locals);
        foreach (var local in locals)
        {
          local.GetAddressField1(out var slot);
          local.GetName(0, out var length, null);
          var buffer = new char[length];
          local.GetName(length, out length, buffer);
          names[slot] = new string(buffer, 0, Math.Max(0, length - 1));
        }
      }
      return names.Count == 0 ? ImmutableArray<string>.Empty : Enumerable.Range(0, names.Keys.Max() + 1).Select(i => names.TryGetValue(i, out var n) ? n : null).ToImmutableArray();
    }
  }

  public abstract class EvaluationContextBase
  {
    public abstract CompileResult CompileExpression(string expr, DkmEvaluationFlags compilationFlags, ImmutableArray<Alias> aliases,
      ImmutableArray<string> additionalImports, DiagnosticBag diagnostics, out ResultProperties resultProperties, CompilationTestData testData);

    public CompileResult CompileExpression(string expr, DkmEvaluationFlags compilationFlags, ImmutableArray<Alias> aliases,
      DiagnosticBag diagnostics, out ResultProperties resultProperties, CompilationTestData testData) =>
      CompileExpression(expr, compilationFlags, aliases, ImmutableArray<string>.Empty, diagnostics, out resultProperties, testData);
  }
}

namespace Microsoft.CodeAnalysis.CSharp.ExpressionEvaluator
{
  /// <summary>Given to the debug info callback; symbols are looked up by the callback's own means.</summary>
  public class CSharpEESymbolProvider { }

  public static class CompilationExtensions
  {
    public static PEModuleSymbol GetModule(this CSharpCompilation compilation, Guid mvid) =>
      new PEModuleSymbol(FindReference(compilation, mvid));

    internal static PortableExecutableReference FindReference(CSharpCompilation compilation, Guid mvid) =>
      compilation.References.OfType<PortableExecutableReference>().FirstOrDefault(r => r.GetModuleVersionId() == mvid)
      ?? throw new ArgumentException($"No reference has module version id {mvid}");

    public static PEMethodSymbol GetSourceMethod(this CSharpCompilation compilation, Guid mvid, MethodDefinitionHandle handle)
    {
      var token = MetadataTokens.GetToken(handle);
      var assembly = (IAssemblySymbol) compilation.GetAssemblyOrModuleSymbol(FindReference(compilation, mvid));
      var method = AllTypes(assembly.GlobalNamespace).SelectMany(t => t.GetMembers()).OfType<IMethodSymbol>().FirstOrDefault(m => m.MetadataToken == token);
      return new PEMethodSymbol(method ?? throw new ArgumentException($"No method 0x{token:X8} in {assembly.Name}"));
    }

    private static IEnumerable<INamedTypeSymbol> AllTypes(INamespaceSymbol ns) =>
      ns.GetTypeMembers().SelectMany(Nested).Concat(ns.GetNamespaceMembers().SelectMany(AllTypes));

    private static IEnumerable<INamedTypeSymbol> Nested(INamedTypeSymbol type) => new[] {type}.Concat(type.GetTypeMembers().SelectMany(Nested));
  }

  public sealed class EvaluationContext : EvaluationContextBase
  {
    public const string TypeName = "__EvaluationType";
    public const string MethodName = "__EvaluationMethod";
    private const string ThisName = "__this";

    private readonly CSharpCompilation myCompilation;
    private readonly TypeDefinition myType;
    private readonly MethodDefinition myMethod;
    private readonly ImmutableArray<string> myLocalNames;
    private readonly IEnumerable<string> myImports;

    private EvaluationContext(CSharpCompilation compilation, TypeDefinition type, MethodDefinition method, ImmutableArray<string> localNames, IEnumerable<string> imports)
    {
      myCompilation = compilation;
      myType = type;
      myMethod = method;
      myLocalNames = localNames.IsDefault ? ImmutableArray<string>.Empty : localNames;
      myImports = imports;
    }

    private static ModuleDefinition ReadModule(CSharpCompilation compilation, Guid mvid) =>
      ModuleDefinition.ReadModule(new MemoryStream(File.ReadAllBytes(CompilationExtensions.FindReference(compilation, mvid).FilePath
        ?? throw new InvalidOperationException("The module has no file"))));

    /// <summary>
    /// methodVersion and localSignatureToken are ignored here, and the types of the locals come
    /// from the method body read from the module file; Roslyn decodes the frame's local types from
    /// the local signature that the token names.
    /// </summary>
    public static EvaluationContext CreateMethodContext(CSharpCompilation compilation, ISymUnmanagedReader symReader, Guid mvid, int methodToken,
      int methodVersion, int ilOffset, int localSignatureToken)
    {
      var allScopes = ArrayBuilder<ISymUnmanagedScope>.GetInstance();
      var containing = ArrayBuilder<ISymUnmanagedScope>.GetInstance();
      if (symReader.GetMethod(methodToken, out var method) == 0 && method != null)
        PdbHelpers.GetAllScopes(method, allScopes, containing, ilOffset, false);
      var definition = (MethodDefinition) ReadModule(compilation, mvid).LookupToken(methodToken);
      return new EvaluationContext(compilation, definition.DeclaringType, definition, containing.GetLocalNames(), Enumerable.Empty<string>());
    }

    public static EvaluationContext CreateMethodContext(CSharpCompilation compilation, Guid mvid, int methodToken, int methodVersion, int ilOffset,
      int localSignatureToken, Func<CSharpEESymbolProvider, MethodDebugInfo<TypeSymbol, LocalSymbol>> debugInfoProvider)
    {
      var definition = (MethodDefinition) ReadModule(compilation, mvid).LookupToken(methodToken);
      var debugInfo = debugInfoProvider(new CSharpEESymbolProvider());
      var imports = debugInfo.ImportRecordGroups.SelectMany(g => g).Where(r => r.TargetKind == ImportTargetKind.Namespace && !string.IsNullOrEmpty(r.TargetString)
          && IsDeclared(compilation, r.TargetString))
        .Select(r => r.Alias == null ? r.TargetString : $"{r.Alias} = {r.TargetString}");
      return new EvaluationContext(compilation, definition.DeclaringType, definition, debugInfo.LocalVariableNames, imports.ToList());
    }

    /// <summary>Whether the compilation's references declare the namespace: an import of one they don't is left out.</summary>
    private static bool IsDeclared(CSharpCompilation compilation, string ns) =>
      ns.Split('.').Aggregate(compilation.GlobalNamespace, (outer, name) => outer?.GetNamespaceMembers().FirstOrDefault(n => n.Name == name)) != null;

    public static EvaluationContext CreateTypeContext(CSharpCompilation compilation, Guid mvid, int typeToken) =>
      new EvaluationContext(compilation, (TypeDefinition) ReadModule(compilation, mvid).LookupToken(typeToken), null, ImmutableArray<string>.Empty, Enumerable.Empty<string>());

    /// <summary>
    /// The assemblies the error says are missing: CS0012 names one; a missing query method or
    /// extension points to the linq library.
    /// </summary>
    public static ImmutableArray<AssemblyIdentity> GetMissingAssemblyIdentitiesHelper(ErrorCode code, IReadOnlyList<object> arguments, AssemblyIdentity linqLibrary)
    {
      // Only three error codes are recognized here, and the member case matches only a short fixed
      // list of method names; Roslyn's helper also reports the assemblies behind forwarded and
      // unresolved type names.
      switch (code)
      {
        case ErrorCode.ERR_NoTypeDef:
          return arguments.OfType<PEAssemblySymbol>().Select(a => a.Identity).ToImmutableArray();
        case ErrorCode.ERR_NoSuchMemberOrExtension:
        case ErrorCode.ERR_QueryNoProviderStandard:
          return arguments.Count > 1 && arguments[1] is string member && member is "Where" or "Select" or "OrderBy" or "First" or "Any" or "Count" or "ToList" or "ToArray"
            ? ImmutableArray.Create(linqLibrary)
            : default;
      }
      return default;
    }

    private bool IsStatic => myMethod?.IsStatic ?? false;

    private IEnumerable<(string name, TypeReference type, int slot)> LocalsInScope()
    {
      if (myMethod == null || !myMethod.HasBody) yield break;
      for (var slot = 0; slot < myLocalNames.Length && slot < myMethod.Body.Variables.Count; slot++)
      {
        var type = myMethod.Body.Variables[slot].VariableType;
        if (!string.IsNullOrEmpty(myLocalNames[slot]) && !(type is ByReferenceType) && !(type is PinnedType))
          yield return (myLocalNames[slot], type, slot);
      }
    }

    public override CompileResult CompileExpression(string expr, DkmEvaluationFlags compilationFlags, ImmutableArray<Alias> aliases,
      ImmutableArray<string> additionalImports, DiagnosticBag diagnostics, out ResultProperties resultProperties, CompilationTestData testData)
    {
      // The result properties are always default here, and the evaluation flags and test data are
      // ignored; Roslyn's evaluator fills the properties from the bound result and honors flags
      // such as treating the text as a statement.
      resultProperties = default;
      aliases = aliases.IsDefault ? ImmutableArray<Alias>.Empty : aliases;
      var formatSpecifiers = SplitFormatSpecifiers(ref expr);
      var expression = SyntaxFactory.ParseExpression(expr);
      var parseErrors = expression.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
      if (parseErrors.Count > 0 || expression.FullSpan.Length < expr.Length)
      {
        diagnostics.AddRange(parseErrors.Count > 0 ? parseErrors : SyntaxFactory.ParseStatement("return " + expr).GetDiagnostics());
        return null;
      }

      var locals = LocalsInScope().ToList();
      var rewritten = new NameRewriter(this, locals.Select(l => l.name), aliases).Visit(expression).ToFullString();

      var probe = Compile(rewritten, "object", locals, aliases, additionalImports, out var tree);
      var expressionNode = tree.GetRoot().DescendantNodes().OfType<ReturnStatementSyntax>().Single().Expression;
      var resultType = probe.GetSemanticModel(tree).GetTypeInfo(((CastExpressionSyntax) expressionNode).Expression).Type;
      var isVoid = resultType?.SpecialType == SpecialType.System_Void;
      var returnType = isVoid ? "void" : resultType == null || resultType.TypeKind == TypeKind.Error || resultType.IsAnonymousType ? "object" : resultType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
      var compilation = Compile(rewritten, returnType, locals, aliases, additionalImports, out _);

      var errors = compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
      if (errors.Count > 0)
      {
        diagnostics.AddRange(errors);
        return null;
      }

      var peStream = new MemoryStream();
      var emit = compilation.Emit(peStream);
      if (!emit.Success)
      {
        diagnostics.AddRange(emit.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error));
        return null;
      }
      return new CompileResult(BindLocalsToFrameSlots(peStream.ToArray(), locals), TypeName, MethodName, new ReadOnlyCollection<string>(formatSpecifiers));
    }

    /// <summary>"x, nq" compiles x and reports nq as a format specifier.</summary>
    private static List<string> SplitFormatSpecifiers(ref string expr)
    {
      var specifiers = new List<string>();
      while (true)
      {
        var comma = expr.LastIndexOf(',');
        if (comma < 0) break;
        var tail = expr.Substring(comma + 1).Trim();
        if (tail.Length == 0 || !tail.All(char.IsLetter) || !tail.All(char.IsLower)) break;
        specifiers.Insert(0, tail);
        expr = expr.Substring(0, comma);
      }
      return specifiers;
    }

    private CSharpCompilation Compile(string expression, string returnType, IEnumerable<(string name, TypeReference type, int slot)> locals,
      ImmutableArray<Alias> aliases, ImmutableArray<string> additionalImports, out SyntaxTree tree)
    {
      var source = new StringBuilder();
      foreach (var import in myImports.Concat(additionalImports.IsDefault ? Enumerable.Empty<string>() : additionalImports).Concat(EnclosingNamespaces()).Distinct())
        source.AppendLine($"using {import};");
      var typeParameters = AllTypeParameters(myType).Select(p => p.Name).ToList();
      var methodTypeParameters = myMethod?.GenericParameters.Select(p => p.Name).ToList() ?? new List<string>();
      source.Append("internal static class ").Append(TypeName).Append(Generic(typeParameters)).AppendLine(" {");
      var parameters = new List<string>();
      if (!IsStatic) parameters.Add($"{TypeSyntax(myType)} {ThisName}");
      if (myMethod != null) parameters.AddRange(myMethod.Parameters.Select(p => $"{TypeSyntax(p.ParameterType)} @{p.Name}"));
      parameters.AddRange(locals.Select(l => $"{TypeSyntax(l.type)} @{l.name}"));
      source.Append($"  public static unsafe {returnType} {MethodName}{Generic(methodTypeParameters)}({string.Join(", ", parameters)}) {{ ");
      source.Append(returnType == "void" ? $"{expression}; }}" : returnType == "object" ? $"return (object)({expression}); }}" : $"return ({expression}); }}");
      source.AppendLine().AppendLine("}");
      tree = SyntaxFactory.ParseSyntaxTree(source.ToString(), (CSharpParseOptions) myCompilation.SyntaxTrees.FirstOrDefault()?.Options);
      var options = myCompilation.Options.WithOutputKind(OutputKind.DynamicallyLinkedLibrary).WithAllowUnsafe(true);
      return myCompilation.WithOptions(options).AddSyntaxTrees(tree);
    }

    private static string Generic(IReadOnlyCollection<string> names) => names.Count == 0 ? "" : $"<{string.Join(", ", names)}>";

    private static IEnumerable<GenericParameter> AllTypeParameters(TypeDefinition type) =>
      type.HasGenericParameters ? type.GenericParameters : Enumerable.Empty<GenericParameter>();

    private IEnumerable<string> EnclosingNamespaces()
    {
      var outer = myType;
      while (outer.DeclaringType != null) outer = outer.DeclaringType;
      var parts = outer.Namespace.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
      for (var i = parts.Length; i > 0; i--) yield return string.Join(".", parts.Take(i));
    }

    /// <summary>C# source for a type from metadata, fully qualified.</summary>
    internal static string TypeSyntax(TypeReference type)
    {
      switch (type)
      {
        case GenericParameter parameter: return parameter.Name;
        case Mono.Cecil.ArrayType array: return TypeSyntax(array.ElementType) + "[" + new string(',', array.Rank - 1) + "]";
        case Mono.Cecil.PointerType pointer: return TypeSyntax(pointer.ElementType) + "*";
        case ByReferenceType byRef: return TypeSyntax(byRef.ElementType);
        case IModifierType modifier: return TypeSyntax(modifier.ElementType);
        case GenericInstanceType instance: return NameSyntax(instance.ElementType, instance.GenericArguments.Select(TypeSyntax).ToList());
        default: return NameSyntax(type, type.HasGenericParameters ? type.GenericParameters.Select(p => p.Name).ToList() : new List<string>());
      }
    }

    /// <summary>Generic arguments are spread over the nesting levels by each level's own arity.</summary>
    private static string NameSyntax(TypeReference type, List<string> arguments)
    {
      var levels = new List<TypeReference>();
      for (var current = type; current != null; current = current.DeclaringType) levels.Insert(0, current);
      var text = new StringBuilder("global::");
      if (!string.IsNullOrEmpty(levels[0].Namespace)) text.Append(levels[0].Namespace).Append('.');
      var used = 0;
      for (var i = 0; i < levels.Count; i++)
      {
        var name = levels[i].Name;
        var tick = name.IndexOf('`');
        var arity = tick < 0 ? 0 : int.Parse(name.Substring(tick + 1));
        if (i > 0) text.Append('.');
        text.Append(tick < 0 ? name : name.Substring(0, tick));
        if (arity > 0) text.Append('<').Append(string.Join(", ", arguments.Skip(used).Take(arity))).Append('>');
        used += arity;
      }
      return text.ToString();
    }

    /// <summary>C# source for a CLR type name ("N.T`1[[System.Int32, mscorlib]], asm").</summary>
    internal static string TypeSyntax(string clrName)
    {
      var position = 0;
      return Parse(clrName, ref position);

      static string Parse(string text, ref int position)
      {
        var name = new StringBuilder();
        while (position < text.Length && text[position] != '[' && text[position] != ',' && text[position] != ']') name.Append(text[position++]);
        var arguments = new List<string>();
        if (position < text.Length - 1 && text[position] == '[' && text[position + 1] == '[')
        {
          position++;
          while (text[position] == '[')
          {
            position++;
            arguments.Add(Parse(text, ref position));
            while (text[position] != ']') position++;
            position++;
            if (text[position] == ',') position++;
          }
          position++;
        }
        var plain = Regex.Replace(name.ToString().Trim(), @"`\d+", "").Replace('+', '.');
        return "global::" + plain + (arguments.Count > 0 ? "<" + string.Join(", ", arguments) + ">" : "");
      }
    }

    /// <summary>
    /// Simple names of the frame's members become member accesses on this (or on the type for
    /// static members); alias names become reads of the debugger's object by alias.
    /// </summary>
    private class NameRewriter : CSharpSyntaxRewriter
    {
      private readonly EvaluationContext myContext;
      private readonly HashSet<string> myScopeNames;
      private readonly ImmutableArray<Alias> myAliases;

      public NameRewriter(EvaluationContext context, IEnumerable<string> locals, ImmutableArray<Alias> aliases)
      {
        myContext = context;
        myAliases = aliases;
        myScopeNames = new HashSet<string>(locals.Concat(context.myMethod?.Parameters.Select(p => p.Name) ?? Enumerable.Empty<string>()));
      }

      public override SyntaxNode VisitThisExpression(ThisExpressionSyntax node) =>
        myContext.IsStatic ? node : SyntaxFactory.IdentifierName(ThisName).WithTriviaFrom(node);

      public override SyntaxNode VisitIdentifierName(IdentifierNameSyntax node) => Rewrite(node) ?? base.VisitIdentifierName(node);

      public override SyntaxNode VisitGenericName(GenericNameSyntax node) => Rewrite(node) ?? base.VisitGenericName(node);

      private SyntaxNode Rewrite(SimpleNameSyntax node)
      {
        var name = node.Identifier.ValueText;
        if (myScopeNames.Contains(name) || IsQualified(node)) return null;
        var alias = myAliases.FirstOrDefault(a => a.Name == name);
        if (alias != null)
          return SyntaxFactory.ParseExpression($"(({TypeSyntax(alias.Type)}) global::Microsoft.VisualStudio.Debugger.Clr.IntrinsicMethods.GetObjectByAlias(\"{name}\"))").WithTriviaFrom(node);
        var member = FindMember(name);
        if (member == null) return null;
        var target = member.Value ? TypeSyntax(myContext.myType) : myContext.IsStatic ? null : ThisName;
        if (target == null) return null;
        return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, SyntaxFactory.ParseExpression(target), node.WithoutTrivia()).WithTriviaFrom(node);
      }

      private static bool IsQualified(SimpleNameSyntax node) =>
        node.Parent is MemberAccessExpressionSyntax access && access.Name == node
        || node.Parent is QualifiedNameSyntax qualified && qualified.Right == node
        || node.Parent is MemberBindingExpressionSyntax
        || node.Parent is NameColonSyntax
        || node.Parent is AliasQualifiedNameSyntax;

      /// <summary>Whether the frame's type or a base has a member of that name: true for static, false for instance.</summary>
      private bool? FindMember(string name)
      {
        for (var type = myContext.myType; type != null; type = type.BaseType?.Resolve())
        {
          var fields = type.Fields.Where(f => f.Name == name).Select(f => f.IsStatic);
          var properties = type.Properties.Where(p => p.Name == name).Select(p => (p.GetMethod ?? p.SetMethod).IsStatic);
          var methods = type.Methods.Where(m => m.Name == name && !m.IsConstructor).Select(m => m.IsStatic);
          var events = type.Events.Where(e => e.Name == name).Select(e => e.AddMethod.IsStatic);
          foreach (var isStatic in fields.Concat(properties).Concat(methods).Concat(events)) return isStatic;
        }
        return null;
      }
    }

    /// <summary>
    /// Rewrites the emitted method so that the parameters standing for the frame's locals become
    /// the frame's local slots: the method's locals start with the frame's local signature.
    /// </summary>
    private byte[] BindLocalsToFrameSlots(byte[] image, List<(string name, TypeReference type, int slot)> locals)
    {
      if (myMethod == null || !myMethod.HasBody) return image;
      var module = ModuleDefinition.ReadModule(new MemoryStream(image));
      var method = module.GetTypes().Single(t => t.Name.StartsWith(TypeName)).Methods.Single(m => m.Name == MethodName);
      var frameParameterCount = (IsStatic ? 0 : 1) + myMethod.Parameters.Count;
      var localParameters = method.Parameters.Skip(frameParameterCount).ToList();
      var frameLocals = myMethod.Body.Variables.Select(v => new VariableDefinition(module.ImportReference(v.VariableType, method))).ToList();
      method.Body.SimplifyMacros();
      for (var i = 0; i < frameLocals.Count; i++) method.Body.Variables.Insert(i, frameLocals[i]);
      foreach (var instruction in method.Body.Instructions)
      {
        if (!(instruction.Operand is ParameterDefinition parameter)) continue;
        var index = localParameters.IndexOf(parameter);
        if (index < 0) continue;
        instruction.OpCode = instruction.OpCode.Code == Code.Ldarg ? OpCodes.Ldloc : instruction.OpCode.Code == Code.Ldarga ? OpCodes.Ldloca : OpCodes.Stloc;
        instruction.Operand = frameLocals[locals[index].slot];
      }
      foreach (var parameter in localParameters) method.Parameters.Remove(parameter);
      method.Body.OptimizeMacros();
      var output = new MemoryStream();
      module.Write(output);
      return output.ToArray();
    }
  }
}
