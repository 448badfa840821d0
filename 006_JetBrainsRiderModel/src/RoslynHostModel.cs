/*
 * Declares both sides of the code-analysis link. The front end's model hangs on the solution and
 * holds flags, dumps, errors and a call that returns a profiling session. The worker's root holds
 * one project session, whose maps nest projects, their contents and the analyzers. Bindable models
 * get their serializers through lambdas that name their owner, while records write a fixed list of
 * fields. The ModelEx helpers set the defaults that both namespaces share. The two
 * PerformedActionInfo records use the same two-string layout.
 */
using System;
using JetBrains.Core;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Roslyn.Host.Models;

// The models of the code-analysis worker link: the front end's model, an extension of the IDE's
// solution, and the worker's model with its session, projects and analyzers. Models held as values
// (a session, a project, an analyzer) travel as their ids and are bound on both ends.
namespace JetBrains.Rider.Model {
public class RoslynFrontendModel : RdExtBase {
    public RdProperty<bool> AnalyzersPresent { get; }
    public RdProperty<bool> RoslynEnabled { get; }
    public RdProperty<bool> RoslynAnalyzersEnabled { get; }
    public RdProperty<BackendHotReloadManagerModel> HotReloadBackendSession { get; }
    public RdProperty<int?> CurrentRoslynProcessPid { get; }
    public RdProperty<PerformedActionInfo> LastPerformedAction { get; }
    public RdCall<Unit, string> DumpProjectModel { get; }
    public RdCall<string, Unit> DumpDocuments { get; }
    public RdProperty<RoslynStatusIcon> StatusBarIcon { get; }
    public RdProperty<bool> RoslynReady { get; }
    public RdList<RoslynBackendToFrontendError> RoslynErrors { get; }
    public RdCall<ProfilingSessionArg, ProfilingSession> StartProfilingSession { get; }
    public RdProperty<bool> SelfProfilingModelIsReady { get; }

    public RoslynFrontendModel() {
        AnalyzersPresent = this.Child("analyzersPresent", ModelEx.BoolProperty());
        RoslynEnabled = this.Child("roslynEnabled", ModelEx.BoolProperty());
        RoslynAnalyzersEnabled = this.Child("roslynAnalyzersEnabled", ModelEx.BoolProperty());
        // The serializers get a lambda rather than the property itself. This argument list runs
        // before HotReloadBackendSession is assigned, so reading the property here would pass
        // null; the lambda reads it only once the serializer runs.
        HotReloadBackendSession = this.Child("hotReloadBackendSession", new RdProperty<BackendHotReloadManagerModel>(
            RdBindableValue.Read(() => HotReloadBackendSession, BackendHotReloadManagerModel.Read),
            RdBindableValue.Write(() => HotReloadBackendSession, BackendHotReloadManagerModel.Write), null));
        // Starts as null. The nullable serializers let the property hold and send null as well as
        // a pid.
        CurrentRoslynProcessPid = this.Child("currentRoslynProcessPid", new RdProperty<int?>(
            SerializersEx.NullableStruct<int>(Serializers.ReadInt), SerializersEx.NullableStruct<int>(Serializers.WriteInt), null));
        // Resolves to this namespace's PerformedActionInfo, not the one in
        // JetBrains.Roslyn.Host.Models that the file imports: a namespace's own types win over the
        // file's using directives. Starts as null.
        LastPerformedAction = this.Child("lastPerformedAction", new RdProperty<PerformedActionInfo>(
            SerializersEx.NullableClass(PerformedActionInfo.Read), SerializersEx.NullableClass(PerformedActionInfo.Write), null));
        // The answer uses the plain string serializers, unlike the coverage model's SaveData,
        // which wraps them for null.
        DumpProjectModel = this.Child("dumpProjectModel", new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadString, Serializers.WriteString));
        // Takes a string and answers with Unit, so the caller awaits completion only.
        DumpDocuments = this.Child("dumpDocuments", new RdCall<string, Unit>(Serializers.ReadString, Serializers.WriteString, Serializers.ReadVoid, Serializers.WriteVoid));
        // Null until an icon is set; the nullable serializers let it be cleared again.
        StatusBarIcon = this.Child("statusBarIcon", new RdProperty<RoslynStatusIcon>(
            SerializersEx.NullableClass(RoslynStatusIcon.Read), SerializersEx.NullableClass(RoslynStatusIcon.Write), null));
        RoslynReady = this.Child("roslynReady", ModelEx.BoolProperty());
        // This is a list, so two errors with equal fields stay as separate entries.
        RoslynErrors = this.Child("roslynErrors", new RdList<RoslynBackendToFrontendError>(RoslynBackendToFrontendError.Read, RoslynBackendToFrontendError.Write));
        // The answer is a bindable ProfilingSession. Its serializers reach the call through a
        // lambda for the same construction-order reason as HotReloadBackendSession.
        StartProfilingSession = this.Child("startProfilingSession", new RdCall<ProfilingSessionArg, ProfilingSession>(ProfilingSessionArg.Read, ProfilingSessionArg.Write,
            RdBindableValue.Read(() => StartProfilingSession, ProfilingSession.Read), RdBindableValue.Write(() => StartProfilingSession, ProfilingSession.Write)));
        SelfProfilingModelIsReady = this.Child("selfProfilingModelIsReady", ModelEx.BoolProperty());
    }
}

