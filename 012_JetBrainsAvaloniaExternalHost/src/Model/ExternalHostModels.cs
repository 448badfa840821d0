/*
 * Declares the Rd protocol models through which an off-screen application and the IDE talk, each a
 * tree of named children built in its constructor, plus the records and enums those children
 * carry. Calls, signals, properties and maps are registered through this.Child under a name. Each
 * value's static Read and Write delegates fix its field order on the wire, so both ends have to
 * agree on the names and on the orders. DialogModel and MessageBoxModel bind themselves to a
 * protocol when they are constructed; the other models take no protocol in their constructors. The
 * ready signal carries the window ids and link names that MainToolWindowControl gets from
 * WindowToProtocolBinder.
 */
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.UIAutomation;

// The models an off-screen application binds with the IDE (the window management, readiness,
// action, logger, dialog, message box and background task models) and their values.
namespace JetBrains.Rider.Model {
public enum ExternalAppTheme { Light, Darcula, LightContrast, DarkContrast, HighContrast, FollowSystem }

public enum ExternalLogEntryType { Error, Warning, Information, Verbose, Trace }

public class WindowManagementModel : RdExtBase {
    /// <summary>
    /// A call whose request is empty (ReadVoid, WriteVoid) and whose response is a single string.
    /// </summary>
    public RdCall<Unit, string> PasteFromClipboard { get; }
    public RdSignal<string> CopyToClipboard { get; }
    /// <summary>
    /// Holds one ExternalAppTheme, serialized through ReadEnum and WriteEnum.
    /// </summary>
    public RdProperty<ExternalAppTheme> CurrentTheme { get; }

    /// <summary>
    /// The names passed to this.Child identify each member on the wire, so renaming a member on
    /// only one side leaves it without a counterpart.
    /// </summary>
    public WindowManagementModel() {
        PasteFromClipboard = this.Child("pasteFromClipboard", new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadString, Serializers.WriteString));
        CopyToClipboard = this.Child("copyToClipboard", new RdSignal<string>(Serializers.ReadString, Serializers.WriteString));
        CurrentTheme = this.Child("currentTheme", new RdProperty<ExternalAppTheme>(Serializers.ReadEnum<ExternalAppTheme>, Serializers.WriteEnum<ExternalAppTheme>));
    }
}

public class ExternalProcessReadinessModel : RdExtBase {
    public RdSignal<ProcessIsReady> Ready { get; }
    /// <summary>
    /// A Unit signal: firing it carries no payload, only the event itself.
    /// </summary>
    public RdSignal<Unit> TerminateLifetime { get; }

    public ExternalProcessReadinessModel() {
        Ready = this.Child("ready", new RdSignal<ProcessIsReady>(ProcessIsReady.Read, ProcessIsReady.Write));
        TerminateLifetime = this.Child("terminateLifetime", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
    }
}

/// <summary>
/// Carries the same three values that a MainToolWindowControl exposes. For application "App" and
/// window "Main", WindowToProtocolBinder names the links "App.Main.Input" and "App.Main.Render".
/// </summary>
public sealed record BackendStartupWindow(string Id, string InputProtocolLink, string ServerProtocolLink) {
    public static CtxReadDelegate<BackendStartupWindow> Read = (ctx, reader) => new BackendStartupWindow(reader.ReadString(), reader.ReadString(), reader.ReadString());
    public static CtxWriteDelegate<BackendStartupWindow> Write = (ctx, writer, value) => { writer.Write(value.Id); writer.Write(value.InputProtocolLink); writer.Write(value.ServerProtocolLink); };
}

public sealed record ProcessIsReady(BackendStartupWindow[] Windows) {
    /// <summary>
    /// SerializersEx.Array turns the element delegates into delegates for the whole array, so each
    /// window entry is written as its three strings in turn.
    /// </summary>
    public static CtxReadDelegate<ProcessIsReady> Read = (ctx, reader) => new ProcessIsReady(SerializersEx.Array(BackendStartupWindow.Read)(ctx, reader));
    public static CtxWriteDelegate<ProcessIsReady> Write = (ctx, writer, value) => SerializersEx.Array(BackendStartupWindow.Write)(ctx, writer, value.Windows);
}

/// <summary>The backend's actions the application may invoke.</summary>
public class ExternalActionBackendModel : RdExtBase {
}

public class ExternalAppLoggerModel : RdExtBase {
    public RdSignal<ExternalLogEntry> Message { get; }

