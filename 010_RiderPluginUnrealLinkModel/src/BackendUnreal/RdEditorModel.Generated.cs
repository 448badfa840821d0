#pragma warning disable 1591

namespace RiderPlugin.UnrealLink.Model.BackendUnreal
{
	using System;
	using System.Collections.Generic;
	using JetBrains.Collections.Viewable;
	using JetBrains.Core;
	using JetBrains.Lifetimes;
	using JetBrains.Rd;
	using JetBrains.Rd.Base;
	using JetBrains.Rd.Impl;
	using JetBrains.Rd.Tasks;
	using JetBrains.Rd.Util;
	
	using RiderPlugin.UnrealLink.Model;
	
	/// <summary>
	/// An Rd extension model whose members are all created once in the constructors and held in
	/// readonly fields. The public API narrows each one to the direction this side may use it in:
	/// read-only properties, ISignal for signals it can both fire and observe, ISource for those it
	/// only observes, plain methods for those it only fires, IRdCall for calls it starts and
	/// IRdEndpoint for a call it answers.
	/// </summary>
	public class RdEditorModel : RdExtBase
	{
		//fields
		private readonly RdProperty<RiderPlugin.UnrealLink.Model.ConnectionInfo> _ConnectionInfo;
		/// <summary>
		/// Marked Async in the main constructor, as is _OnBlueprintAdded; no other signal gets that
		/// flag.
		/// </summary>
		private readonly RdSignal<RiderPlugin.UnrealLink.Model.UnrealLogEvent> _UnrealLog;
		private readonly RdSignal<RiderPlugin.UnrealLink.Model.BlueprintReference> _OpenBlueprint;
		private readonly RdSignal<RiderPlugin.UnrealLink.Model.UClass> _OnBlueprintAdded;
		/// <summary>
		/// Request and response are both typed; the response is decoded with the library's bool
		/// serializer.
		/// </summary>
		private readonly RdCall<RiderPlugin.UnrealLink.Model.FString, System.Boolean> _IsBlueprintPathName;
		/// <summary>
		/// The only call whose result may be null: ValueCanBeNull is set on it, and its result uses
		/// the nullable FString serializers, while its request uses the plain ones.
		/// </summary>
		private readonly RdCall<RiderPlugin.UnrealLink.Model.FString, RiderPlugin.UnrealLink.Model.FString> _GetPathNameByPath;
		/// <summary>
		/// Exposed as an endpoint rather than a call, so this side supplies the handler that turns
		/// the incoming int into a bool reply.
		/// </summary>
		private readonly RdCall<System.Int32, System.Boolean> _AllowSetForegroundWindow;
		/// <summary>
		/// Starts at false, the default passed to its RdProperty in the parameterless constructor,
		/// until a value arrives over the connection.
		/// </summary>
		private readonly RdProperty<System.Boolean> _IsGameControlModuleInitialized;
		/// <summary>
		/// Carries an enum, so it uses the ReadPlayState/WritePlayState delegates declared further
		/// down rather than a type's own Read/Write.
		/// </summary>
		private readonly RdSignal<RiderPlugin.UnrealLink.Model.PlayState> _PlayStateFromEditor;
		/// <summary>
		/// This and the next four signals are all int-valued, are only fired from this side and
		/// have matching wrapper methods below.
		/// </summary>
		private readonly RdSignal<System.Int32> _RequestPlayFromRider;
		private readonly RdSignal<System.Int32> _RequestPauseFromRider;
		private readonly RdSignal<System.Int32> _RequestResumeFromRider;
		private readonly RdSignal<System.Int32> _RequestStopFromRider;
		private readonly RdSignal<System.Int32> _RequestFrameSkipFromRider;
		private readonly RdSignal<RiderPlugin.UnrealLink.Model.RequestResultBase> _NotificationReplyFromEditor;
		private readonly RdSignal<System.Int32> _PlayModeFromEditor;
		private readonly RdSignal<System.Int32> _PlayModeFromRider;
		/// <summary>
		/// The LC_ calls take Unit, so a request carries no payload, and each answers with a single
		/// bool.
		/// </summary>
		private readonly RdCall<JetBrains.Core.Unit, System.Boolean> _LC_IsEnabledByDefault;
		private readonly RdSignal<System.Boolean> _LC_EnableByDefault;
		private readonly RdCall<JetBrains.Core.Unit, System.Boolean> _LC_IsEnabledForSession;
		private readonly RdCall<JetBrains.Core.Unit, System.Boolean> _LC_CanEnableForSession;
		private readonly RdSignal<System.Boolean> _LC_EnableForSession;
		private readonly RdCall<JetBrains.Core.Unit, System.Boolean> _LC_IsCompiling;
		private readonly RdCall<JetBrains.Core.Unit, System.Boolean> _LC_HasStarted;
		/// <summary>
		/// Unit-typed signals, like this one and _LC_OnPatchComplete, carry no value; firing one
		/// only tells the peer that the event happened.
		/// </summary>
		private readonly RdSignal<JetBrains.Core.Unit> _LC_Compile;
		private readonly RdSignal<JetBrains.Core.Unit> _LC_OnPatchComplete;
		
