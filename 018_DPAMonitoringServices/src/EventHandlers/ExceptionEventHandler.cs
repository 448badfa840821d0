/*
 * Turns the runtime's exception-count sum counter into session exception events stamped with the
 * delivery timestamp.
 */
using DPA.Core.Session;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services.EventHandlers
{
    public class ExceptionEventHandler
    {
        private Lifetime myLifetime;
        private readonly ProtocolDotNetSession mySession;

        public ExceptionEventHandler(Lifetime lifetime, ProtocolDotNetSession session)
        {
            myLifetime = lifetime;
            mySession = session;
        }

        public ExceptionEventHandler Subscribe(IClrEvents source)
        {
            source.OnSumEventCounter.AdviseWithTimestamp(myLifetime, counter =>
            {
                // Only this one provider/name pair is used, and every other sum counter is
                // ignored.
                if (counter.Event.Name == "exception-count" &&
                    counter.Event.ProviderName == "System.Runtime")
                {
                    // The increment is cast to ulong, which drops any fraction, so 3.0 gives 3.
                    mySession.OnException.Fire(new ExceptionEvent(counter.Timestamp, (ulong)counter.Event.Increment));
                }
            });

            return this;
        }
    }
}
