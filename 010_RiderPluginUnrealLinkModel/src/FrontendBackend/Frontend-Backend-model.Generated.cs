/*
 * Defines the replicated model that two processes share over the JetBrains Rd protocol: properties
 * that hold a value with a default, signals that carry one-off events, and calls that send a
 * request and get a response, each built with its own serializers. The internal parameterless
 * constructor builds every member and passes them by position to the private constructor. That
 * constructor rejects nulls, sets per-member flags and registers each member under a string key as
 * a bindable child. The public accessors then narrow each member to the role this side plays.
 * Register supplies the serializers for the polymorphic link-response types, and Print/ToString
 * render the whole model for diagnostics.
 */
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using System;
using System.Collections.Generic;

// ReSharper disable RedundantNameQualifier
// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace
// ReSharper disable UnusedParameter.Local
// ReSharper disable RedundantOverridenMember
// ReSharper disable UnusedMember.Local
// ReSharper disable PartialTypeWithSinglePart
// ReSharper disable PartialMethodWithSingleAccessor
namespace RiderPlugin.UnrealLink.Model.FrontendBackend
{
	/// <summary>
	/// Extension model holding 34 Rd members: ten properties, twenty-one signals and three calls.
	/// Every member is handed in already built, so the class only wires them together. RdExtBase
	/// gets the member list from BindableChildren and the type registration from Register.
	/// </summary>
	public class RdRiderModel : RdExtBase
	{
		/// <summary>
		/// Read/write delegates for the payloads that have no ready-made serializer. These are the
		/// List&lt;LinkRequest&gt; request of FilterLinkCandidates, its ILinkResponse[] response,
		/// and the PlayState enum. Being static initializers, they already exist when the internal
		/// constructor passes them to the RdCall and RdSignal instances.
		/// </summary>
		public static CtxReadDelegate<List<LinkRequest>> ReadLinkRequestList = SerializersEx.List<LinkRequest>(LinkRequest.Read);
		
		public static CtxReadDelegate<ILinkResponse[]> ReadILinkResponseArray = SerializersEx.Array<ILinkResponse>(ILinkResponse.Read);
		
		public static CtxReadDelegate<PlayState> ReadPlayState = Serializers.ReadEnum<PlayState>;


		/// <summary>
		/// Write-side counterparts of the readers above. Each pair is built from the same element
		/// serializer, so a list or array written here reads back with the matching reader.
		/// </summary>
		public static CtxWriteDelegate<List<LinkRequest>> WriteLinkRequestList = SerializersEx.List<LinkRequest>(LinkRequest.Write);
		
		public static CtxWriteDelegate<ILinkResponse[]> WriteILinkResponseArray = SerializersEx.Array<ILinkResponse>(ILinkResponse.Write);
		
		public static CtxWriteDelegate<PlayState> WritePlayState = Serializers.WriteEnum<PlayState>;
		
