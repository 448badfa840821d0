using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;

namespace JetBrains.Rider.Model {
/// <summary>
/// The IDE's protocol root: one solution, on which components hang their models as extensions
/// (solution.GetProtocolSolution().GetXxxModel()). Both ends bind it under the same name.
/// </summary>
public class SolutionModel : RdExtBase {
    private readonly Solution _Solution = new Solution();

    public SolutionModel(Lifetime lifetime, IProtocol protocol) {
        BindableChildren.Add(new KeyValuePair<string, object>("solution", _Solution));
        BindProtocolModel(protocol, "SolutionModel", lifetime);
    }

    public Solution GetCurrentSolution() => _Solution;
}

public class Solution : RdExtBase {
}
}
