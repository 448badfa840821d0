/*
 * Serializable values that the IDE backend, its front end and the editor's side exchange through
 * the link models: log events, link requests and their responses, class, method and blueprint
 * references, connection details, plugin install details and playback results. Every record
 * carries a static Read and Write delegate pair that the protocol calls. Composite records build
 * on the delegates of their parts, so FString.Read and Write sit under most of them. ILinkResponse
 * values go through the serializers on which IdeRoot.RegisterDeclaredTypesSerializers registers
 * the four response subtypes.
 */
using JetBrains.Rd;

// Values exchanged by the link models. Each Write puts the fields in declaration order and its Read
// takes them back in the same order; link responses are written with their type, so a response
// subtype this side does not know is read as ILinkResponse_Unknown.
namespace RiderPlugin.UnrealLink.Model
{
	/// <summary>A string of the editor's side.</summary>
	public sealed record FString(string Data)
	{
		/// <summary>
		/// Read takes the plain string straight into the record and Write emits only Data, so on
		/// the wire an FString is a bare string.
		/// </summary>
		public static CtxReadDelegate<FString> Read = (ctx, reader) => new FString(reader.ReadString());
		public static CtxWriteDelegate<FString> Write = (ctx, writer, value) => writer.Write(value.Data);
		/// <summary>
		/// Returning the raw text lets an FString drop into string interpolation without the
		/// record's default member listing.
		/// </summary>
		public override string ToString() => Data;
	}

	public sealed record UnrealLogEvent(FString Category, FString Verbosity, FString Text)
	{
		/// <summary>
		/// The three FString reads run left to right, as C# evaluates arguments, and that is what
		/// ties Category, Verbosity and Text to the order in which Write emits them.
		/// </summary>
		public static CtxReadDelegate<UnrealLogEvent> Read = (ctx, reader) => new UnrealLogEvent(FString.Read(ctx, reader), FString.Read(ctx, reader), FString.Read(ctx, reader));
		public static CtxWriteDelegate<UnrealLogEvent> Write = (ctx, writer, value) =>
		{
			FString.Write(ctx, writer, value.Category);
			FString.Write(ctx, writer, value.Verbosity);
			FString.Write(ctx, writer, value.Text);
		};
	}

	/// <summary>A piece of log text that may name a file, class or blueprint.</summary>
	public sealed record LinkRequest(FString Data)
	{
		public static CtxReadDelegate<LinkRequest> Read = (ctx, reader) => new LinkRequest(FString.Read(ctx, reader));
		public static CtxWriteDelegate<LinkRequest> Write = (ctx, writer, value) => FString.Write(ctx, writer, value.Data);
	}

	public abstract record ILinkResponse
	{
		/// <summary>
		/// Both delegates hand off to the context's serializers, which write a type marker before
		/// the value and look the subtype up again on reading. The base record has no fields of its
		/// own.
		/// </summary>
		public static CtxReadDelegate<ILinkResponse> Read = (ctx, reader) => ctx.Serializers.ReadPolymorphic<ILinkResponse>(ctx, reader);
		public static CtxWriteDelegate<ILinkResponse> Write = (ctx, writer, value) => ctx.Serializers.WritePolymorphic(ctx, writer, value);
	}

	public sealed record LinkResponseBlueprint(FString FullPath) : ILinkResponse
	{
		/// <summary>
		/// The new modifier hides the base Read and Write, so each subtype has a typed pair to
		/// register. Calling ILinkResponse.Read instead goes through the polymorphic path.
		/// </summary>
		public new static CtxReadDelegate<LinkResponseBlueprint> Read = (ctx, reader) => new LinkResponseBlueprint(FString.Read(ctx, reader));
		public new static CtxWriteDelegate<LinkResponseBlueprint> Write = (ctx, writer, value) => FString.Write(ctx, writer, value.FullPath);
	}

	public sealed record LinkResponseFilePath(FString FullPath) : ILinkResponse
	{
		public new static CtxReadDelegate<LinkResponseFilePath> Read = (ctx, reader) => new LinkResponseFilePath(FString.Read(ctx, reader));
		public new static CtxWriteDelegate<LinkResponseFilePath> Write = (ctx, writer, value) => FString.Write(ctx, writer, value.FullPath);
	}