		/// <summary>
		/// Backing members, one per constructor parameter and one per bindable child. They are
		/// readonly because the set of members is fixed at construction and registered exactly
		/// once.
		/// </summary>
		private readonly RdProperty<int> _EditorId;
		private readonly RdSignal<UnrealLogEvent> _UnrealLog;
		private readonly RdCall<List<LinkRequest>, ILinkResponse[]> _FilterLinkCandidates;
		private readonly RdCall<MethodReference, bool> _IsMethodReference;
		private readonly RdSignal<MethodReference> _NavigateToMethod;
		private readonly RdSignal<UClass> _NavigateToClass;
		private readonly RdSignal<BlueprintReference> _OpenBlueprint;
		private readonly RdCall<int, bool> _AllowSetForegroundWindow;
		private readonly RdProperty<bool> _IsConnectedToUnrealEditor;
		private readonly RdProperty<bool> _IsUnrealEngineSolution;
		private readonly RdProperty<bool> _IsPreBuiltEngine;
		private readonly RdProperty<ConnectionInfo> _ConnectionInfo;
		private readonly RdSignal<EditorPluginOutOfSync> _OnEditorPluginOutOfSync;
		private readonly RdSignal<InstallPluginDescription> _InstallEditorPlugin;
		private readonly RdSignal<Unit> _RefreshProjects;
		private readonly RdSignal<Unit> _EnableAutoupdatePlugin;
		private readonly RdProperty<bool> _IsGameControlModuleInitialized;
		private readonly RdSignal<PlayState> _PlayStateFromEditor;
		private readonly RdSignal<int> _RequestPlayFromRider;
		private readonly RdSignal<int> _RequestPauseFromRider;
		private readonly RdSignal<int> _RequestResumeFromRider;
		private readonly RdSignal<int> _RequestStopFromRider;
		private readonly RdSignal<int> _RequestFrameSkipFromRider;
		private readonly RdSignal<RequestResultBase> _NotificationReplyFromEditor;
		private readonly RdSignal<int> _PlayModeFromEditor;
		private readonly RdSignal<int> _PlayModeFromRider;
		private readonly RdSignal<Unit> _RiderLinkInstallPanelInit;
		private readonly RdSignal<InstallMessage> _RiderLinkInstallMessage;
		private readonly RdSignal<bool> _InstallPluginFinished;
		private readonly RdProperty<bool> _RiderLinkInstallationInProgress;
		private readonly RdProperty<bool> _RefreshInProgress;
		private readonly RdProperty<bool> _IsUproject;
		private readonly RdProperty<bool> _IsInstallInfoAvailable;
		private readonly RdSignal<Unit> _CancelRiderLinkInstall;
		/// <summary>
		/// EditorId is exposed as a viewable property, so this side can both read and set it; its
		/// default from the internal constructor is 0.
		/// </summary>
		public IViewableProperty<int> EditorId => _EditorId;
		/// <summary>
		/// Exposed as ISignal, which allows both firing and advising, so these events can flow in
		/// either direction from this side.
		/// </summary>
		public ISignal<UnrealLogEvent> UnrealLog => _UnrealLog;
		/// <summary>
		/// Calls exposed as IRdEndpoint are answered here: this side sets the handler that turns a
		/// LinkRequest list into an ILinkResponse array, or a MethodReference into a bool.
		/// </summary>
		public IRdEndpoint<List<LinkRequest>, ILinkResponse[]> FilterLinkCandidates => _FilterLinkCandidates;
		public IRdEndpoint<MethodReference, bool> IsMethodReference => _IsMethodReference;
		public ISignal<MethodReference> NavigateToMethod => _NavigateToMethod;
		public ISignal<UClass> NavigateToClass => _NavigateToClass;
		public ISignal<BlueprintReference> OpenBlueprint => _OpenBlueprint;
		/// <summary>
		/// The one call exposed as IRdCall, so this side starts it with an int and awaits a bool
		/// rather than handling it.
		/// </summary>
		public IRdCall<int, bool> AllowSetForegroundWindow => _AllowSetForegroundWindow;
		
		/// <summary>
		/// <p>Is Connected To Unreal Editor.</p>
		/// </summary>
		public IViewableProperty<bool> IsConnectedToUnrealEditor => _IsConnectedToUnrealEditor;
		
