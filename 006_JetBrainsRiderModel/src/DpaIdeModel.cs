/*
 * Defines a protocol model that the IDE's solution carries as an extension, under the key
 * dpaModel, along with the value records it sends. Each property and signal is registered as a
 * named child, and the two ends match them by that name. Each record has a Read and a Write
 * delegate that must handle its fields in the same order, because values are read back by
 * position. StatusBarInfo nests IconModel by calling IconModel's delegates, and DpaStatistics
 * sends DpaCancelledArgs in the same way.
 */
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

// The runtime analysis (DPA) model, an extension of the IDE's solution: the analysis switch, the
// status bar indicator, the tool window and highlighting flags, and the front end's statistics events.
namespace JetBrains.Rider.Model {
public class DpaModel : RdExtBase {
    public RdProperty<bool> Enabled { get; }
    public RdSignal<bool> SetEnabled { get; }
    public RdProperty<StatusBarInfo> StatusBarInfo { get; }
    public RdProperty<bool> IsToolWindowVisible { get; }
    public RdProperty<bool> IsHighlightingsReady { get; }
    public RdProperty<bool> HighlightigsEnabled { get; }
    /// <summary>A field of the model: always the same statistics model, bound with it.</summary>
    public IViewableProperty<DpaStatistics> Statistics { get; }

    public DpaModel() {
        Enabled = this.Child("enabled", ModelEx.BoolProperty());
        SetEnabled = this.Child("setEnabled", new RdSignal<bool>(Serializers.ReadBool, Serializers.WriteBool));
        // The indicator starts as null, and the nullable wrappers let null cross the wire, so code
        // reading this property must handle the case where no indicator has been sent yet.
        StatusBarInfo = this.Child("statusBarInfo", new RdProperty<StatusBarInfo>(
            SerializersEx.NullableClass(Model.StatusBarInfo.Read), SerializersEx.NullableClass(Model.StatusBarInfo.Write), null));
        IsToolWindowVisible = this.Child("isToolWindowVisible", ModelEx.BoolProperty());
        IsHighlightingsReady = this.Child("isHighlightingsReady", ModelEx.BoolProperty());
        HighlightigsEnabled = this.Child("highlightigsEnabled", ModelEx.BoolProperty());
        // The statistics model is registered as a child before it is wrapped, so its signals bind
        // together with this model. The wrapper is local, though, and putting another value into
        // it sends nothing to the peer.
        Statistics = new ViewableProperty<DpaStatistics>(this.Child("statistics", new DpaStatistics()));
    }
}

public static class SolutionDpaModelEx {
    /// <summary>
    /// Each end asks for the extension by the same key, so both sides reach the matching DpaModel
    /// of the solution.
    /// </summary>
    public static DpaModel GetDpaModel(this Solution solution) =>
        solution.GetOrCreateExtension("dpaModel", () => new DpaModel());
}

/// <summary>
/// Enums are serialized as their values, so adding or reordering members here must be matched on
/// the peer.
/// </summary>
public enum StatusBarState { OK, IN_PROGRESS, ERROR, DISABLED, DISABLED_BY_REMOTE_OR_ADMIN }
public enum RunType { Run, Debug }
public enum DpaCancelReason { UserRequest, EtwSessionIsNoMoreAvailable }

/// <summary>What the front end reports about the analysis: a cancelled run and the notification's use.</summary>
public class DpaStatistics : RdBindableBase {
    public RdSignal<DpaCancelledArgs> ReportDpaCancelled { get; }
    public RdSignal<Unit> IssuesNotificationShown { get; }
    public RdSignal<Unit> IssuesFromNotificationOpened { get; }
    public RdSignal<Unit> HelpFromNotificationOpened { get; }

    public DpaStatistics() {
        ReportDpaCancelled = this.Child("reportDpaCancelled", new RdSignal<DpaCancelledArgs>(DpaCancelledArgs.Read, DpaCancelledArgs.Write));
        IssuesNotificationShown = this.Child("issuesNotificationShown", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
        IssuesFromNotificationOpened = this.Child("issuesFromNotificationOpened", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
        HelpFromNotificationOpened = this.Child("helpFromNotificationOpened", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
    }
}

public sealed record DpaCancelledArgs(RunType RunType, DpaCancelReason Reason) {
    /// <summary>
    /// Reads the run type before the reason, the same order in which Write puts them on the wire.
    /// </summary>
    public static CtxReadDelegate<DpaCancelledArgs> Read = (ctx, reader) =>
        new DpaCancelledArgs(Serializers.ReadEnum<RunType>(ctx, reader), Serializers.ReadEnum<DpaCancelReason>(ctx, reader));
    public static CtxWriteDelegate<DpaCancelledArgs> Write = (ctx, writer, value) => {
        Serializers.WriteEnum(ctx, writer, value.RunType);
        Serializers.WriteEnum(ctx, writer, value.Reason);
    };
}

/// <summary>An icon as the front end draws it: the name of the platform's icon.</summary>
public sealed record IconModel(string Name) {
    public static CtxReadDelegate<IconModel> Read = (ctx, reader) => new IconModel(reader.ReadString());
    public static CtxWriteDelegate<IconModel> Write = (ctx, writer, value) => writer.Write(value.Name);
}

/// <summary>The status bar indicator: its icons (several make an animation), tooltip, issue counts and state.</summary>
public sealed record StatusBarInfo(List<IconModel> Icons, string Tooltip, int IssuesCount, int AllocationIssuesCount, int SqlIssuesCount,
    int AspIssuesCount, StatusBarState State) {
    /// <summary>
    /// Reads the icon list first, then the tooltip, the four counts in declaration order and the
    /// state last; this mirrors Write, because the stream carries no field names.
    /// </summary>
    public static CtxReadDelegate<StatusBarInfo> Read = (ctx, reader) => new StatusBarInfo(SerializersEx.List(IconModel.Read)(ctx, reader),
        reader.ReadString(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), Serializers.ReadEnum<StatusBarState>(ctx, reader));
    public static CtxWriteDelegate<StatusBarInfo> Write = (ctx, writer, value) => {
        SerializersEx.List(IconModel.Write)(ctx, writer, value.Icons);
        writer.Write(value.Tooltip);
        writer.Write(value.IssuesCount);
        writer.Write(value.AllocationIssuesCount);
        writer.Write(value.SqlIssuesCount);
        writer.Write(value.AspIssuesCount);
        Serializers.WriteEnum(ctx, writer, value.State);
    };

    /// <summary>
    /// For state OK, tooltip Ready, counts 3, 1, 2, 0 and one icon named x, this gives: OK 'Ready'
    /// issues 3 (allocation 1, sql 2, asp 0) [IconModel { Name = x }].
    /// </summary>
    public override string ToString() =>
        $"{State} '{Tooltip}' issues {IssuesCount} (allocation {AllocationIssuesCount}, sql {SqlIssuesCount}, asp {AspIssuesCount}) [{string.Join(", ", Icons)}]";
}

/// <summary>A solution configuration as the front end names it.</summary>
public sealed record RdConfigurationAndPlatform(string Configuration, string Platform);
}