		//api
		public IReadonlyProperty<RiderPlugin.UnrealLink.Model.ConnectionInfo> ConnectionInfo => _ConnectionInfo;
		
		/// <summary>
		/// Typed as ISignal rather than ISource, so callers may both subscribe to log events and
		/// fire them.
		/// </summary>
		public ISignal<RiderPlugin.UnrealLink.Model.UnrealLogEvent> UnrealLog => _UnrealLog;
		
		public ISignal<RiderPlugin.UnrealLink.Model.BlueprintReference> OpenBlueprint => _OpenBlueprint;
		
		public ISignal<RiderPlugin.UnrealLink.Model.UClass> OnBlueprintAdded => _OnBlueprintAdded;
		
		/// <summary>
		/// Returned as IRdCall, so this side starts the request and gets the peer's bool back as a
		/// result rather than directly.
		/// </summary>
		public IRdCall<RiderPlugin.UnrealLink.Model.FString, System.Boolean> IsBlueprintPathName => _IsBlueprintPathName;
		
		public IRdCall<RiderPlugin.UnrealLink.Model.FString, RiderPlugin.UnrealLink.Model.FString> GetPathNameByPath => _GetPathNameByPath;
		
		/// <summary>
		/// IRdEndpoint lets callers set the handler that answers the peer's requests but not start
		/// a request themselves.
		/// </summary>
		public IRdEndpoint<System.Int32, System.Boolean> AllowSetForegroundWindow => _AllowSetForegroundWindow;
		
		/// <summary>
		/// Read-only through this API: callers can observe the flag but not set it from here.
		/// </summary>
		public IReadonlyProperty<System.Boolean> IsGameControlModuleInitialized => _IsGameControlModuleInitialized;
		
		/// <summary>
		/// ISource allows subscribing only; this side cannot fire play-state changes.
		/// </summary>
		public ISource<RiderPlugin.UnrealLink.Model.PlayState> PlayStateFromEditor => _PlayStateFromEditor;
		
		public void RequestPlayFromRider(System.Int32 value)
		{
			// Sends the int to the peer unchanged; the method adds no validation or mapping of its
			// own.
			_RequestPlayFromRider.Fire(value);
		}
		
		public void RequestPauseFromRider(System.Int32 value)
		{
			_RequestPauseFromRider.Fire(value);
		}
		
		public void RequestResumeFromRider(System.Int32 value)
		{
			_RequestResumeFromRider.Fire(value);
		}
		
		public void RequestStopFromRider(System.Int32 value)
		{
			_RequestStopFromRider.Fire(value);
		}
		
