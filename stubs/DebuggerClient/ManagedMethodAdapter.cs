// Stand-in for the debugger client's bridge from managed symbols to the compiler's native symbol
// interfaces (Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn): a method's scopes and locals
// as ISymUnmanagedMethod / ISymUnmanagedScope / ISymUnmanagedVariable.
using System;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Metadata.Debug;
using Microsoft.DiaSymReader;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn
{
  public class ManagedMethodAdapter : ISymUnmanagedMethod
  {
    private readonly IManagedSymbolMethod myMethod;

    public ManagedMethodAdapter(IManagedSymbolMethod method) { myMethod = method; }

    public int GetToken(out int methodToken)
    {
      methodToken = (int) myMethod.Token;
      return 0;
    }

    public int GetSequencePointCount(out int count)
    {
      count = myMethod.SequencePoints.Count;
      return 0;
    }

    public int GetRootScope(out ISymUnmanagedScope scope)
    {
      scope = new ScopeAdapter(this, null, myMethod.RootScope);
      return 0;
    }

    public int GetScopeFromOffset(int offset, out ISymUnmanagedScope scope) => throw new NotSupportedException();
    public int GetOffset(ISymUnmanagedDocument document, int line, int column, out int offset) => throw new NotSupportedException();
    public int GetRanges(ISymUnmanagedDocument document, int line, int column, int bufferLength, out int count, int[] ranges) => throw new NotSupportedException();
    public int GetParameters(int bufferLength, out int count, ISymUnmanagedVariable[] parameters) => throw new NotSupportedException();
    public int GetNamespace(out ISymUnmanagedNamespace @namespace) => throw new NotSupportedException();
    public int GetSourceStartEnd(ISymUnmanagedDocument[] documents, int[] lines, int[] columns, out bool defined) => throw new NotSupportedException();

    /// <summary>
    /// Only offsets, lines and columns are written and the documents array is never filled in this
    /// stub, while the ISymUnmanagedMethod.GetSequencePoints contract of Microsoft.DiaSymReader
    /// also returns each point's document there.
    /// </summary>
    public int GetSequencePoints(int bufferLength, out int count, int[] offsets, ISymUnmanagedDocument[] documents, int[] startLines, int[] startColumns,
      int[] endLines, int[] endColumns)
    {
      var points = myMethod.SequencePoints;
      count = bufferLength == 0 ? points.Count : Math.Min(bufferLength, points.Count);
      for (var i = 0; i < count && bufferLength > 0; i++)
      {
        if (offsets != null) offsets[i] = points[i].IlOffset;
        if (startLines != null) startLines[i] = points[i].StartLine;
        if (startColumns != null) startColumns[i] = points[i].StartColumn;
        if (endLines != null) endLines[i] = points[i].EndLine;
        if (endColumns != null) endColumns[i] = points[i].EndColumn;
      }
      return 0;
    }

    private static int Fill<T>(T[] items, int bufferLength, out int count, T[] buffer)
    {
      count = bufferLength == 0 ? items.Length : Math.Min(bufferLength, items.Length);
      if (buffer != null) Array.Copy(items, buffer, Math.Min(count, buffer.Length));
      return 0;
    }

    private class ScopeAdapter : ISymUnmanagedScope
    {
      private readonly ManagedMethodAdapter myMethod;
      private readonly ScopeAdapter myParent;
      private readonly IManagedSymbolScope myScope;

      public ScopeAdapter(ManagedMethodAdapter method, ScopeAdapter parent, IManagedSymbolScope scope)
      {
        myMethod = method;
        myParent = parent;
        myScope = scope;
      }

      public int GetMethod(out ISymUnmanagedMethod method)
      {
        method = myMethod;
        return 0;
      }

      public int GetParent(out ISymUnmanagedScope parent)
      {
        parent = myParent;
        return 0;
      }

      public int GetChildren(int bufferLength, out int count, ISymUnmanagedScope[] children) =>
        Fill(myScope.Children.Select(c => (ISymUnmanagedScope) new ScopeAdapter(myMethod, this, c)).ToArray(), bufferLength, out count, children);

      public int GetStartOffset(out int offset)
      {
        offset = myScope.StartOffset;
        return 0;
      }

      public int GetEndOffset(out int offset)
      {
        offset = myScope.EndOffset;
        return 0;
      }

      public int GetLocalCount(out int count)
      {
        count = myScope.Locals.Count;
        return 0;
      }

      public int GetLocals(int bufferLength, out int count, ISymUnmanagedVariable[] locals) =>
        Fill(myScope.Locals.Select(l => (ISymUnmanagedVariable) new VariableAdapter(l, myScope)).ToArray(), bufferLength, out count, locals);

      public int GetNamespaces(int bufferLength, out int count, ISymUnmanagedNamespace[] namespaces) =>
        Fill(new ISymUnmanagedNamespace[0], bufferLength, out count, namespaces);
    }

    private class VariableAdapter : ISymUnmanagedVariable
    {
      private readonly DebugLocal myLocal;
      private readonly IManagedSymbolScope myScope;

      public VariableAdapter(DebugLocal local, IManagedSymbolScope scope)
      {
        myLocal = local;
        myScope = scope;
      }

      /// <summary>The count includes the terminating zero, as the native readers report it.</summary>
      public int GetName(int bufferLength, out int count, char[] name)
      {
        count = myLocal.Name.Length + 1;
        if (name == null || bufferLength == 0) return 0;
        var length = Math.Min(bufferLength - 1, myLocal.Name.Length);
        myLocal.Name.CopyTo(0, name, 0, length);
        name[length] = '\0';
        return 0;
      }

      /// <summary>
      /// Every local reads with attribute flags 0 in this stub, whereas the native symbol readers
      /// report each local's own flags from the PDB.
      /// </summary>
      public int GetAttributes(out int attributes)
      {
        attributes = 0;
        return 0;
      }

      /// <summary>
      /// The signature is always empty (count 0) and the buffer untouched in this stub, whereas
      /// native readers of ISymUnmanagedVariable give the local's signature bytes.
      /// </summary>
      public int GetSignature(int bufferLength, out int count, byte[] signature)
      {
        count = 0;
        return 0;
      }

      public int GetAddressKind(out int kind)
      {
        kind = 1;
        return 0;
      }

      public int GetAddressField1(out int value)
      {
        value = myLocal.Index;
        return 0;
      }

      public int GetAddressField2(out int value)
      {
        value = 0;
        return 0;
      }

      public int GetAddressField3(out int value)
      {
        value = 0;
        return 0;
      }

      public int GetStartOffset(out int offset)
      {
        offset = myScope.StartOffset;
        return 0;
      }

      public int GetEndOffset(out int offset)
      {
        offset = myScope.EndOffset;
        return 0;
      }
    }
  }
}