    public ExternalAppLoggerModel() {
        Message = this.Child("message", new RdSignal<ExternalLogEntry>(ExternalLogEntry.Read, ExternalLogEntry.Write));
    }
}

public sealed record ExternalLogEntry(string Message, ExternalLogEntryType Type) {
    /// <summary>
    /// The message string goes first and the entry type second, through WriteEnum, so Read has to
    /// take them in that order.
    /// </summary>
    public static CtxReadDelegate<ExternalLogEntry> Read = (ctx, reader) => new ExternalLogEntry(reader.ReadString(), Serializers.ReadEnum<ExternalLogEntryType>(ctx, reader));
    public static CtxWriteDelegate<ExternalLogEntry> Write = (ctx, writer, value) => { writer.Write(value.Message); Serializers.WriteEnum(ctx, writer, value.Type); };
}

/// <summary>An action the IDE runs, with the context values it reads.</summary>
public sealed record ActionMessage(string ActionId, IntContextVal[] IntValues, StringContextVal[] StringValues, BooleanContextVal[] BooleanValues, ContextMenuValue ContextMenu);

/// <summary>
/// Each context value pairs an id with one typed value. ActionMessage keeps the int, string and
/// boolean values in separate arrays rather than in one mixed list.
/// </summary>
public sealed record IntContextVal(string Id, int Value);

public sealed record StringContextVal(string Id, string Value);

public sealed record BooleanContextVal(string Id, bool Value);

public sealed record ContextMenuValue(string Id, BaseActionDef ActionDef);

/// <summary>
/// Because the record is abstract, a ContextMenuValue's ActionDef is either an instance of some
/// derived record or null.
/// </summary>
public abstract record BaseActionDef(string Id, string Text);
}

namespace JetBrains.Rider.Model.UIAutomation {
/// <summary>
/// A file system path wrapped as one string. The dialog calls use it both for the initial directory
/// and for their results.
/// </summary>
public sealed record RdFileSystemPath(string Path) {
    public static CtxReadDelegate<RdFileSystemPath> Read = (ctx, reader) => new RdFileSystemPath(reader.ReadString());
    public static CtxWriteDelegate<RdFileSystemPath> Write = (ctx, writer, value) => writer.Write(value.Path);
}
}

namespace JetBrains.Rider.Model.Dialog {
/// <summary>File and folder dialogs the IDE shows for the application; an empty path or null is a cancel.</summary>
public class DialogModel : RdExtBase {
    /// <summary>
    /// Three of the four calls share the serializers that PathCall builds; the call for multiple
    /// files differs only in answering with a list.
    /// </summary>
    public RdCall<FileDialogParams, RdFileSystemPath> BrowseForOpenFolder { get; }
    public RdCall<FileDialogParams, RdFileSystemPath> BrowseForOpenFile { get; }
    public RdCall<FileDialogParams, List<RdFileSystemPath>> BrowseForOpenMultipleFiles { get; }
    public RdCall<FileDialogParams, RdFileSystemPath> BrowseForSaveFile { get; }

    public DialogModel(Lifetime lifetime, IProtocol protocol) {
        BrowseForOpenFolder = this.Child("browseForOpenFolder", PathCall());
        BrowseForOpenFile = this.Child("browseForOpenFile", PathCall());
        // NullableClass wraps the whole list, so the answer may be null as well as an empty list,
        // and ValueCanBeNull lets the call carry that null.
        BrowseForOpenMultipleFiles = this.Child("browseForOpenMultipleFiles", new RdCall<FileDialogParams, List<RdFileSystemPath>>(FileDialogParams.Read, FileDialogParams.Write,
            SerializersEx.NullableClass(SerializersEx.List(RdFileSystemPath.Read)), SerializersEx.NullableClass(SerializersEx.List(RdFileSystemPath.Write))) { ValueCanBeNull = true });
        BrowseForSaveFile = this.Child("browseForSaveFile", PathCall());
        // This runs after every child is registered, so the model is bound under the name
        // "DialogModel" for the given lifetime with all four calls in place.
        BindProtocolModel(protocol, "DialogModel", lifetime);
    }

