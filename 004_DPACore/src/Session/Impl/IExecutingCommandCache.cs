/*
 * Add returns a CommandExecuting, and TryGet follows the Try pattern, looking up commands by Guid.
 */
using System;
using DPA.Core.Session.Impl.Inspections.Sql;

namespace DPA.Core.Session.Impl
{
  public interface IExecutingCommandCache
  {
    CommandExecuting Add(CommandExecuting commandExecuting);

    bool TryGet(Guid commandId, out CommandExecuting commandExecuting);
  }
}