		public void RequestFrameSkipFromRider(System.Int32 value)
		{
			_RequestFrameSkipFromRider.Fire(value);
		}
		
		/// <summary>
		/// Replies arrive as RequestResultBase and are read with that type's own serializer; this
		/// side can only listen.
		/// </summary>
		public ISource<RiderPlugin.UnrealLink.Model.RequestResultBase> NotificationReplyFromEditor => _NotificationReplyFromEditor;
		
		/// <summary>
		/// Incoming counterpart of PlayModeFromRider: it carries an int in the other direction and
		/// can only be observed here.
		/// </summary>
		public ISource<System.Int32> PlayModeFromEditor => _PlayModeFromEditor;
		
		/// <summary>
		/// Outgoing only; nothing in this model echoes the value back on PlayModeFromEditor.
		/// </summary>
		public void PlayModeFromRider(System.Int32 value)
		{
			_PlayModeFromRider.Fire(value);
		}
		
		public IRdCall<JetBrains.Core.Unit, System.Boolean> LC_IsEnabledByDefault => _LC_IsEnabledByDefault;
		
		/// <summary>
		/// Fires the bool as given; whether it took effect has to be asked separately through
		/// LC_IsEnabledByDefault.
		/// </summary>
		public void LC_EnableByDefault(System.Boolean value)
		{
			_LC_EnableByDefault.Fire(value);
		}
		
		public IRdCall<JetBrains.Core.Unit, System.Boolean> LC_IsEnabledForSession => _LC_IsEnabledForSession;
		
		public IRdCall<JetBrains.Core.Unit, System.Boolean> LC_CanEnableForSession => _LC_CanEnableForSession;
		
		/// <summary>
		/// Fire-only counterpart of the LC_IsEnabledForSession and LC_CanEnableForSession calls.
		/// </summary>
		public void LC_EnableForSession(System.Boolean value)
		{
			_LC_EnableForSession.Fire(value);
		}
		
		public IRdCall<JetBrains.Core.Unit, System.Boolean> LC_IsCompiling => _LC_IsCompiling;
		
		public IRdCall<JetBrains.Core.Unit, System.Boolean> LC_HasStarted => _LC_HasStarted;
		
		/// <summary>
		/// Fire() with no argument, since the signal is Unit-typed and sends an empty payload.
		/// </summary>
		public void LC_Compile()
		{
			_LC_Compile.Fire();
		}
		
		/// <summary>
		/// Observe-only; this side learns of each completion but cannot raise one.
		/// </summary>
		public ISource<JetBrains.Core.Unit> LC_OnPatchComplete => _LC_OnPatchComplete;
		
