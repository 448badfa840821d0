/*
 * Adapts the runtime's debugging values to the backend's value model. GetPrimaryRole reads a
 * reference's value and chooses a role: a plain role for non-objects, a delegate role for delegate
 * types, an object role for other objects. Object roles enumerate instance fields as lazy
 * references, and each reference re-reads its parent and then the field whenever it is fetched.
 * Delegate roles unpack the invocation list from the delegate's fields. CreateInstance queues a
 * constructor call to the session's main thread and blocks until it returns or the evaluation
 * timeout passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Values
{
  /// <summary>A value of the debuggee read when asked: a field of an object, a subscriber of a delegate, a value the front end names.</summary>
  public class CorValueReference : IValueReference<ICorValue>
  {
    /// <summary>
    /// Runs on each GetValue with the caller's options; nothing is cached, so every fetch reads the
    /// debuggee again.
    /// </summary>
    private readonly Func<IValueFetchOptions, ICorDebugValue> myRead;
    private readonly IValueRoleFactory<ICorValue> myRoleFactory;

    public CorValueReference(string name, ValueOriginKind originKind, IMetadataTypeLite declaredType, IStackFrame frame,
      IValueRoleFactory<ICorValue> roleFactory, Func<IValueFetchOptions, ICorDebugValue> read)
    {
      DefaultName = name;
      OriginKind = originKind;
      DeclaredType = declaredType;
      OriginatingFrame = frame;
      myRoleFactory = roleFactory;
      myRead = read;
    }

    public string DefaultName { get; }
    public IMetadataTypeLite DeclaredType { get; }
    public ValueOriginKind OriginKind { get; }
    public ValueFlags DefaultFlags => ValueFlags.None;
    public bool IsWriteable => false;
    public IStackFrame OriginatingFrame { get; }
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);
    /// <summary>
    /// A null from the read delegate becomes a null ICorValue, not a wrapper around null.
    /// </summary>
    public ICorValue GetValue(IValueFetchOptions options) => SimpleCorValue.Create(myRead(options));
    /// <summary>
    /// References of this kind are read-only: IsWriteable is false and SetValue throws on every
    /// call.
    /// </summary>
    public void SetValue(ICorValue value, IValueFetchOptions options) => throw ValueErrors.ReadOnlyReference("The value is read-only");
  }

  /// <summary>A primitive, a string, an array or null: no members to show.</summary>
  public class CorValueRole : IValueRole
  {
    public CorValueRole(IValueReference reference) { ValueReference = reference; }
    public IValueReference ValueReference { get; }
  }

  /// <summary>An object: its instance fields, those of its base types included, are its children.</summary>
  public class CorObjectValueRole : IObjectValueRole<ICorValue>, IChildReferencesEnumerator<ICorValue>
  {
    protected readonly CorValueServices Services;

    public CorObjectValueRole(IValueReference<ICorValue> reference, CorValueServices services)
    {
      ValueReference = reference;
      Services = services;
    }

    public IValueReference<ICorValue> ValueReference { get; }
    IValueReference IValueRole.ValueReference => ValueReference;

    public IEnumerable<IValueReference<ICorValue>> GetChildReferences()
    {
      // The type is taken with fresh default options, not the caller's; a null value gives a null
      // type, and GetInstanceFields then yields no fields.
      var type = ValueReference.GetValue(new ValueFetchOptions())?.Value.GetExactType();
      // ToList creates the child references now, but each one reads its field only when fetched.
      return Services.GetInstanceFields(type).Select(field => new CorValueReference(field.Name, ValueOriginKind.Field, field.Type.ToLite(),
        ValueReference.OriginatingFrame, Services, options => GetField(field, options))).ToList();
    }

    /// <summary>The field of this object; a value error when the debuggee has no value for it.</summary>
    protected ICorDebugValue GetField(IMetadataField field, IValueFetchOptions options)
    {
      var value = ValueReference.GetValue(options)?.Value;
      // A nonzero HRESULT from GetFieldValue becomes a value error naming the field, not a null
      // child.
      return value.QueryInterface<ICorDebugObjectValue>().GetFieldValue(value.GetExactType().GetClass(), field.Token.Value, out var fieldValue) == 0
        ? fieldValue
        : throw ValueErrors.ValueError($"Cannot read field {field.Name}");
    }
  }

  /// <summary>A delegate: a multicast one calls the delegates of its invocation list, a single one its function on its target.</summary>
  public class CorDelegateValueRole : CorObjectValueRole, IDelegateValueRole<ICorValue>
  {
    public CorDelegateValueRole(IValueReference<ICorValue> reference, CorValueServices services) : base(reference, services) { }

    private ICorDebugValue[] GetInvocationList(IValueFetchOptions options)
    {
      var type = CorMetadataUtil.GetMetadataType(ValueReference.GetValue(options).Value.GetExactType(), Services.Session);
      var fields = type.GetBaseTypes().SelectMany(t => t.Type.GetFields()).ToList();
      // The list is searched across the base types' fields; with no such field, or a non-array
      // value in it, the delegate counts as single and null is returned.
      var field = fields.FirstOrDefault(f => f.Name == "_invocationList");
      if (!(field != null && GetField(field, options) is ICorDebugArrayValue array))
        return null;
      // The runtime's array may be longer than the count of subscribers it holds.
      ((ICorDebugGenericValue) GetField(fields.First(f => f.Name == "_invocationCount"), options)).GetValue(out var count);
      // Only the counted slots are read: an array of length 4 with a count of 2 gives positions 0
      // and 1.
      return Enumerable.Range(0, Convert.ToInt32(count)).Select(i =>
      {
        array.GetElementAtPosition((uint) i, out var element);
        return element;
      }).ToArray();
    }

    /// <summary>
    /// A null list means a single delegate, so the count is 1.
    /// </summary>
    public int GetBoundedDelegatesCount(IValueFetchOptions options) => GetInvocationList(options)?.Length ?? 1;

    /// <summary>
    /// Each subscriber is named "[0]", "[1]" and so on, and its reference returns the captured
    /// value without re-reading the parent; a single delegate returns itself.
    /// </summary>
    public IEnumerable<IObjectValueRole<ICorValue>> GetBoundedDelegates(IValueFetchOptions options) =>
      GetInvocationList(options)?.Select((d, i) => (IObjectValueRole<ICorValue>) new CorDelegateValueRole(
        new CorValueReference($"[{i}]", ValueOriginKind.ArrayElement, ValueReference.DeclaredType, ValueReference.OriginatingFrame, Services, _ => d), Services))
      ?? new[] { this };

    /// <summary>
    /// A value that is not a delegate makes the QI null; null differs from 0, so the result is
    /// null, as it is on a failed HRESULT.
    /// </summary>
    public IMetadataMethodLite GetMethodPropertyAsMetadata(IValueFetchOptions options) =>
      ValueReference.GetValue(options).Value.QI<ICorDebugDelegateObjectValue>()?.GetFunction(out var function) == 0
        ? function.GetMethodInfo(Services.Session)?.Method.ToLite()
        : null;

    public IObjectValueRole<ICorValue> GetTarget(IValueFetchOptions options)
    {
      // A failed call or a null target (a delegate to a static method) gives no target role.
      if (ValueReference.GetValue(options).Value.QI<ICorDebugDelegateObjectValue>()?.GetTarget(out var target) != 0 || target == null)
        return null;
      // When the target is not an object, its primary role is a plain role, and the cast yields
      // null.
      return Services.GetPrimaryRole(new CorValueReference("Target", ValueOriginKind.Property, null, ValueReference.OriginatingFrame, Services, _ => target), options)
        as IObjectValueRole<ICorValue>;
    }
  }

  /// <summary>
  /// The session's value layer over the runtime's values: their roles, types and texts, and the
  /// constructors it runs in the debuggee (for debugger type proxies).
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorValueServices : IValueRoleFactory<ICorValue>, IValueMetadataProvider<ICorValue>, IMetadataLiteInvocator<ICorValue>
  {
    public CorValueServices(CorDebuggerSession session)
    {
      Session = session;
    }

    public CorDebuggerSession Session { get; }

    public IValueRole GetPrimaryRole(IValueReference<ICorValue> reference, IValueFetchOptions options)
    {
      var value = reference.GetValue(options)?.Value;
      // Anything that is not an object value, null included, gets the plain role with no children.
      if (!(value is ICorDebugObjectValue))
        return new CorValueRole(reference);
      return CorMetadataUtil.GetMetadataType(value.GetExactType(), Session).IsDelegate()
        ? new CorDelegateValueRole(reference, this)
        : new CorObjectValueRole(reference, this);
    }

    /// <summary>
    /// A null wrapper gives a null type; otherwise the exact runtime type is mapped to metadata.
    /// </summary>
    public IMetadataTypeLite GetInstanceType(ICorValue value) => value == null ? null : CorMetadataUtil.GetMetadataType(value.Value.GetExactType(), Session).ToLite();

    public string Present(ICorValue value)
    {
      switch (value?.Value)
      {
        case null:
          return "null";
        case ICorDebugGenericValue generic:
          generic.GetValue(out var primitive);
          // A string "ab" shows as "\"ab\"", true as "true", and 1.5 as "1.5" whatever the current
          // culture, because InvariantCulture is used.
          return primitive is string text ? $"\"{text}\"" : primitive is bool flag ? (flag ? "true" : "false") : Convert.ToString(primitive, CultureInfo.InvariantCulture);
        default:
          // Any other value shows as its type name in braces, e.g. "{MyType}".
          return "{" + CorDebuggerSessionEx.GetTypeName(Session, value.Value.GetExactType()) + "}";
      }
    }

    /// <summary>The instance fields of the type and of the base types the runtime gives for it, most derived first.</summary>
    public IEnumerable<IMetadataField> GetInstanceFields(ICorDebugType type)
    {
      // The walk follows GetBase until there is no class: for Derived : Base, Derived's fields
      // come first, then Base's, then those of its bases; a level that is not a class type adds
      // nothing, but the walk goes on.
      for (; type?.GetClass() != null; type = type.GetBase())
        foreach (var field in (CorMetadataUtil.GetMetadataType(type, Session) as IMetadataClassType)?.Type.GetFields().Where(f => !f.IsStatic) ?? Enumerable.Empty<IMetadataField>())
          yield return field;
    }

    /// <summary>Creates the object on the active thread: the runtime runs the constructor, the session waits for its completion as long as its evaluation options allow.</summary>
    public ICorValue CreateInstance(IStackFrame frame, IMetadataMethodLite constructor, ICorValue[] arguments, IValueFetchOptions options)
    {
      var owner = constructor.OwnerType;
      // The cast assumes the session's universe returns CorReifiedType; any other IReifiedType
      // throws InvalidCastException.
      var type = (CorReifiedType) Session.GetComponent<CorTypeUniverse>().GetReifiedType(frame.GetAppDomainId(), owner);
      // The runtime type's parameters are passed, so the constructor of a generic type runs on its
      // constructed form.
      type.CorType.EnumerateTypeParameters(out var typeArguments);
      // The constructor's token is resolved in the module of the type's class.
      var function = type.CorType.GetClass().GetModule().GetFunctionFromToken(((JetMetadataMethodLite) constructor).MetadataToken);
      var thread = Session.ThreadsManager.ActiveThread;
      // The evaluation is created on the active thread, so the constructor runs there.
      thread.Thread.Thread.CreateEval(out var eval);
      var call = new CorParameterizedConstructorMethodCall(Session, function, typeArguments, arguments.Select(a => a?.Value).ToArray(), thread, options, eval);
      Session.QueuedTasks.QueueRuntimeEventToMainThread("Create " + owner.FullName, call.Invoke);
      // The call runs on the main thread while this thread waits: an EvaluationTimeout of 5000
      // waits up to 5 seconds, and a null result gives a null ICorValue.
      return SimpleCorValue.Create(call.WaitForResult(TimeSpan.FromMilliseconds(Session.Options.EvaluationOptions.EvaluationTimeout)));
    }
  }
}