public static class SolutionRoslynFrontendModelEx {
    public static RoslynFrontendModel GetRoslynFrontendModel(this Solution solution) =>
        solution.GetOrCreateExtension("roslynFrontendModel", () => new RoslynFrontendModel());
}

public enum Status { Active, Terminated }

/// <summary>A hot reload session of the front end, tracked by the backend while it lasts.</summary>
public class BackendHotReloadManagerModel : RdBindableBase {
    /// <summary>
    /// Inside a type argument only types are looked up, so RdProperty&lt;Status&gt; names the enum
    /// even though this property shares its name.
    /// </summary>
    public RdProperty<Status> Status { get; }

    public BackendHotReloadManagerModel() {
        // Unlike the ModelEx helpers, this property is given no initial value.
        Status = this.Child("status", new RdProperty<Status>(Serializers.ReadEnum<Status>, Serializers.WriteEnum<Status>));
    }

    /// <summary>
    /// The model has no plain fields of its own, so the reader just constructs a new instance whose
    /// children start empty, and NoFields serves as the matching writer.
    /// </summary>
    public static CtxReadDelegate<BackendHotReloadManagerModel> Read = RdBindableValue.Create(() => new BackendHotReloadManagerModel());
    public static CtxWriteDelegate<BackendHotReloadManagerModel> Write = RdBindableValue.NoFields<BackendHotReloadManagerModel>();
}

/// <summary>A profiling session of the worker, as the front end sees it.</summary>
public class ProfilingSession : RdBindableBase {
    public RdProperty<string> Status { get; }
    public RdProperty<string> Result { get; }
    public RdSignal<Unit> Stop { get; }

    public ProfilingSession() {
        Status = this.Child("status", ModelEx.StringProperty());
        Result = this.Child("result", ModelEx.StringProperty());
        // The signal carries Unit, so firing it sends the event alone, with no data.
        Stop = this.Child("stop", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
    }

    public static CtxReadDelegate<ProfilingSession> Read = RdBindableValue.Create(() => new ProfilingSession());
    public static CtxWriteDelegate<ProfilingSession> Write = RdBindableValue.NoFields<ProfilingSession>();
}

/// <summary>
/// ProfilingType is written first, then SnapshotDirectory. The worker's SelfProfileModel takes this
/// same record as its argument.
/// </summary>
public sealed record ProfilingSessionArg(string ProfilingType, string SnapshotDirectory) {
    public static CtxReadDelegate<ProfilingSessionArg> Read = (ctx, reader) => new ProfilingSessionArg(reader.ReadString(), reader.ReadString());
    public static CtxWriteDelegate<ProfilingSessionArg> Write = (ctx, writer, value) => { writer.Write(value.ProfilingType); writer.Write(value.SnapshotDirectory); };
}

public sealed record PerformedActionInfo(string Action, string Text) {
    public static CtxReadDelegate<PerformedActionInfo> Read = (ctx, reader) => new PerformedActionInfo(reader.ReadString(), reader.ReadString());
    public static CtxWriteDelegate<PerformedActionInfo> Write = (ctx, writer, value) => { writer.Write(value.Action); writer.Write(value.Text); };
}

/// <summary>
/// The two bools go first and the tooltip last, in declaration order.
/// </summary>
public sealed record RoslynStatusIcon(bool IsBusy, bool HasIssues, string Tooltip) {
    public static CtxReadDelegate<RoslynStatusIcon> Read = (ctx, reader) => new RoslynStatusIcon(reader.ReadBool(), reader.ReadBool(), reader.ReadString());
    public static CtxWriteDelegate<RoslynStatusIcon> Write = (ctx, writer, value) => { writer.Write(value.IsBusy); writer.Write(value.HasIssues); writer.Write(value.Tooltip); };
}

/// <summary>
/// IsError comes last and separates errors from lesser messages in the same list.
/// </summary>
public sealed record RoslynBackendToFrontendError(string ProjectName, string Text, bool IsError) {
    public static CtxReadDelegate<RoslynBackendToFrontendError> Read = (ctx, reader) => new RoslynBackendToFrontendError(reader.ReadString(), reader.ReadString(), reader.ReadBool());
    public static CtxWriteDelegate<RoslynBackendToFrontendError> Write = (ctx, writer, value) => { writer.Write(value.ProjectName); writer.Write(value.Text); writer.Write(value.IsError); };
}

internal static class ModelEx {
    /// <summary>
    /// Each call builds a new property, so every child gets its own instance; the default is false.
    /// </summary>
    public static RdProperty<bool> BoolProperty() => new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false);
    /// <summary>
    /// Defaults to null, and both serializers accept null, so the property can be cleared again
    /// after it is set.
    /// </summary>
    public static RdProperty<string> StringProperty() => new RdProperty<string>(SerializersEx.NullableClass<string>(Serializers.ReadString), SerializersEx.NullableClass<string>(Serializers.WriteString), null);
}
}