		/// <summary>
		/// <p>Solution is engine.</p>
		/// </summary>
		public IViewableProperty<bool> IsUnrealEngineSolution => _IsUnrealEngineSolution;
		/// <summary>
		/// The bool properties default to false. ConnectionInfo is built without a default, so it
		/// has no value until one is set or arrives from the peer.
		/// </summary>
		public IViewableProperty<bool> IsPreBuiltEngine => _IsPreBuiltEngine;
		public IViewableProperty<ConnectionInfo> ConnectionInfo => _ConnectionInfo;
		/// <summary>
		/// Signals exposed only as void methods can be fired from here but not advised through this
		/// class, so this side only sends these events.
		/// </summary>
		public void OnEditorPluginOutOfSync(EditorPluginOutOfSync value) => _OnEditorPluginOutOfSync.Fire(value);
		/// <summary>
		/// Signals exposed only as ISource can be advised but not fired through this class, so this
		/// side only listens for these events.
		/// </summary>
		public ISource<InstallPluginDescription> InstallEditorPlugin => _InstallEditorPlugin;
		public ISource<Unit> RefreshProjects => _RefreshProjects;
		public ISource<Unit> EnableAutoupdatePlugin => _EnableAutoupdatePlugin;
		public IViewableProperty<bool> IsGameControlModuleInitialized => _IsGameControlModuleInitialized;
		public void PlayStateFromEditor(PlayState value) => _PlayStateFromEditor.Fire(value);
		public ISource<int> RequestPlayFromRider => _RequestPlayFromRider;
		public ISource<int> RequestPauseFromRider => _RequestPauseFromRider;
		public ISource<int> RequestResumeFromRider => _RequestResumeFromRider;
		public ISource<int> RequestStopFromRider => _RequestStopFromRider;
		public ISource<int> RequestFrameSkipFromRider => _RequestFrameSkipFromRider;
		public void NotificationReplyFromEditor(RequestResultBase value) => _NotificationReplyFromEditor.Fire(value);
		public void PlayModeFromEditor(int value) => _PlayModeFromEditor.Fire(value);
		public ISource<int> PlayModeFromRider => _PlayModeFromRider;
		public void RiderLinkInstallPanelInit() => _RiderLinkInstallPanelInit.Fire();
		public void RiderLinkInstallMessage(InstallMessage value) => _RiderLinkInstallMessage.Fire(value);
		public void InstallPluginFinished(bool value) => _InstallPluginFinished.Fire(value);
		public IViewableProperty<bool> RiderLinkInstallationInProgress => _RiderLinkInstallationInProgress;
		public IViewableProperty<bool> RefreshInProgress => _RefreshInProgress;
		public IViewableProperty<bool> IsUproject => _IsUproject;
		public IViewableProperty<bool> IsInstallInfoAvailable => _IsInstallInfoAvailable;
		public ISource<Unit> CancelRiderLinkInstall => _CancelRiderLinkInstall;
		/// <summary>
		/// The parameter order must match the argument order in the internal constructor exactly.
		/// Many parameters share a type (several RdProperty&lt;bool&gt;, RdSignal&lt;int&gt; and
		/// RdSignal&lt;Unit&gt;), so a misordering among those still compiles. The same-typed
		/// entries are built identically, so swapping them changes nothing today; giving one of
		/// them a different default or serializer would make the order matter.
		/// </summary>
		private RdRiderModel(RdProperty<int> editorId, RdSignal<UnrealLogEvent> unrealLog, RdCall<List<LinkRequest>, ILinkResponse[]> filterLinkCandidates, RdCall<MethodReference, bool> isMethodReference, RdSignal<MethodReference> navigateToMethod, RdSignal<UClass> navigateToClass, RdSignal<BlueprintReference> openBlueprint, RdCall<int, bool> allowSetForegroundWindow, RdProperty<bool> isConnectedToUnrealEditor, RdProperty<bool> isUnrealEngineSolution, RdProperty<bool> isPreBuiltEngine, RdProperty<ConnectionInfo> connectionInfo, RdSignal<EditorPluginOutOfSync> onEditorPluginOutOfSync, RdSignal<InstallPluginDescription> installEditorPlugin, RdSignal<Unit> refreshProjects, RdSignal<Unit> enableAutoupdatePlugin, RdProperty<bool> isGameControlModuleInitialized, RdSignal<PlayState> playStateFromEditor, RdSignal<int> requestPlayFromRider, RdSignal<int> requestPauseFromRider, RdSignal<int> requestResumeFromRider, RdSignal<int> requestStopFromRider, RdSignal<int> requestFrameSkipFromRider, RdSignal<RequestResultBase> notificationReplyFromEditor, RdSignal<int> playModeFromEditor, RdSignal<int> playModeFromRider, RdSignal<Unit> riderLinkInstallPanelInit, RdSignal<InstallMessage> riderLinkInstallMessage, RdSignal<bool> installPluginFinished, RdProperty<bool> riderLinkInstallationInProgress, RdProperty<bool> refreshInProgress, RdProperty<bool> isUproject, RdProperty<bool> isInstallInfoAvailable, RdSignal<Unit> cancelRiderLinkInstall)
		{
			// Each argument is checked before any assignment. A null member makes construction
			// fail at once with the parameter name, rather than failing later when the member is
			// bound or printed.
			if (editorId == null) throw new ArgumentNullException(nameof(editorId));
			if (unrealLog == null) throw new ArgumentNullException(nameof(unrealLog));
			if (filterLinkCandidates == null) throw new ArgumentNullException(nameof(filterLinkCandidates));
			if (isMethodReference == null) throw new ArgumentNullException(nameof(isMethodReference));
			if (navigateToMethod == null) throw new ArgumentNullException(nameof(navigateToMethod));
			if (navigateToClass == null) throw new ArgumentNullException(nameof(navigateToClass));
			if (openBlueprint == null) throw new ArgumentNullException(nameof(openBlueprint));
			if (allowSetForegroundWindow == null) throw new ArgumentNullException(nameof(allowSetForegroundWindow));
			if (isConnectedToUnrealEditor == null) throw new ArgumentNullException(nameof(isConnectedToUnrealEditor));
			if (isUnrealEngineSolution == null) throw new ArgumentNullException(nameof(isUnrealEngineSolution));
			if (isPreBuiltEngine == null) throw new ArgumentNullException(nameof(isPreBuiltEngine));
			if (connectionInfo == null) throw new ArgumentNullException(nameof(connectionInfo));
			if (onEditorPluginOutOfSync == null) throw new ArgumentNullException(nameof(onEditorPluginOutOfSync));
			if (installEditorPlugin == null) throw new ArgumentNullException(nameof(installEditorPlugin));
			if (refreshProjects == null) throw new ArgumentNullException(nameof(refreshProjects));
			if (enableAutoupdatePlugin == null) throw new ArgumentNullException(nameof(enableAutoupdatePlugin));
			if (isGameControlModuleInitialized == null) throw new ArgumentNullException(nameof(isGameControlModuleInitialized));
			if (playStateFromEditor == null) throw new ArgumentNullException(nameof(playStateFromEditor));
			if (requestPlayFromRider == null) throw new ArgumentNullException(nameof(requestPlayFromRider));
			if (requestPauseFromRider == null) throw new ArgumentNullException(nameof(requestPauseFromRider));
			if (requestResumeFromRider == null) throw new ArgumentNullException(nameof(requestResumeFromRider));
			if (requestStopFromRider == null) throw new ArgumentNullException(nameof(requestStopFromRider));
			if (requestFrameSkipFromRider == null) throw new ArgumentNullException(nameof(requestFrameSkipFromRider));
			if (notificationReplyFromEditor == null) throw new ArgumentNullException(nameof(notificationReplyFromEditor));
			if (playModeFromEditor == null) throw new ArgumentNullException(nameof(playModeFromEditor));
			if (playModeFromRider == null) throw new ArgumentNullException(nameof(playModeFromRider));
			if (riderLinkInstallPanelInit == null) throw new ArgumentNullException(nameof(riderLinkInstallPanelInit));
			if (riderLinkInstallMessage == null) throw new ArgumentNullException(nameof(riderLinkInstallMessage));
			if (installPluginFinished == null) throw new ArgumentNullException(nameof(installPluginFinished));
			if (riderLinkInstallationInProgress == null) throw new ArgumentNullException(nameof(riderLinkInstallationInProgress));
			if (refreshInProgress == null) throw new ArgumentNullException(nameof(refreshInProgress));
			if (isUproject == null) throw new ArgumentNullException(nameof(isUproject));
			if (isInstallInfoAvailable == null) throw new ArgumentNullException(nameof(isInstallInfoAvailable));
			if (cancelRiderLinkInstall == null) throw new ArgumentNullException(nameof(cancelRiderLinkInstall));
			// Plain positional assignment into the readonly backing fields. The flag settings and
			// child registration below depend on these fields, so they must come after it.
			_EditorId = editorId;
			_UnrealLog = unrealLog;
			_FilterLinkCandidates = filterLinkCandidates;
			_IsMethodReference = isMethodReference;
			_NavigateToMethod = navigateToMethod;
			_NavigateToClass = navigateToClass;
			_OpenBlueprint = openBlueprint;
			_AllowSetForegroundWindow = allowSetForegroundWindow;
			_IsConnectedToUnrealEditor = isConnectedToUnrealEditor;
			_IsUnrealEngineSolution = isUnrealEngineSolution;
			_IsPreBuiltEngine = isPreBuiltEngine;
			_ConnectionInfo = connectionInfo;
			_OnEditorPluginOutOfSync = onEditorPluginOutOfSync;
			_InstallEditorPlugin = installEditorPlugin;
			_RefreshProjects = refreshProjects;
			_EnableAutoupdatePlugin = enableAutoupdatePlugin;
			_IsGameControlModuleInitialized = isGameControlModuleInitialized;
			_PlayStateFromEditor = playStateFromEditor;
			_RequestPlayFromRider = requestPlayFromRider;
			_RequestPauseFromRider = requestPauseFromRider;
			_RequestResumeFromRider = requestResumeFromRider;
			_RequestStopFromRider = requestStopFromRider;
			_RequestFrameSkipFromRider = requestFrameSkipFromRider;
			_NotificationReplyFromEditor = notificationReplyFromEditor;
			_PlayModeFromEditor = playModeFromEditor;
			_PlayModeFromRider = playModeFromRider;
			_RiderLinkInstallPanelInit = riderLinkInstallPanelInit;
			_RiderLinkInstallMessage = riderLinkInstallMessage;
			_InstallPluginFinished = installPluginFinished;
			_RiderLinkInstallationInProgress = riderLinkInstallationInProgress;
			_RefreshInProgress = refreshInProgress;
			_IsUproject = isUproject;
			_IsInstallInfoAvailable = isInstallInfoAvailable;
			_CancelRiderLinkInstall = cancelRiderLinkInstall;
			
			// OptimizeNested is set on all ten properties. Their values are ints, bools or
			// ConnectionInfo data, which the Rd library then treats as plain values instead of
			// nested entities to bind.
			_EditorId.OptimizeNested = true;
			_IsConnectedToUnrealEditor.OptimizeNested = true;
			_IsUnrealEngineSolution.OptimizeNested = true;
			_IsPreBuiltEngine.OptimizeNested = true;
			_ConnectionInfo.OptimizeNested = true;
			_IsGameControlModuleInitialized.OptimizeNested = true;
			_RiderLinkInstallationInProgress.OptimizeNested = true;
			_RefreshInProgress.OptimizeNested = true;
			_IsUproject.OptimizeNested = true;
			_IsInstallInfoAvailable.OptimizeNested = true;
			
			// Async is set on six members: two properties, two calls and two signals. The Rd
			// library uses this flag to let those members be used outside the protocol's own
			// scheduler; the other members keep the default.
			_EditorId.Async = true;
			_FilterLinkCandidates.Async = true;
			_IsMethodReference.Async = true;
			_IsConnectedToUnrealEditor.Async = true;
			_RiderLinkInstallMessage.Async = true;
			_InstallPluginFinished.Async = true;
			// Each member is registered under a string key in the order it appears here. RdExtBase
			// binds them from BindableChildren under these keys, so renaming a key changes the
			// identity the peer must match. Every field is added exactly once, and none may be
			// added twice.
			BindableChildren.Add(new KeyValuePair<string, object>("editorId", _EditorId));
			BindableChildren.Add(new KeyValuePair<string, object>("unrealLog", _UnrealLog));
			BindableChildren.Add(new KeyValuePair<string, object>("filterLinkCandidates", _FilterLinkCandidates));
			BindableChildren.Add(new KeyValuePair<string, object>("isMethodReference", _IsMethodReference));
			BindableChildren.Add(new KeyValuePair<string, object>("navigateToMethod", _NavigateToMethod));
			BindableChildren.Add(new KeyValuePair<string, object>("navigateToClass", _NavigateToClass));
			BindableChildren.Add(new KeyValuePair<string, object>("openBlueprint", _OpenBlueprint));
			BindableChildren.Add(new KeyValuePair<string, object>("allowSetForegroundWindow", _AllowSetForegroundWindow));
			BindableChildren.Add(new KeyValuePair<string, object>("isConnectedToUnrealEditor", _IsConnectedToUnrealEditor));
			BindableChildren.Add(new KeyValuePair<string, object>("isUnrealEngineSolution", _IsUnrealEngineSolution));
			BindableChildren.Add(new KeyValuePair<string, object>("isPreBuiltEngine", _IsPreBuiltEngine));
			BindableChildren.Add(new KeyValuePair<string, object>("connectionInfo", _ConnectionInfo));
			BindableChildren.Add(new KeyValuePair<string, object>("onEditorPluginOutOfSync", _OnEditorPluginOutOfSync));
			BindableChildren.Add(new KeyValuePair<string, object>("installEditorPlugin", _InstallEditorPlugin));
			BindableChildren.Add(new KeyValuePair<string, object>("refreshProjects", _RefreshProjects));
			BindableChildren.Add(new KeyValuePair<string, object>("enableAutoupdatePlugin", _EnableAutoupdatePlugin));
			BindableChildren.Add(new KeyValuePair<string, object>("isGameControlModuleInitialized", _IsGameControlModuleInitialized));
			BindableChildren.Add(new KeyValuePair<string, object>("playStateFromEditor", _PlayStateFromEditor));
			BindableChildren.Add(new KeyValuePair<string, object>("requestPlayFromRider", _RequestPlayFromRider));
			BindableChildren.Add(new KeyValuePair<string, object>("requestPauseFromRider", _RequestPauseFromRider));
			BindableChildren.Add(new KeyValuePair<string, object>("requestResumeFromRider", _RequestResumeFromRider));
			BindableChildren.Add(new KeyValuePair<string, object>("requestStopFromRider", _RequestStopFromRider));
			BindableChildren.Add(new KeyValuePair<string, object>("requestFrameSkipFromRider", _RequestFrameSkipFromRider));
			BindableChildren.Add(new KeyValuePair<string, object>("notificationReplyFromEditor", _NotificationReplyFromEditor));
			BindableChildren.Add(new KeyValuePair<string, object>("playModeFromEditor", _PlayModeFromEditor));
			BindableChildren.Add(new KeyValuePair<string, object>("playModeFromRider", _PlayModeFromRider));
			BindableChildren.Add(new KeyValuePair<string, object>("riderLinkInstallPanelInit", _RiderLinkInstallPanelInit));
			BindableChildren.Add(new KeyValuePair<string, object>("riderLinkInstallMessage", _RiderLinkInstallMessage));
			BindableChildren.Add(new KeyValuePair<string, object>("installPluginFinished", _InstallPluginFinished));
			BindableChildren.Add(new KeyValuePair<string, object>("riderLinkInstallationInProgress", _RiderLinkInstallationInProgress));
			BindableChildren.Add(new KeyValuePair<string, object>("refreshInProgress", _RefreshInProgress));
			BindableChildren.Add(new KeyValuePair<string, object>("isUproject", _IsUproject));
			BindableChildren.Add(new KeyValuePair<string, object>("isInstallInfoAvailable", _IsInstallInfoAvailable));
			BindableChildren.Add(new KeyValuePair<string, object>("cancelRiderLinkInstall", _CancelRiderLinkInstall));
		}
		#region Constructors
		