	public sealed record LinkResponseUnresolved : ILinkResponse
	{
		/// <summary>
		/// This record has no fields, so the type marker alone carries the case: Read builds a
		/// fresh instance without touching the reader, and Write emits nothing.
		/// </summary>
		public new static CtxReadDelegate<LinkResponseUnresolved> Read = (ctx, reader) => new LinkResponseUnresolved();
		public new static CtxWriteDelegate<LinkResponseUnresolved> Write = (ctx, writer, value) => { };
	}

	public sealed record ILinkResponse_Unknown : ILinkResponse
	{
		public new static CtxReadDelegate<ILinkResponse_Unknown> Read = (ctx, reader) => new ILinkResponse_Unknown();
		public new static CtxWriteDelegate<ILinkResponse_Unknown> Write = (ctx, writer, value) => { };
	}

	public sealed record UClass(FString Name)
	{
		public static CtxReadDelegate<UClass> Read = (ctx, reader) => new UClass(FString.Read(ctx, reader));
		public static CtxWriteDelegate<UClass> Write = (ctx, writer, value) => FString.Write(ctx, writer, value.Name);
	}

	public sealed record MethodReference(UClass Class, FString Method)
	{
		/// <summary>
		/// UClass.Read takes one string for the class name, then FString.Read takes the method
		/// name, matching the two steps of Write below.
		/// </summary>
		public static CtxReadDelegate<MethodReference> Read = (ctx, reader) => new MethodReference(UClass.Read(ctx, reader), FString.Read(ctx, reader));
		public static CtxWriteDelegate<MethodReference> Write = (ctx, writer, value) =>
		{
			UClass.Write(ctx, writer, value.Class);
			FString.Write(ctx, writer, value.Method);
		};
	}

	public sealed record BlueprintReference(FString PathName)
	{
		public static CtxReadDelegate<BlueprintReference> Read = (ctx, reader) => new BlueprintReference(FString.Read(ctx, reader));
		public static CtxWriteDelegate<BlueprintReference> Write = (ctx, writer, value) => FString.Write(ctx, writer, value.PathName);
	}

	public sealed record ConnectionInfo(string ProjectName, string EngineVersion)
	{
		/// <summary>
		/// Unlike the FString-based records, these two values are bare strings, read with
		/// reader.ReadString in the order ProjectName, then EngineVersion.
		/// </summary>
		public static CtxReadDelegate<ConnectionInfo> Read = (ctx, reader) => new ConnectionInfo(reader.ReadString(), reader.ReadString());
		public static CtxWriteDelegate<ConnectionInfo> Write = (ctx, writer, value) =>
		{
			writer.Write(value.ProjectName);
			writer.Write(value.EngineVersion);
		};
	}

	public sealed record EditorPluginOutOfSync(string InstalledVersion, string RequiredVersion)
	{
		public static CtxReadDelegate<EditorPluginOutOfSync> Read = (ctx, reader) => new EditorPluginOutOfSync(reader.ReadString(), reader.ReadString());
		public static CtxWriteDelegate<EditorPluginOutOfSync> Write = (ctx, writer, value) =>
		{
			writer.Write(value.InstalledVersion);
			writer.Write(value.RequiredVersion);
		};
	}

	public sealed record InstallPluginDescription(string Location, bool ForceInstall)
	{
		/// <summary>
		/// A bool follows the location string, and Read takes them back as string then bool.
		/// </summary>
		public static CtxReadDelegate<InstallPluginDescription> Read = (ctx, reader) => new InstallPluginDescription(reader.ReadString(), reader.ReadBool());
		public static CtxWriteDelegate<InstallPluginDescription> Write = (ctx, writer, value) =>
		{
			writer.Write(value.Location);
			writer.Write(value.ForceInstall);
		};
	}

	public enum PlayState { Idle, Play, Pause }

	/// <summary>The editor's reply to a playback request, by the request's id.</summary>
	public sealed record RequestResultBase(int RequestID)
	{
		public static CtxReadDelegate<RequestResultBase> Read = (ctx, reader) => new RequestResultBase(reader.ReadInt());
		public static CtxWriteDelegate<RequestResultBase> Write = (ctx, writer, value) => writer.Write(value.RequestID);
	}

	public sealed record InstallMessage(string Text, bool IsError)
	{
		/// <summary>
		/// Text is written first and IsError second, and they are read back as a string, then a
		/// bool.
		/// </summary>
		public static CtxReadDelegate<InstallMessage> Read = (ctx, reader) => new InstallMessage(reader.ReadString(), reader.ReadBool());
		public static CtxWriteDelegate<InstallMessage> Write = (ctx, writer, value) =>
		{
			writer.Write(value.Text);
			writer.Write(value.IsError);
		};
	}
}
