using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host;

/// <summary>
/// Builds action messages sent to the client, rejecting null, empty or whitespace ids up front.
/// </summary>
public static class RiderActionBuilder
{
  private static readonly IntContextVal[] EmptyIntValues = Array.Empty<IntContextVal>();
  private static readonly StringContextVal[] EmptyStringValues = Array.Empty<StringContextVal>();
  private static readonly BooleanContextVal[] EmptyBooleanValues = Array.Empty<BooleanContextVal>();
  /// <summary>
  /// Messages without a context menu always carry null here.
  /// </summary>
  private static readonly ContextMenuValue? EmptyActionDef = null;

  /// <summary>
  /// Use to create messages without any additional context like ids for opened documents or something else
  /// </summary>
  /// <param name="actionId">Id of action that will be triggered on client side</param>
  public static ActionMessage Create(string actionId)
  {
    if (string.IsNullOrWhiteSpace(actionId))
    {
      // Whitespace-only ids also throw, with ArgumentNullException rather than ArgumentException.
      throw new ArgumentNullException(nameof(actionId));
    }

    return new ActionMessage(actionId, EmptyIntValues, EmptyStringValues, EmptyBooleanValues, EmptyActionDef);
  }

  /// <summary>
  /// Opens new builder to workaround default struct values allocations on stack and add some verification for null values in any builder step
  /// </summary>
  /// <param name="actionId">Id of action that will be triggered on client side</param>
  public static RiderActionBuilderStep CreateForAction(string actionId)
  {
    if (string.IsNullOrWhiteSpace(actionId))
    {
      throw new ArgumentNullException(nameof(actionId));
    }

    return new RiderActionBuilderStep(actionId);
  }

  /// <summary>
  /// Collects context values in call order; duplicate ids are not checked here, so uniqueness is up
  /// to the caller.
  /// </summary>
  public sealed class RiderActionBuilderStep 
  {
    private readonly string _actionId;

    private readonly List<IntContextVal> _intValues;
    private readonly List<StringContextVal> _stringValues;
    private readonly List<BooleanContextVal> _boolValues;
    private ContextMenuValue? _actionDef;

    internal RiderActionBuilderStep(string actionId)
    {
      _actionId = actionId;

      _intValues = new List<IntContextVal>();
      _stringValues = new List<StringContextVal>();
      _boolValues = new List<BooleanContextVal>();
    }

    /// <summary>
    /// Builds message from builder
    /// </summary>
    public ActionMessage Build()
    {
      // Copies the lists, so further builder calls do not change a message already built.
      return new ActionMessage(_actionId, _intValues.ToArray(), _stringValues.ToArray(), _boolValues.ToArray(),
        _actionDef);
    }

    /// <summary>
    /// Adds int to context data
    /// </summary>
    /// <param name="id">Id of value, must be unique between int values</param>
    /// <param name="value">Whole 32bit int value</param>
    public RiderActionBuilderStep WithIntValue([NotNull] string id, int value)
    {
      if (string.IsNullOrWhiteSpace(id))
      {
        throw new ArgumentNullException(nameof(id));
      }

      this._intValues.Add(new IntContextVal(id, value));
      return this;
    }

    /// <summary>
    /// Adds string to context data
    /// </summary>
    /// <param name="id">Value id, must be unique between string values</param>
    /// <param name="value">String value</param>
    public RiderActionBuilderStep WithStringValue([NotNull] string id, string value)
    {
      if (string.IsNullOrWhiteSpace(id))
      {
        throw new ArgumentNullException(nameof(id));
      }

      // A null value is accepted; only the id is checked.
      this._stringValues.Add(new StringContextVal(id, value));
      return this;
    }

    /// <summary>
    /// Adds bool to context data
    /// </summary>
    /// <param name="id">Value id, must be unique between boolean values</param>
    /// <param name="value">True if enabled, false if disabled</param>
    public RiderActionBuilderStep WithBooleanValue([NotNull] string id, bool value)
    {
      if (string.IsNullOrWhiteSpace(id))
      {
        throw new ArgumentNullException(nameof(id));
      }

      this._boolValues.Add(new BooleanContextVal(id, value));
      return this;
    }

    public RiderActionBuilderStep WithContextMenuValue(
      [NotNull] string id,
      [NotNull] BaseActionDef actionDef)
    {
      if (string.IsNullOrWhiteSpace(id))
      {
        throw new ArgumentNullException(nameof(id));
      }

      if (actionDef == null)
      {
        throw new ArgumentNullException(nameof(actionDef));
      }
      // Only one context menu value is kept; a later call replaces the earlier one.
      this._actionDef = new ContextMenuValue(id, actionDef);
      return this;
    }
  }
}
