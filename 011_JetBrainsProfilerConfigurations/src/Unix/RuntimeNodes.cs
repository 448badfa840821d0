using System.Collections.Generic;

namespace JetBrains.Profiler.Configurations.Unix
{
  /// <summary>
  /// Options for .NET Core applications.
  /// </summary>
  internal class NetProfile : Node
  {
  }

  /// <summary>
  /// Options for Mono applications.
  /// </summary>
  internal class Mono : Node
  {
    public override IEnumerable<Node> Children => new Node[] { new MonoLoadPdb() };
  }

  /// <summary>
  /// Options for Unity applications.
  /// </summary>
  internal class Unity : Node
  {
  }
}
