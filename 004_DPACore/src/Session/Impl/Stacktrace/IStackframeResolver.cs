/*
 * Provides three lookups that produce a RuntimeStackFrame: by instruction pointer, by method
 * handle, or by module MVID plus metadata token.
 */
using DPA.Core.Model.Session;

namespace DPA.Core.Session.Impl.Stacktrace
{
  public interface IStackframeResolver
  {
    RuntimeStackFrame ResolveByInstructionPointer(ulong instructionPointer);
    RuntimeStackFrame ResolveByMethodHandle(ulong methodId);
    RuntimeStackFrame ResolveByMethodToken(System.Guid mvid, int token);
  }
}
