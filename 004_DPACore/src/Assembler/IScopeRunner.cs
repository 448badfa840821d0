using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
    /// <summary>
    ///   Defines contract of service responsible for the running
    ///   scope in the main application thread.
    /// </summary>
    public interface IScopeRunner
    {
        void Run();

        /// <summary>
        /// Returns a signal that re-raises the source signal's values on the main thread.
        /// </summary>
        global::JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(global::JetBrains.Collections.Viewable.ISignal<T> sourceSignal);

        IViewableProperty<T> GetMainThreadProperty<T>(IViewableProperty<T> sourceProperty);

        /// <summary>
        /// The default value applies until the bound property supplies one.
        /// </summary>
        IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default(T));

        /// <summary>
        /// Queues an action to run when the scope runner runs.
        /// </summary>
        void OnRun(Action action);
    }
}
