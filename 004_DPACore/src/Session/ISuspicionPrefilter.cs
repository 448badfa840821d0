/*
 * Returns a bool decision for a suspicion, given the session info and an over-threshold flag.
 */
using DPA.Core.Model;
using DPA.Core.Model.Session;

namespace DPA.Core.Session
{
  public interface ISuspicionPrefilter
  {
    bool PrefilterSuspicion(Suspicion suspicion, SessionInfo sessionInfo, bool overThreshold);
  }
}
