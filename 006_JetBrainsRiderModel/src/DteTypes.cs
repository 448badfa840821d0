using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.Rider.Model {
/// <summary>
/// Root of the DTE model tree. Its types are plain values with fixed layouts and no subtypes, so
/// there is nothing to register for polymorphic reading: registering the root only marks it done.
/// </summary>
public static class DteRoot {
    public static void RegisterDeclaredTypesSerializers(ISerializers serializers) {}
}

/// <summary>
/// Handles of the objects the peer holds: the id means something only on the side that gave it.
/// </summary>
public sealed record ProjectModel(int Id) {
    public static CtxReadDelegate<ProjectModel> Read = (ctx, reader) => new ProjectModel(reader.ReadInt());
    public static CtxWriteDelegate<ProjectModel> Write = (ctx, writer, value) => writer.Write(value.Id);
}

public sealed record ProjectItemModel(int Id) {
    public static CtxReadDelegate<ProjectItemModel> Read = (ctx, reader) => new ProjectItemModel(reader.ReadInt());
    public static CtxWriteDelegate<ProjectItemModel> Write = (ctx, writer, value) => writer.Write(value.Id);
}

public sealed record CodeElementModel(int Id) {
    public static CtxReadDelegate<CodeElementModel> Read = (ctx, reader) => new CodeElementModel(reader.ReadInt());
    public static CtxWriteDelegate<CodeElementModel> Write = (ctx, writer, value) => writer.Write(value.Id);
}

public sealed record Project_set_NameRequest(ProjectModel Model, string Name) {
    public static CtxReadDelegate<Project_set_NameRequest> Read = (ctx, reader) => new Project_set_NameRequest(ProjectModel.Read(ctx, reader), reader.ReadString());
    public static CtxWriteDelegate<Project_set_NameRequest> Write = (ctx, writer, value) => { ProjectModel.Write(ctx, writer, value.Model); writer.Write(value.Name); };
}

public sealed record ProjectItem_set_NameRequest(ProjectItemModel Model, string Name) {
    public static CtxReadDelegate<ProjectItem_set_NameRequest> Read = (ctx, reader) => new ProjectItem_set_NameRequest(ProjectItemModel.Read(ctx, reader), reader.ReadString());
    public static CtxWriteDelegate<ProjectItem_set_NameRequest> Write = (ctx, writer, value) => { ProjectItemModel.Write(ctx, writer, value.Model); writer.Write(value.Name); };
}

public enum ProjectItemKindModel { PhysicalFile, PhysicalFolder, VirtualFolder, Unknown }

public enum LanguageModel { CSharp, VisualBasic, Unknown }

public enum Access { Public, Private, Protected, Internal, ProtectedInternal }
}
