/*
 * Rewrites the one syntax tree that the given diagnostics point into, so that the code can be
 * compiled again. Using directives that contain an unresolved-name diagnostic are removed. A node
 * whose location matches a conversion diagnostic is wrapped in either DFAHelper.AsOriginal or
 * Tracker.As, chosen by whether the diagnostic's type argument names the generated evaluation
 * assembly. TryFix sorts the diagnostics by code, runs the rewriter and reports through out flags
 * which helper the new code now calls. During the same pass, the first token or wrapped node that
 * starts at the remapped line and column gets the "currentNode" annotation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Operations;
using Microsoft.CodeAnalysis.Text;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Evaluation.NewGen.Compilation.DFA;
using Mono.Debugging.MetadataLite.API;
using TypeKind = Microsoft.CodeAnalysis.TypeKind;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA
{
  public static class RoslynLocationEx
  {
    /// <summary>
    /// Checks span containment with both ends inclusive, without comparing source trees: span
    /// 10..15 is inside 5..20, but 4..15 is not.
    /// </summary>
    public static bool IsInside([NotNull] this Location small, [NotNull] Location big)
    {
      return small.SourceSpan.Start >= big.SourceSpan.Start && small.SourceSpan.End <= big.SourceSpan.End;
    }
  }

  public class CompilationFixer: CSharpSyntaxRewriter
  {
    /// <summary>
    /// Key and value of the annotation placed on the first token or rewritten node that starts at
    /// the position in myInfoForDfa.
    /// </summary>
    public const string AnnotationKey = "currentNode";
    public const string AnnotationValue = "currentNode";
    private readonly ICollection<Diagnostic> myUnresolvedNameErrors;
    private readonly ICollection<Diagnostic> myConversionErrors;
    private readonly TypeRepresentationInfoForDFA myInfoForDfa;
    private readonly ILogger myLogger;
    /// <summary>
    /// Set once any using directive is removed or any node is wrapped; TryFix returns it.
    /// </summary>
    private bool IsFixed;

    /// <summary>
    /// Set when a wrap calls DFAHelper.AsOriginal, so the caller knows the helper assembly has to
    /// be loaded.
    /// </summary>
    private bool myNeedToLoadDFAHelperAssembly;
    private bool myNeedToAddCompileAsMethod;

    /// <summary>
    /// Codes 246 and 234 are handled as unresolved names, 29 and 1503 as conversion errors; any
    /// other code is ignored.
    /// </summary>
    public const int Error246 = 246;
    public const int Error234 = 234;
    public const int Error29 = 29;
    public const int Error1503 = 1503;

    public static bool TryFix(
      ICollection<Diagnostic> diagnostics, TypeRepresentationInfoForDFA infoForDfa,
      out SyntaxNode? root,
      out bool needToLoadDFAHelperAssembly,
      out bool needToAddAsMethodInTracker)
    {
      var unresolvedNameErrors = diagnostics.Where(x => x.Code is Error246 or Error234);
      var conversionErrors = diagnostics.Where(x => x.Code is Error29 or Error1503);
      // The ToArray calls take snapshots, so the deferred Where filters don't run again for every
      // node the rewriter visits.
      var fixer = new CompilationFixer(unresolvedNameErrors.ToArray(), conversionErrors.ToArray(), infoForDfa,
        Logger.GetLogger<CompilationFixer>());
      // Single also throws when diagnostics is empty, so there must be at least one diagnostic.
      var syntaxTree = diagnostics.GroupBy(x => x.Location.SourceTree).Single().Key;
      // If Visit returns no root, which happens when the diagnostics carry no source tree, TryFix
      // throws instead of returning a null root.
      root = fixer.Visit(syntaxTree?.GetRoot()) ??
             throw new NullReferenceException("Not null source tree is expected here");
      needToLoadDFAHelperAssembly = fixer.myNeedToLoadDFAHelperAssembly;
      needToAddAsMethodInTracker = fixer.myNeedToAddCompileAsMethod;
      return fixer.IsFixed;
    }

    public CompilationFixer(ICollection<Diagnostic> unresolvedNameErrors, ICollection<Diagnostic> conversionErrors,
      TypeRepresentationInfoForDFA infoForDfa, ILogger logger) : base(false)
    {
      myUnresolvedNameErrors = unresolvedNameErrors;
      myConversionErrors = conversionErrors;
      myInfoForDfa = infoForDfa;
      myLogger = logger;
    }

    public override SyntaxNode? VisitUsingDirective(UsingDirectiveSyntax? node)
    {
      // The diagnostic only has to lie inside the directive's span. Returning null removes the
      // directive from the rewritten tree.
      if (node != null && myUnresolvedNameErrors.Any(x => x.Location.IsInside(node.Location)))
      {
        IsFixed = true;
        return null; // we remove using directive for namespace or type
      }

      return base.VisitUsingDirective(node);
    }

    /// <summary>
    /// Makes sure only one element, the first match in visit order, gets the currentNode
    /// annotation.
    /// </summary>
    private bool myNodeOrTokenFound = false;

    public override SyntaxToken VisitToken(SyntaxToken token)
    {
      var startLinePos = token.GetLocation().GetLineSpan().StartLinePosition;
      // GetLineSpan positions are zero-based, so RemappedLine and RemappedColumn are compared in
      // the same zero-based form.
      if (!myNodeOrTokenFound && startLinePos.Line == myInfoForDfa.RemappedLine &&
          startLinePos.Character == myInfoForDfa.RemappedColumn)
      {
        var alreadyFound = myNodeOrTokenFound;
        myNodeOrTokenFound = true;
        var result = base.VisitToken(token);
        if (!alreadyFound)
        {
          result = result.WithAdditionalAnnotations(
            new SyntaxAnnotation(AnnotationKey, AnnotationValue));
        }
        return result;
      }

      return base.VisitToken(token);
    }

    /// <summary>
    /// Used for nodes the rewriter replaces, because a wrapped node's original tokens are never
    /// passed to VisitToken and so can't carry the annotation themselves.
    /// </summary>
    private SyntaxNode RememberNodeIfNeeded(SyntaxNode original, SyntaxNode rewritten)
    {
      var startLinePos = original.GetLocation().GetLineSpan().StartLinePosition;
      if (!myNodeOrTokenFound && startLinePos.Line == myInfoForDfa.RemappedLine  &&
          startLinePos.Character == myInfoForDfa.RemappedColumn)
      {
        myNodeOrTokenFound = true;
        return rewritten.WithAdditionalAnnotations(
          new SyntaxAnnotation(AnnotationKey, AnnotationValue));
      }

      return rewritten;
    }

    public override SyntaxNode? Visit(SyntaxNode? node)
    {
      if (node == null)
      {
        return base.Visit(node);
      }

      // Only a diagnostic whose location equals the node's location exactly counts; an enclosing
      // node with a wider span isn't treated as matching. Only the first match is used.
      var diagnostic = myConversionErrors.FirstOrDefault(x => x.Location == node.Location);
      if (diagnostic == null)
      {
        return base.Visit(node);
      }

      // Returns true when the type text in the diagnostic contains the generated evaluation
      // assembly's name. For code 29 it checks argument 0, for code 1503 argument 1, and for any
      // other code it returns null.
      bool? isFixMethodThatWrapEvaluationAssembly()
      {
        if (diagnostic.Code == Error29)
        {
          return diagnostic.Arguments[0].NotNull().ToString().Contains("___GeneratedEvaluationAssembly___RoslynDFACompiler");
        }

        if (diagnostic.Code == Error1503)
        {
          return diagnostic.Arguments[1].NotNull().ToString().Contains("___GeneratedEvaluationAssembly___RoslynDFACompiler");
        }

        return null;
      }

      switch (node)
      {
        // The original argument, including any name or ref modifier, becomes the helper call's
        // only argument; the new outer argument has neither.
        case ArgumentSyntax argumentSyntax:
          IsFixed = true;
          switch (isFixMethodThatWrapEvaluationAssembly())
          {
            case true:
              myNeedToLoadDFAHelperAssembly = true;
              return RememberNodeIfNeeded(node,
                SyntaxFactory.Argument(WrapToCastToOriginal(argumentSyntax)));
            case false:
              myNeedToAddCompileAsMethod = true;
              return RememberNodeIfNeeded(node, SyntaxFactory.Argument(WrapCastToRecompiled(argumentSyntax)));
          }

          break;
        case ExpressionSyntax expressionSyntax:
          IsFixed = true;
          switch (isFixMethodThatWrapEvaluationAssembly())
          {
            case true:
              myNeedToLoadDFAHelperAssembly = true;
              return RememberNodeIfNeeded(node, WrapToCastToOriginal(expressionSyntax));
            case false:
              myNeedToAddCompileAsMethod = true;
              return RememberNodeIfNeeded(node, WrapCastToRecompiled(expressionSyntax));
          }

          break;
      }

      // Reached when the matched node is neither an argument nor an expression. The node is then
      // rewritten normally and may still receive the annotation.
      myLogger.Error("Can't fix 0029 or 1503 roslyn error");
      return RememberNodeIfNeeded(node, base.Visit(node));
    }

    /// <summary>
    /// Builds
    /// ___GeneratedEvaluationAssembly___RoslynDFACompiler__Helper.DFAHelper.AsOriginal(node); this
    /// call is why the helper assembly flag is set.
    /// </summary>
    public InvocationExpressionSyntax WrapToCastToOriginal(ExpressionSyntax node)
    {
      return WrapToCastToOriginal(SyntaxFactory.Argument(node));
    }

    public InvocationExpressionSyntax WrapToCastToOriginal(ArgumentSyntax arg)
    {
      return SyntaxFactory.InvocationExpression(SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression,
          SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression,
            SyntaxFactory.IdentifierName("___GeneratedEvaluationAssembly___RoslynDFACompiler__Helper"), SyntaxFactory.IdentifierName("DFAHelper")),
          SyntaxFactory.IdentifierName("AsOriginal")))
        .WithArgumentList(
          SyntaxFactory.ArgumentList(SyntaxFactory.SingletonSeparatedList(arg)));
    }

    public InvocationExpressionSyntax WrapCastToRecompiled(ExpressionSyntax node)
    {
      return WrapCastToRecompiled(SyntaxFactory.Argument(node));
    }

    /// <summary>
    /// Builds ___GeneratedEvaluationAssembly___Tracker.As(arg) with the given argument unchanged.
    /// </summary>
    public InvocationExpressionSyntax WrapCastToRecompiled(ArgumentSyntax arg)
    {
      return SyntaxFactory.InvocationExpression(SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression,
          SyntaxFactory.IdentifierName("___GeneratedEvaluationAssembly___Tracker"), SyntaxFactory.IdentifierName("As")))
        .WithArgumentList(
          SyntaxFactory.ArgumentList(SyntaxFactory.SingletonSeparatedList(arg)));
    }
  }
}