		//constructors
		private RdEditorModel(
			RdProperty<RiderPlugin.UnrealLink.Model.ConnectionInfo> connectionInfo,
			RdSignal<RiderPlugin.UnrealLink.Model.UnrealLogEvent> unrealLog,
			RdSignal<RiderPlugin.UnrealLink.Model.BlueprintReference> openBlueprint,
			RdSignal<RiderPlugin.UnrealLink.Model.UClass> onBlueprintAdded,
			RdCall<RiderPlugin.UnrealLink.Model.FString, System.Boolean> isBlueprintPathName,
			RdCall<RiderPlugin.UnrealLink.Model.FString, RiderPlugin.UnrealLink.Model.FString> getPathNameByPath,
			RdCall<System.Int32, System.Boolean> allowSetForegroundWindow,
			RdProperty<System.Boolean> isGameControlModuleInitialized,
			RdSignal<RiderPlugin.UnrealLink.Model.PlayState> playStateFromEditor,
			RdSignal<System.Int32> requestPlayFromRider,
			RdSignal<System.Int32> requestPauseFromRider,
			RdSignal<System.Int32> requestResumeFromRider,
			RdSignal<System.Int32> requestStopFromRider,
			RdSignal<System.Int32> requestFrameSkipFromRider,
			RdSignal<RiderPlugin.UnrealLink.Model.RequestResultBase> notificationReplyFromEditor,
			RdSignal<System.Int32> playModeFromEditor,
			RdSignal<System.Int32> playModeFromRider,
			RdCall<JetBrains.Core.Unit, System.Boolean> lC_IsEnabledByDefault,
			RdSignal<System.Boolean> lC_EnableByDefault,
			RdCall<JetBrains.Core.Unit, System.Boolean> lC_IsEnabledForSession,
			RdCall<JetBrains.Core.Unit, System.Boolean> lC_CanEnableForSession,
			RdSignal<System.Boolean> lC_EnableForSession,
			RdCall<JetBrains.Core.Unit, System.Boolean> lC_IsCompiling,
			RdCall<JetBrains.Core.Unit, System.Boolean> lC_HasStarted,
			RdSignal<JetBrains.Core.Unit> lC_Compile,
			RdSignal<JetBrains.Core.Unit> lC_OnPatchComplete)
		{
			// Every member is checked before any field is assigned, so a single null argument
			// throws ArgumentNullException naming that parameter and leaves no partly filled model
			// behind.
			if (connectionInfo == null) throw new System.ArgumentNullException("connectionInfo");
			if (unrealLog == null) throw new System.ArgumentNullException("unrealLog");
			if (openBlueprint == null) throw new System.ArgumentNullException("openBlueprint");
			if (onBlueprintAdded == null) throw new System.ArgumentNullException("onBlueprintAdded");
			if (isBlueprintPathName == null) throw new System.ArgumentNullException("isBlueprintPathName");
			if (getPathNameByPath == null) throw new System.ArgumentNullException("getPathNameByPath");
			if (allowSetForegroundWindow == null) throw new System.ArgumentNullException("allowSetForegroundWindow");
			if (isGameControlModuleInitialized == null) throw new System.ArgumentNullException("isGameControlModuleInitialized");
			if (playStateFromEditor == null) throw new System.ArgumentNullException("playStateFromEditor");
			if (requestPlayFromRider == null) throw new System.ArgumentNullException("requestPlayFromRider");
			if (requestPauseFromRider == null) throw new System.ArgumentNullException("requestPauseFromRider");
			if (requestResumeFromRider == null) throw new System.ArgumentNullException("requestResumeFromRider");
			if (requestStopFromRider == null) throw new System.ArgumentNullException("requestStopFromRider");
			if (requestFrameSkipFromRider == null) throw new System.ArgumentNullException("requestFrameSkipFromRider");
			if (notificationReplyFromEditor == null) throw new System.ArgumentNullException("notificationReplyFromEditor");
			if (playModeFromEditor == null) throw new System.ArgumentNullException("playModeFromEditor");
			if (playModeFromRider == null) throw new System.ArgumentNullException("playModeFromRider");
			if (lC_IsEnabledByDefault == null) throw new System.ArgumentNullException("lC_IsEnabledByDefault");
			if (lC_EnableByDefault == null) throw new System.ArgumentNullException("lC_EnableByDefault");
			if (lC_IsEnabledForSession == null) throw new System.ArgumentNullException("lC_IsEnabledForSession");
			if (lC_CanEnableForSession == null) throw new System.ArgumentNullException("lC_CanEnableForSession");
			if (lC_EnableForSession == null) throw new System.ArgumentNullException("lC_EnableForSession");
			if (lC_IsCompiling == null) throw new System.ArgumentNullException("lC_IsCompiling");
			if (lC_HasStarted == null) throw new System.ArgumentNullException("lC_HasStarted");
			if (lC_Compile == null) throw new System.ArgumentNullException("lC_Compile");
			if (lC_OnPatchComplete == null) throw new System.ArgumentNullException("lC_OnPatchComplete");
			// Each field takes the argument of the same position; the parameterless constructor
			// passes members in exactly this order, so reordering either list swaps serializers
			// between members of the same type.
			_ConnectionInfo = connectionInfo;
			_UnrealLog = unrealLog;
			_OpenBlueprint = openBlueprint;
			_OnBlueprintAdded = onBlueprintAdded;
			_IsBlueprintPathName = isBlueprintPathName;
			_GetPathNameByPath = getPathNameByPath;
			_AllowSetForegroundWindow = allowSetForegroundWindow;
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
			_LC_IsEnabledByDefault = lC_IsEnabledByDefault;
			_LC_EnableByDefault = lC_EnableByDefault;
			_LC_IsEnabledForSession = lC_IsEnabledForSession;
			_LC_CanEnableForSession = lC_CanEnableForSession;
			_LC_EnableForSession = lC_EnableForSession;
			_LC_IsCompiling = lC_IsCompiling;
			_LC_HasStarted = lC_HasStarted;
			_LC_Compile = lC_Compile;
			_LC_OnPatchComplete = lC_OnPatchComplete;
			// OptimizeNested is set only on the two properties; none of the signals or calls is
			// given it.
			_ConnectionInfo.OptimizeNested = true;
			_IsGameControlModuleInitialized.OptimizeNested = true;
			// Only the log and blueprint-added signals are made Async; the rest keep the library
			// default.
			_UnrealLog.Async = true;
			_OnBlueprintAdded.Async = true;
			// Allows the call to deliver a null result; this flag and the nullable serializers
			// passed in the parameterless constructor go together.
			_GetPathNameByPath.ValueCanBeNull = true;
			// Each child is added under a string name, in the same order as the fields. These
			// names are the ones the model's children are identified and bound by, so each must
			// stay identical to the peer's and unique within this model.
			BindableChildren.Add(new KeyValuePair<string, object>("connectionInfo", _ConnectionInfo));
			BindableChildren.Add(new KeyValuePair<string, object>("unrealLog", _UnrealLog));
			BindableChildren.Add(new KeyValuePair<string, object>("openBlueprint", _OpenBlueprint));
			BindableChildren.Add(new KeyValuePair<string, object>("onBlueprintAdded", _OnBlueprintAdded));
			BindableChildren.Add(new KeyValuePair<string, object>("isBlueprintPathName", _IsBlueprintPathName));
			BindableChildren.Add(new KeyValuePair<string, object>("getPathNameByPath", _GetPathNameByPath));
			BindableChildren.Add(new KeyValuePair<string, object>("allowSetForegroundWindow", _AllowSetForegroundWindow));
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
			BindableChildren.Add(new KeyValuePair<string, object>("lC_IsEnabledByDefault", _LC_IsEnabledByDefault));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_EnableByDefault", _LC_EnableByDefault));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_IsEnabledForSession", _LC_IsEnabledForSession));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_CanEnableForSession", _LC_CanEnableForSession));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_EnableForSession", _LC_EnableForSession));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_IsCompiling", _LC_IsCompiling));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_HasStarted", _LC_HasStarted));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_Compile", _LC_Compile));
			BindableChildren.Add(new KeyValuePair<string, object>("lC_OnPatchComplete", _LC_OnPatchComplete));
		}
		
		/// <summary>
		/// Builds each member with the read/write delegates for its value types, in parameter
		/// order. Custom types bring their own static Read/Write; primitives use the library's
		/// Serializers; Unit uses ReadVoid/WriteVoid. The bool property is given a default of
		/// false.
		/// </summary>
		private RdEditorModel() : this(
			new RdProperty<RiderPlugin.UnrealLink.Model.ConnectionInfo>(RiderPlugin.UnrealLink.Model.ConnectionInfo.Read, RiderPlugin.UnrealLink.Model.ConnectionInfo.Write),
			new RdSignal<RiderPlugin.UnrealLink.Model.UnrealLogEvent>(RiderPlugin.UnrealLink.Model.UnrealLogEvent.Read, RiderPlugin.UnrealLink.Model.UnrealLogEvent.Write),
			new RdSignal<RiderPlugin.UnrealLink.Model.BlueprintReference>(RiderPlugin.UnrealLink.Model.BlueprintReference.Read, RiderPlugin.UnrealLink.Model.BlueprintReference.Write),
			new RdSignal<RiderPlugin.UnrealLink.Model.UClass>(RiderPlugin.UnrealLink.Model.UClass.Read, RiderPlugin.UnrealLink.Model.UClass.Write),
			new RdCall<RiderPlugin.UnrealLink.Model.FString, System.Boolean>(RiderPlugin.UnrealLink.Model.FString.Read, RiderPlugin.UnrealLink.Model.FString.Write, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdCall<RiderPlugin.UnrealLink.Model.FString, RiderPlugin.UnrealLink.Model.FString>(RiderPlugin.UnrealLink.Model.FString.Read, RiderPlugin.UnrealLink.Model.FString.Write, ReadFStringNullable, WriteFStringNullable),
			new RdCall<System.Int32, System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdProperty<System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool, false),
			new RdSignal<RiderPlugin.UnrealLink.Model.PlayState>(ReadPlayState, WritePlayState),
			new RdSignal<System.Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
			new RdSignal<System.Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
			new RdSignal<System.Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
			new RdSignal<System.Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
			new RdSignal<System.Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
			new RdSignal<RiderPlugin.UnrealLink.Model.RequestResultBase>(RiderPlugin.UnrealLink.Model.RequestResultBase.Read, RiderPlugin.UnrealLink.Model.RequestResultBase.Write),
			new RdSignal<System.Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
			new RdSignal<System.Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
			new RdCall<JetBrains.Core.Unit, System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdSignal<System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdCall<JetBrains.Core.Unit, System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdCall<JetBrains.Core.Unit, System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdSignal<System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdCall<JetBrains.Core.Unit, System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdCall<JetBrains.Core.Unit, System.Boolean>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
			new RdSignal<JetBrains.Core.Unit>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid),
			new RdSignal<JetBrains.Core.Unit>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid)
		)
		{
		}
		
		//custom serializers
		public static CtxReadDelegate<RiderPlugin.UnrealLink.Model.FString> ReadFStringNullable = JetBrains.Rd.Impl.SerializersEx.NullableClass<RiderPlugin.UnrealLink.Model.FString>(RiderPlugin.UnrealLink.Model.FString.Read);
		/// <summary>
		/// Enums have no Read method of their own, so the library's generic ReadEnum is wrapped in
		/// a delegate for PlayState.
		/// </summary>
		public static CtxReadDelegate<RiderPlugin.UnrealLink.Model.PlayState> ReadPlayState = new CtxReadDelegate<RiderPlugin.UnrealLink.Model.PlayState>(JetBrains.Rd.Impl.Serializers.ReadEnum<RiderPlugin.UnrealLink.Model.PlayState>);
		
		/// <summary>
		/// Wraps FString.Write so a null value can be written; paired with ReadFStringNullable for
		/// the call's result.
		/// </summary>
		public static CtxWriteDelegate<RiderPlugin.UnrealLink.Model.FString> WriteFStringNullable = JetBrains.Rd.Impl.SerializersEx.NullableClass<RiderPlugin.UnrealLink.Model.FString>(RiderPlugin.UnrealLink.Model.FString.Write);
		/// <summary>
		/// Write side of the PlayState enum, matching ReadPlayState above.
		/// </summary>
		public static CtxWriteDelegate<RiderPlugin.UnrealLink.Model.PlayState> WritePlayState = new CtxWriteDelegate<RiderPlugin.UnrealLink.Model.PlayState>(JetBrains.Rd.Impl.Serializers.WriteEnum<RiderPlugin.UnrealLink.Model.PlayState>);
		
		/// <summary>
		/// A fixed value the base class uses to stand for this model's layout of members and types.
		/// </summary>
		protected override long SerializationHash => 9200473793079031264L;
		
		/// <summary>
		/// Points the base class at the static registration method below, so type serializers are
		/// registered when the model is set up.
		/// </summary>
		protected override Action<ISerializers> Register => RegisterDeclaredTypesSerializers;
		
		public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
		{
			// Registers the serializers of the declared types through RdEditorRoot.
			// RegisterToplevelOnce keeps repeated calls from registering them twice.
			serializers.RegisterToplevelOnce(typeof(RdEditorRoot), RdEditorRoot.RegisterDeclaredTypesSerializers);
		}
		
		/// <summary>
		/// The only public way to build the model. It chains to the parameterless constructor, so
		/// every member exists before identification and binding.
		/// </summary>
		public RdEditorModel(Lifetime lifetime, IProtocol protocol) : this()
		{
			// Gives the model an id derived from the root id mixed with the model name, and gives
			// its children ids from their names. This must run before Bind so that everything
			// being bound already has an id.
			Identify(protocol.Identities, RdId.Root.Mix("RdEditorModel"));
			// Attaches the model and its children to the protocol for the given lifetime, under
			// the same name used for the id.
			Bind(lifetime, protocol, "RdEditorModel");
		}
		
		//pretty print
		public override void Print(PrettyPrinter printer)
		{
			// Opens a multi-line dump; the header and the closing parenthesis frame one line per
			// member.
			printer.Println("RdEditorModel (");
			// The cookie indents every member line and restores the indentation when the using
			// block ends.
			using (printer.IndentCookie())
			{
				// Each member prints as its name, then its own PrintEx output, then a newline, in
				// the same order as BindableChildren.
				printer.Print("connectionInfo = "); _ConnectionInfo.PrintEx(printer); printer.Println();
				printer.Print("unrealLog = "); _UnrealLog.PrintEx(printer); printer.Println();
				printer.Print("openBlueprint = "); _OpenBlueprint.PrintEx(printer); printer.Println();
				printer.Print("onBlueprintAdded = "); _OnBlueprintAdded.PrintEx(printer); printer.Println();
				printer.Print("isBlueprintPathName = "); _IsBlueprintPathName.PrintEx(printer); printer.Println();
				printer.Print("getPathNameByPath = "); _GetPathNameByPath.PrintEx(printer); printer.Println();
				printer.Print("allowSetForegroundWindow = "); _AllowSetForegroundWindow.PrintEx(printer); printer.Println();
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
				printer.Print("lC_IsEnabledByDefault = "); _LC_IsEnabledByDefault.PrintEx(printer); printer.Println();
				printer.Print("lC_EnableByDefault = "); _LC_EnableByDefault.PrintEx(printer); printer.Println();
				printer.Print("lC_IsEnabledForSession = "); _LC_IsEnabledForSession.PrintEx(printer); printer.Println();
				printer.Print("lC_CanEnableForSession = "); _LC_CanEnableForSession.PrintEx(printer); printer.Println();
				printer.Print("lC_EnableForSession = "); _LC_EnableForSession.PrintEx(printer); printer.Println();
				printer.Print("lC_IsCompiling = "); _LC_IsCompiling.PrintEx(printer); printer.Println();
				printer.Print("lC_HasStarted = "); _LC_HasStarted.PrintEx(printer); printer.Println();
				printer.Print("lC_Compile = "); _LC_Compile.PrintEx(printer); printer.Println();
				printer.Print("lC_OnPatchComplete = "); _LC_OnPatchComplete.PrintEx(printer); printer.Println();
			}
			// Printed without a newline, so a caller can keep writing on the same line.
			printer.Print(")");
		}
		
		//toString
		public override string ToString()
		{
			// A SingleLinePrettyPrinter makes ToString reuse Print while giving a one-line result
			// instead of the indented layout.
			var printer = new SingleLinePrettyPrinter();
			Print(printer);
			return printer.ToString();
		}
	}
}

#pragma warning restore 1591