		/// <summary>
		/// Builds each member with the serializers for its payload and passes them in parameter
		/// order. The int property starts at 0 and the bool properties at false.
		/// RdSignal&lt;Unit&gt; members use the void serializers, since their events carry no data.
		/// The call payloads use the static list and array delegates declared above.
		/// </summary>
		internal RdRiderModel() : this(
			new RdProperty<int>(Serializers.ReadInt, Serializers.WriteInt, 0),
			new RdSignal<UnrealLogEvent>(UnrealLogEvent.Read, UnrealLogEvent.Write),
			new RdCall<List<LinkRequest>, ILinkResponse[]>(ReadLinkRequestList, WriteLinkRequestList, ReadILinkResponseArray, WriteILinkResponseArray),
			new RdCall<MethodReference, bool>(MethodReference.Read, MethodReference.Write, Serializers.ReadBool, Serializers.WriteBool),
			new RdSignal<MethodReference>(MethodReference.Read, MethodReference.Write),
			new RdSignal<UClass>(UClass.Read, UClass.Write),
			new RdSignal<BlueprintReference>(BlueprintReference.Read, BlueprintReference.Write),
			new RdCall<int, bool>(Serializers.ReadInt, Serializers.WriteInt, Serializers.ReadBool, Serializers.WriteBool),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdProperty<ConnectionInfo>(RiderPlugin.UnrealLink.Model.ConnectionInfo.Read, RiderPlugin.UnrealLink.Model.ConnectionInfo.Write),
			new RdSignal<EditorPluginOutOfSync>(EditorPluginOutOfSync.Read, EditorPluginOutOfSync.Write),
			new RdSignal<InstallPluginDescription>(InstallPluginDescription.Read, InstallPluginDescription.Write),
			new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid),
			new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdSignal<PlayState>(ReadPlayState, WritePlayState),
			new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
			new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
			new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
			new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
			new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
			new RdSignal<RequestResultBase>(RequestResultBase.Read, RequestResultBase.Write),
			new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
			new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
			new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid),
			new RdSignal<InstallMessage>(InstallMessage.Read, InstallMessage.Write),
			new RdSignal<bool>(Serializers.ReadBool, Serializers.WriteBool),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool, false),
			new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid)
		)
		{}
		#endregion
		#region Serialization & Polymorphism
		/// <summary>
		/// Fixed hash for this model's schema, which the Rd extension machinery compares with the
		/// peer's copy of the model. Changing any member or type on one side without regenerating
		/// the other makes the two hashes differ.
		/// </summary>
		protected override long SerializationHash => 4369774210428281678L;
		/// <summary>
		/// Hands RdExtBase the registration routine, so the serializers below are installed when
		/// the extension is set up rather than when this object is constructed.
		/// </summary>
		protected override Action<ISerializers> Register => RegisterDeclaredTypesSerializers;
		/// <summary>
		/// Registers serializers for the concrete types that can appear in the polymorphic
		/// ILinkResponse array. This lets the array reader resolve each element by its registered
		/// type instead of by the declared interface.
		/// </summary>
		public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
		{
			// Registers the three concrete response types. An ILinkResponse value whose runtime
			// type is not registered here or elsewhere cannot be written polymorphically.
			serializers.Register(LinkResponseBlueprint.Read, LinkResponseBlueprint.Write);
			serializers.Register(LinkResponseFilePath.Read, LinkResponseFilePath.Write);
			serializers.Register(LinkResponseUnresolved.Read, LinkResponseUnresolved.Write);
			// ILinkResponse_Unknown is registered next to the concrete types, so it too can be
			// read and written through the polymorphic path.
			serializers.Register(ILinkResponse_Unknown.Read, ILinkResponse_Unknown.Write);
			// IdeRoot's declared types are registered through RegisterToplevelOnce, keyed by
			// typeof(IdeRoot), so repeated registration calls on the same serializers add them
			// only once.
			serializers.RegisterToplevelOnce(typeof(IdeRoot), IdeRoot.RegisterDeclaredTypesSerializers);
		}
		#endregion
		#region Pretty print
		/// <summary>
		/// Renders the model on one line by running the same Print routine against a
		/// SingleLinePrettyPrinter and returning its text.
		/// </summary>
		public override string ToString()
		{
			// A fresh printer per call means concurrent ToString calls do not share output
			// buffers.
			var printer = new SingleLinePrettyPrinter();
			Print(printer);
			return printer.ToString();
		}
		
		/// <summary>
		/// Writes the model name, then one "name = value" line per member in the same order and
		/// with the same keys as BindableChildren. Each member prints itself through PrintEx. The
		/// closing parenthesis follows once indentation ends.
		/// </summary>
		public override void Print(PrettyPrinter printer)
		{
			printer.Println("RdRiderModel (");
			// The indentation cookie is disposed when the using block exits, so the closing
			// parenthesis returns to the outer indent level even if a member's PrintEx throws.
			using (printer.IndentCookie()) {
				printer.Print("editorId = "); _EditorId.PrintEx(printer); printer.Println();
				printer.Print("unrealLog = "); _UnrealLog.PrintEx(printer); printer.Println();
				printer.Print("filterLinkCandidates = "); _FilterLinkCandidates.PrintEx(printer); printer.Println();
				printer.Print("isMethodReference = "); _IsMethodReference.PrintEx(printer); printer.Println();
				printer.Print("navigateToMethod = "); _NavigateToMethod.PrintEx(printer); printer.Println();
				printer.Print("navigateToClass = "); _NavigateToClass.PrintEx(printer); printer.Println();
				printer.Print("openBlueprint = "); _OpenBlueprint.PrintEx(printer); printer.Println();
				printer.Print("allowSetForegroundWindow = "); _AllowSetForegroundWindow.PrintEx(printer); printer.Println();
				printer.Print("isConnectedToUnrealEditor = "); _IsConnectedToUnrealEditor.PrintEx(printer); printer.Println();
				printer.Print("isUnrealEngineSolution = "); _IsUnrealEngineSolution.PrintEx(printer); printer.Println();
				printer.Print("isPreBuiltEngine = "); _IsPreBuiltEngine.PrintEx(printer); printer.Println();
				printer.Print("connectionInfo = "); _ConnectionInfo.PrintEx(printer); printer.Println();
				printer.Print("onEditorPluginOutOfSync = "); _OnEditorPluginOutOfSync.PrintEx(printer); printer.Println();
				printer.Print("installEditorPlugin = "); _InstallEditorPlugin.PrintEx(printer); printer.Println();
				printer.Print("refreshProjects = "); _RefreshProjects.PrintEx(printer); printer.Println();
				printer.Print("enableAutoupdatePlugin = "); _EnableAutoupdatePlugin.PrintEx(printer); printer.Println();
				printer.Print("isGameControlModuleInitialized = "); _IsGameControlModuleInitialized.PrintEx(printer); printer.Println();
				printer.Print("playStateFromEditor = "); _PlayStateFromEditor.PrintEx(printer); printer.Println();
				printer.Print("requestPlayFromRider = "); _RequestPlayFromRider.PrintEx(printer); printer.Println();
				printer.Print("requestPauseFromRider = "); _RequestPauseFromRider.PrintEx(printer); printer.Println();
				printer.Print("requestResumeFromRider = "); _RequestResumeFromRider.PrintEx(printer); printer.Println();
				printer.Print("requestStopFromRider = "); _RequestStopFromRider.PrintEx(printer); printer.Println();
				printer.Print("requestFrameSkipFromRider = "); _RequestFrameSkipFromRider.PrintEx(printer); printer.Println();
				printer.Print("notificationReplyFromEditor = "); _NotificationReplyFromEditor.PrintEx(printer); printer.Println();
				printer.Print("playModeFromEditor = "); _PlayModeFromEditor.PrintEx(printer); printer.Println();
				printer.Print("playModeFromRider = "); _PlayModeFromRider.PrintEx(printer); printer.Println();
				printer.Print("riderLinkInstallPanelInit = "); _RiderLinkInstallPanelInit.PrintEx(printer); printer.Println();
				printer.Print("riderLinkInstallMessage = "); _RiderLinkInstallMessage.PrintEx(printer); printer.Println();
				printer.Print("installPluginFinished = "); _InstallPluginFinished.PrintEx(printer); printer.Println();
				printer.Print("riderLinkInstallationInProgress = "); _RiderLinkInstallationInProgress.PrintEx(printer); printer.Println();
				printer.Print("refreshInProgress = "); _RefreshInProgress.PrintEx(printer); printer.Println();
				printer.Print("isUproject = "); _IsUproject.PrintEx(printer); printer.Println();
				printer.Print("isInstallInfoAvailable = "); _IsInstallInfoAvailable.PrintEx(printer); printer.Println();
				printer.Print("cancelRiderLinkInstall = "); _CancelRiderLinkInstall.PrintEx(printer); printer.Println();
			}
			// Printed without a trailing newline, so a caller embedding this model in larger
			// output decides what follows it.
			printer.Print(")");
		}
		#endregion
	}
}
