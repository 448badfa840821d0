using JetBrains.Core;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;

// The coverage plugin's model, an extension of the IDE's solution: the solution coverage browser
// of the front end.
namespace JetBrains.Rider.Model {
public class DotCoverModel : RdExtBase {
    public RdSolutionCoverageBrowserModel SolutionCoverageBrowser { get; }

    public DotCoverModel() {
        SolutionCoverageBrowser = this.Child("solutionCoverageBrowser", new RdSolutionCoverageBrowserModel());
    }
}

public static class SolutionDotCoverModelEx {
    public static DotCoverModel GetDotCoverModel(this Solution solution) =>
        solution.GetOrCreateExtension("dotCoverModel", () => new DotCoverModel());
}

public enum RdDotCoverCoverageTreeStatisticsType { Total, TotalInUnitTestSession, SelectedInUnitTestSession }

/// <summary>The window with the coverage of the solution's tests: the workspace it shows and its requests.</summary>
public class RdSolutionCoverageBrowserModel : RdBindableBase {
    public RdProperty<string> WorkspaceId { get; }
    public RdProperty<bool> IsBusy { get; }
    public RdProperty<RdDotCoverCoverageTreeStatisticsType> StatisticsType { get; }
    private readonly RdSignal<Unit> myActivationRequested;
    /// <summary>Saves the open snapshot; answers null, or the text of the error.</summary>
    public RdCall<Unit, string> SaveData { get; }

    public RdSolutionCoverageBrowserModel() {
        WorkspaceId = this.Child("workspaceId", ModelEx.StringProperty());
        IsBusy = this.Child("isBusy", ModelEx.BoolProperty());
        StatisticsType = this.Child("statisticsType", new RdProperty<RdDotCoverCoverageTreeStatisticsType>(
            Serializers.ReadEnum<RdDotCoverCoverageTreeStatisticsType>, Serializers.WriteEnum<RdDotCoverCoverageTreeStatisticsType>));
        myActivationRequested = this.Child("activationRequested", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
        SaveData = this.Child("saveData", new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, SerializersEx.NullableClass<string>(Serializers.ReadString), SerializersEx.NullableClass<string>(Serializers.WriteString)) { ValueCanBeNull = true });
    }

    /// <summary>Asks the front end to show the window.</summary>
    public void ActivationRequested() => myActivationRequested.Fire(Unit.Instance);
}
}