    /// <summary>
    /// Builds a new RdCall on each invocation, so each of the three children gets its own instance.
    /// NullableClass around the path delegates, together with ValueCanBeNull, lets a dialog answer
    /// with null.
    /// </summary>
    private static RdCall<FileDialogParams, RdFileSystemPath> PathCall() =>
        new RdCall<FileDialogParams, RdFileSystemPath>(FileDialogParams.Read, FileDialogParams.Write,
            SerializersEx.NullableClass(RdFileSystemPath.Read), SerializersEx.NullableClass(RdFileSystemPath.Write)) { ValueCanBeNull = true };
}

public sealed record ChooseFileType(string DisplayName, List<string> Extensions) {
    /// <summary>
    /// The display name comes first, then the extensions as a list of strings in their given order.
    /// </summary>
    public static CtxReadDelegate<ChooseFileType> Read = (ctx, reader) => new ChooseFileType(reader.ReadString(), SerializersEx.List<string>(Serializers.ReadString)(ctx, reader));
    public static CtxWriteDelegate<ChooseFileType> Write = (ctx, writer, value) => { writer.Write(value.DisplayName); SerializersEx.List<string>(Serializers.WriteString)(ctx, writer, value.Extensions); };
}

public sealed record FileDialogParams(string Title, List<ChooseFileType> FileTypes, RdFileSystemPath InitialDirectory, string FileName) {
    /// <summary>
    /// The fields travel as Title, FileTypes, InitialDirectory, FileName. Only FileName goes
    /// through NullableClass, so it alone may be null. InitialDirectory goes through
    /// RdFileSystemPath.Write, which reads its Path directly, so it needs a non-null value.
    /// </summary>
    public static CtxReadDelegate<FileDialogParams> Read = (ctx, reader) => new FileDialogParams(reader.ReadString(), SerializersEx.List(ChooseFileType.Read)(ctx, reader),
        RdFileSystemPath.Read(ctx, reader), SerializersEx.NullableClass<string>(Serializers.ReadString)(ctx, reader));
    public static CtxWriteDelegate<FileDialogParams> Write = (ctx, writer, value) => {
        writer.Write(value.Title);
        SerializersEx.List(ChooseFileType.Write)(ctx, writer, value.FileTypes);
        RdFileSystemPath.Write(ctx, writer, value.InitialDirectory);
        SerializersEx.NullableClass<string>(Serializers.WriteString)(ctx, writer, value.FileName);
    };
}
}

namespace JetBrains.Rider.Model.MessageBox {
public class MessageBoxModel : RdExtBase {
    /// <summary>
    /// This model has no children of its own; the constructor only binds it under the name
    /// "MessageBoxModel" for the lifetime.
    /// </summary>
    public MessageBoxModel(Lifetime lifetime, IProtocol protocol) {
        BindProtocolModel(protocol, "MessageBoxModel", lifetime);
    }
}
}

namespace JetBrains.Rider.Model.BackgroundTask {
/// <summary>The application's background tasks the IDE shows with their progress, by task id.</summary>
public class BackgroundTasksModel : RdExtBase {
    /// <summary>
    /// Keyed by an int task id, with each entry's value written by BackgroundTaskModel.Write.
    /// </summary>
    public RdMap<int, BackgroundTaskModel> Tasks { get; }

    public BackgroundTasksModel() {
        Tasks = this.Child("tasks", new RdMap<int, BackgroundTaskModel>(Serializers.ReadInt, Serializers.WriteInt, BackgroundTaskModel.Read, BackgroundTaskModel.Write));
    }
}

/// <summary>
/// Icon, Title and IsCancelable are fixed at construction and travel in the map entry's value. The
/// four RdProperty children are not part of that value: they start at null, null, 0 and false and
/// then change as bound properties.
/// </summary>
public class BackgroundTaskModel : RdBindableBase {
    public string Icon { get; }
    public string Title { get; }
    public bool IsCancelable { get; }
    public RdProperty<string> Header { get; }
    public RdProperty<string> Description { get; }
    public RdProperty<double> Progress { get; }
    public RdProperty<bool> IsCancelled { get; }

    public BackgroundTaskModel(string icon, string title, bool isCancelable) {
        Icon = icon;
        Title = title;
        IsCancelable = isCancelable;
        // Header and Description use NullableClass serializers and start at null, so either may
        // stay unset.
        Header = this.Child("header", new RdProperty<string>(SerializersEx.NullableClass<string>(Serializers.ReadString), SerializersEx.NullableClass<string>(Serializers.WriteString), null));
        Description = this.Child("description", new RdProperty<string>(SerializersEx.NullableClass<string>(Serializers.ReadString), SerializersEx.NullableClass<string>(Serializers.WriteString), null));
        Progress = this.Child("progress", new RdProperty<double>(Serializers.ReadDouble, Serializers.WriteDouble, 0));
        IsCancelled = this.Child("isCancelled", new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false));
    }

    /// <summary>
    /// Icon is read through NullableClass and may be null, while Title and IsCancelable are plain
    /// values; the read order mirrors Write below.
    /// </summary>
    public static CtxReadDelegate<BackgroundTaskModel> Read = (ctx, reader) =>
        new BackgroundTaskModel(SerializersEx.NullableClass<string>(Serializers.ReadString)(ctx, reader), reader.ReadString(), reader.ReadBool());
    public static CtxWriteDelegate<BackgroundTaskModel> Write = (ctx, writer, value) => {
        SerializersEx.NullableClass<string>(Serializers.WriteString)(ctx, writer, value.Icon);
        writer.Write(value.Title);
        writer.Write(value.IsCancelable);
    };
}
}