namespace JetBrains.Roslyn.Host {
using JetBrains.Rider.Model;

/// <summary>The worker's root model.</summary>
public class RoslynModel : RdExtBase {
    /// <summary>
    /// Holds at most one project session at a time. Setting a new value swaps in another session
    /// along with its maps.
    /// </summary>
    public RdProperty<RoslynProjectSession> Session { get; }
    public RdProperty<SelfProfileModel> SelfProfileModel { get; }

    public RoslynModel() {
        Session = this.Child("session", new RdProperty<RoslynProjectSession>(
            RdBindableValue.Read(() => Session, RoslynProjectSession.Read), RdBindableValue.Write(() => Session, RoslynProjectSession.Write), null));
        // Models. names the type here, because in this class the plain name is also this property.
        SelfProfileModel = this.Child("selfProfileModel", new RdProperty<SelfProfileModel>(
            RdBindableValue.Read(() => SelfProfileModel, Models.SelfProfileModel.Read), RdBindableValue.Write(() => SelfProfileModel, Models.SelfProfileModel.Write), null));
    }
}
}

namespace JetBrains.Roslyn.Host.Models {
using JetBrains.Rider.Model;

public enum ChangeState { Ready, Scheduled }

public enum ApplyingChangeState { Ready, Scheduled }

public enum RoslynSeverity { Info, Warning, Error }

/// <summary>The worker's view of the open solution.</summary>
public class RoslynProjectSession : RdBindableBase {
    /// <summary>
    /// This is the Models namespace's own PerformedActionInfo, which is not the same type as the
    /// front end's record despite sharing its layout.
    /// </summary>
    public RdProperty<PerformedActionInfo> LastPerformedAction { get; }
    public RdCall<Unit, string> DumpProjectModel { get; }
    public RdCall<string, Unit> DumpDocuments { get; }
    public RdMap<int, RunningTask> RunningTasks { get; }
    /// <summary>
    /// ChangeState and ApplyingChangeState have the same members but are separate enum types, so
    /// converting one to the other needs a cast.
    /// </summary>
    public RdProperty<ChangeState> ChangeState { get; }
    public RdProperty<ApplyingChangeState> ApplyingChangeState { get; }
    public RdMap<string, RoslynProjectModel> Projects { get; }
    public RdMap<string, RoslynAnalyzer> Analyzers { get; }

    public RoslynProjectSession() {
        LastPerformedAction = this.Child("lastPerformedAction", new RdProperty<PerformedActionInfo>(
            SerializersEx.NullableClass(PerformedActionInfo.Read), SerializersEx.NullableClass(PerformedActionInfo.Write), null));
        DumpProjectModel = this.Child("dumpProjectModel", new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadString, Serializers.WriteString));
        DumpDocuments = this.Child("dumpDocuments", new RdCall<string, Unit>(Serializers.ReadString, Serializers.WriteString, Serializers.ReadVoid, Serializers.WriteVoid));
        // RunningTask carries only a name, so the int key is what keeps two tasks with the same
        // name apart.
        RunningTasks = this.Child("runningTasks", new RdMap<int, RunningTask>(Serializers.ReadInt, Serializers.WriteInt, RunningTask.Read, RunningTask.Write));
        ChangeState = this.Child("changeState", new RdProperty<ChangeState>(Serializers.ReadEnum<ChangeState>, Serializers.WriteEnum<ChangeState>));
        ApplyingChangeState = this.Child("applyingChangeState", new RdProperty<ApplyingChangeState>(Serializers.ReadEnum<ApplyingChangeState>, Serializers.WriteEnum<ApplyingChangeState>));
        // Each RoslynProjectModel value is bindable, so its Content map travels as a child of the
        // project's entry.
        Projects = this.Child("projects", new RdMap<string, RoslynProjectModel>(Serializers.ReadString, Serializers.WriteString, RoslynProjectModel.Read, RoslynProjectModel.Write));
        Analyzers = this.Child("analyzers", new RdMap<string, RoslynAnalyzer>(Serializers.ReadString, Serializers.WriteString, RoslynAnalyzer.Read, RoslynAnalyzer.Write));
    }

