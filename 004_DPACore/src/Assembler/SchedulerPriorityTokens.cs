/*
 * Three named scheduler priority tokens. The constructor is private, so these static instances are
 * the only ones, and they compare by reference. ToString and the debugger display show the
 * property name.
 */
using System.Diagnostics;
using JetBrains.Annotations;

namespace DPA.Core.Assembler
{
    [DebuggerDisplay("{myName}")]
    public class SchedulerPriorityTokens
    {
        private readonly string myName;

        private SchedulerPriorityTokens([NotNull] string name)
        {
            myName = name ?? throw new System.ArgumentNullException(nameof(name));
        }

        public override string ToString()
        {
            return myName;
        }

        public static SchedulerPriorityTokens SchedulerLowPriorityToken { get; } = new SchedulerPriorityTokens(nameof(SchedulerLowPriorityToken));

        public static SchedulerPriorityTokens SchedulerHighPriorityToken { get;} = new SchedulerPriorityTokens(nameof(SchedulerHighPriorityToken));

        public static SchedulerPriorityTokens SchedulerUrgentPriorityToken { get;} = new SchedulerPriorityTokens(nameof(SchedulerUrgentPriorityToken));
    }
}
