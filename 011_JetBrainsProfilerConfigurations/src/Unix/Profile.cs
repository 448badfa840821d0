/*
 * Maps each runtime (NetCore, Mono, Unity) to its own Unix configuration subtree.
 */
using System.Collections.Generic;
using JetBrains.Rider.Model;
using Runtime = JetBrains.Rider.Model.Runtime;
// ReSharper disable once CheckNamespace

namespace JetBrains.Profiler.Configurations.Unix
{
  internal class Profile : DictNode<Runtime>
  {
    public override Dictionary<Runtime, Node> ChildrenDict
    {
      get
      {
        // Every access builds a fresh dictionary with new child nodes, and Runtime values other
        // than these three have no entry.
        return new Dictionary<Runtime, Node>()
        {
          { Runtime.NetCore, new NetProfile() },
          { Runtime.Mono, new Mono() },
          { Runtime.Unity, new Unity() }
        };
      }
    }
  }
}