    public static CtxReadDelegate<RoslynProjectSession> Read = RdBindableValue.Create(() => new RoslynProjectSession());
    public static CtxWriteDelegate<RoslynProjectSession> Write = RdBindableValue.NoFields<RoslynProjectSession>();
}

/// <summary>A project as loaded by the worker, one content per target framework.</summary>
public class RoslynProjectModel : RdBindableBase {
    public Guid Guid { get; }
    public RdMap<string, RoslynProjectContentModel> Content { get; }

    /// <summary>
    /// The reader passes in the Guid it parsed; Content starts empty on both ends.
    /// </summary>
    public RoslynProjectModel(Guid guid) {
        Guid = guid;
        Content = this.Child("content", new RdMap<string, RoslynProjectContentModel>(Serializers.ReadString, Serializers.WriteString, RoslynProjectContentModel.Read, RoslynProjectContentModel.Write));
    }

    /// <summary>
    /// Guid.ToString writes 32 hex digits in five hyphen-separated groups, a form that Guid.Parse
    /// accepts. Any other text makes Parse throw a FormatException.
    /// </summary>
    public static CtxReadDelegate<RoslynProjectModel> Read = (ctx, reader) => new RoslynProjectModel(Guid.Parse(reader.ReadString()));
    public static CtxWriteDelegate<RoslynProjectModel> Write = (ctx, writer, value) => writer.Write(value.Guid.ToString());
}

public class RoslynProjectContentModel : RdBindableBase {
    public RdProperty<bool> LoadComplete { get; }
    public RdList<RoslynLoadMessage> LoadMessages { get; }

    /// <summary>
    /// Both children start empty: LoadComplete is false and LoadMessages has no entries.
    /// </summary>
    public RoslynProjectContentModel() {
        LoadComplete = this.Child("loadComplete", ModelEx.BoolProperty());
        LoadMessages = this.Child("loadMessages", new RdList<RoslynLoadMessage>(RoslynLoadMessage.Read, RoslynLoadMessage.Write));
    }

    public static CtxReadDelegate<RoslynProjectContentModel> Read = RdBindableValue.Create(() => new RoslynProjectContentModel());
    public static CtxWriteDelegate<RoslynProjectContentModel> Write = RdBindableValue.NoFields<RoslynProjectContentModel>();
}

public sealed record RoslynLoadMessage(string Text, RoslynSeverity Severity) {
    /// <summary>
    /// Text is written first, then the severity through WriteEnum, so both ends must declare the
    /// same RoslynSeverity members.
    /// </summary>
    public static CtxReadDelegate<RoslynLoadMessage> Read = (ctx, reader) => new RoslynLoadMessage(reader.ReadString(), Serializers.ReadEnum<RoslynSeverity>(ctx, reader));
    public static CtxWriteDelegate<RoslynLoadMessage> Write = (ctx, writer, value) => { writer.Write(value.Text); Serializers.WriteEnum(ctx, writer, value.Severity); };
}

public sealed record RunningTask(string Name) {
    public static CtxReadDelegate<RunningTask> Read = (ctx, reader) => new RunningTask(reader.ReadString());
    public static CtxWriteDelegate<RunningTask> Write = (ctx, writer, value) => writer.Write(value.Name);
}

/// <summary>
/// A separate record in this namespace with the same field order as the front end's, so the two
/// write identical bytes for equal values.
/// </summary>
public sealed record PerformedActionInfo(string Action, string Text) {
    public static CtxReadDelegate<PerformedActionInfo> Read = (ctx, reader) => new PerformedActionInfo(reader.ReadString(), reader.ReadString());
    public static CtxWriteDelegate<PerformedActionInfo> Write = (ctx, writer, value) => { writer.Write(value.Action); writer.Write(value.Text); };
}

/// <summary>An analyzer the worker found, with the projects and target frameworks that use it.</summary>
public class RoslynAnalyzer : RdBindableBase {
    public string DiagnosticId { get; }
    public string Assembly { get; }
    public string Title { get; }
    public string Description { get; }
    public string HelpLinkUrl { get; }
    /// <summary>
    /// Records compare by value, so adding the same project guid, name and framework twice leaves a
    /// single entry in this set.
    /// </summary>
    public RdSet<RoslynProjectToTargetFramework> Projects { get; }

    public RoslynAnalyzer(string diagnosticId, string assembly, string title, string description, string helpLinkUrl) {
        DiagnosticId = diagnosticId;
        Assembly = assembly;
        Title = title;
        Description = description;
        HelpLinkUrl = helpLinkUrl;
        Projects = this.Child("projects", new RdSet<RoslynProjectToTargetFramework>(RoslynProjectToTargetFramework.Read, RoslynProjectToTargetFramework.Write));
    }

    /// <summary>
    /// The five strings are read in the order Write sends them. The Projects set is not part of
    /// this value and arrives through its child.
    /// </summary>
    public static CtxReadDelegate<RoslynAnalyzer> Read = (ctx, reader) =>
        new RoslynAnalyzer(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString());
    public static CtxWriteDelegate<RoslynAnalyzer> Write = (ctx, writer, value) => {
        writer.Write(value.DiagnosticId);
        writer.Write(value.Assembly);
        writer.Write(value.Title);
        writer.Write(value.Description);
        writer.Write(value.HelpLinkUrl);
    };
}

public sealed record RoslynProjectToTargetFramework(Guid ProjectGuid, string ProjectName, string TargetFrameworkName) {
    /// <summary>
    /// The Guid goes as text, just as in RoslynProjectModel, so the same Parse rules apply to a
    /// malformed id.
    /// </summary>
    public static CtxReadDelegate<RoslynProjectToTargetFramework> Read = (ctx, reader) =>
        new RoslynProjectToTargetFramework(Guid.Parse(reader.ReadString()), reader.ReadString(), reader.ReadString());
    public static CtxWriteDelegate<RoslynProjectToTargetFramework> Write = (ctx, writer, value) => {
        writer.Write(value.ProjectGuid.ToString());
        writer.Write(value.ProjectName);
        writer.Write(value.TargetFrameworkName);
    };
}

public class SelfProfileModel : RdBindableBase {
    public RdCall<ProfilingSessionArg, SelfProfilingSession> StartProfilingSession { get; }

    public SelfProfileModel() {
        // The answer is a bindable SelfProfilingSession, reached through a lambda for the same
        // construction-order reason as the front end's StartProfilingSession.
        StartProfilingSession = this.Child("startProfilingSession", new RdCall<ProfilingSessionArg, SelfProfilingSession>(ProfilingSessionArg.Read, ProfilingSessionArg.Write,
            RdBindableValue.Read(() => StartProfilingSession, SelfProfilingSession.Read), RdBindableValue.Write(() => StartProfilingSession, SelfProfilingSession.Write)));
    }

    public static CtxReadDelegate<SelfProfileModel> Read = RdBindableValue.Create(() => new SelfProfileModel());
    public static CtxWriteDelegate<SelfProfileModel> Write = RdBindableValue.NoFields<SelfProfileModel>();
}

/// <summary>A profiling session of the worker: it starts profiling when the host is ready for its
/// status and result, and stops on request.</summary>
public class SelfProfilingSession : RdBindableBase {
    public RdProperty<string> Status { get; }
    public RdProperty<string> Result { get; }
    public RdSignal<Unit> ReadySignal { get; }
    public RdSignal<Unit> StopSignal { get; }

    public SelfProfilingSession() {
        Status = this.Child("status", ModelEx.StringProperty());
        Result = this.Child("result", ModelEx.StringProperty());
        // The wire names are "ready" and "stop", without the Signal suffix the properties carry;
        // the Ready and Stop methods below fire them.
        ReadySignal = this.Child("ready", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
        StopSignal = this.Child("stop", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
    }

    public void Ready() => ReadySignal.Fire(Unit.Instance);
    public void Stop() => StopSignal.Fire(Unit.Instance);

    /// <summary>
    /// Like the other bindable models here, it has no plain fields, so the reader only constructs
    /// an instance.
    /// </summary>
    public static CtxReadDelegate<SelfProfilingSession> Read = RdBindableValue.Create(() => new SelfProfilingSession());
    public static CtxWriteDelegate<SelfProfilingSession> Write = RdBindableValue.NoFields<SelfProfilingSession>();
}
}
