/*
 * Declares the plugin's settings key: each public field is one stored entry, and its attribute
 * supplies the default value and a resource key for its description. Next to most fields sits a
 * static expression tree that selects that field, so other code can name an entry through a typed
 * lambda rather than a string when reading or binding it. The indexed entries map an issue type or
 * a filter string to a value, and their attributes give no default.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using DPA.Core.Model;
using DPA.Core.Resources;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;

namespace DPA.Core.Settings;

/// <summary>
/// Passing typeof(Missing) as the parent puts this key at the top level of the settings tree
/// instead of nesting it under another key.
/// </summary>
[SettingsKey(typeof(Missing), typeof(Strings), "DPASettingsSettingDescription")]
public class DpaSettings {
  /// <summary>
  /// The expressions are static and readonly, so one shared instance of each is reused on every
  /// lookup rather than rebuilt.
  /// </summary>
  public static readonly Expression<Func<DpaSettings, bool>> IsEnabledExpr = key => key.IsEnabled;
  [SettingsEntry(true, typeof(Strings), "IsDPAEnabledSettingDescription")]
  public bool IsEnabled;

  public static readonly Expression<Func<DpaSettings, bool>> IsIssuesNotificationEnabledExpr = key => key.IsIssuesNotificationEnabled;

  [SettingsEntry(true, typeof(Strings), "IsIssuesNotificationEnabledDescription")]
  public bool IsIssuesNotificationEnabled;

  public static readonly Expression<Func<DpaSettings, bool>> IsNoEtwHostNotificationEnabledExpr = key => key.IsNoEtwHostNotificationEnabled;
  
  [SettingsEntry(true, typeof(Strings), "IsNoEtwHostNotificationEnabledDescription")]
  public bool IsNoEtwHostNotificationEnabled;

  public static readonly Expression<Func<DpaSettings, bool>> IsInsufficientResourceEtwNotificationEnabledExpr = key => key.IsInsufficientResourceEtwNotificationEnabled;

  [SettingsEntry(true, typeof(Strings), "IsInsufficientResourceEtwNotificationEnabledDescription")]
  public bool IsInsufficientResourceEtwNotificationEnabled;

  public static readonly Expression<Func<DpaSettings, bool>> IsEnabledInDebugExpr = key => key.IsEnabledInDebug;

  /// <summary>
  /// Unlike most switches here, this entry and the show-processing entry below default to false.
  /// </summary>
  [SettingsEntry(false, typeof(Strings), "IsDPAEnabledWhileDebuggingSettingDescription")]
  public bool IsEnabledInDebug;

  public static readonly Expression<Func<DpaSettings, bool>> IsShowProcessingEnabledExpr = key => key.IsShowProcessingEnabled;

  [SettingsEntry(false, typeof(Strings), "IsShowProcessingEnabledSettingDescription")]
  public bool IsShowProcessingEnabled;
  
  public static readonly Expression<Func<DpaSettings, bool>> IsSqlAutoDisableExpr = key => key.IsSqlAutoDisable;

  [SettingsEntry(true, typeof(Strings), "IsSqlForceEnabledExpr")]
  public bool IsSqlAutoDisable;
  
  /// <summary>
  /// The expression's name orders its words differently from the field it selects, so search by the
  /// field name when tracing uses. The same holds for the two expressions that follow.
  /// </summary>
  public static readonly Expression<Func<DpaSettings, bool>> IsAutoDisabledAspControllerActionDurationExpr = key => key.IsAspControllerActionDurationAutoDisabled;

  [SettingsEntry(false, typeof(Strings), "IsAspControllerActionDurationAutoDisabledExpr")]
  public bool IsAspControllerActionDurationAutoDisabled;

  public static readonly Expression<Func<DpaSettings, bool>> IsAutoDisabledAspHandlerDurationExpr = key => key.IsAspHandlerDurationAutoDisabled;
  
  [SettingsEntry(false, typeof(Strings), "IsAspHandlerDurationAutoDisabledExpr")]
  public bool IsAspHandlerDurationAutoDisabled;

  public static readonly Expression<Func<DpaSettings, bool>> IsAutoDisabledAspViewComponentDurationExpr = key => key.IsAspViewComponentDurationAutoDisabled;
  
  [SettingsEntry(false, typeof(Strings), "IsAspViewComponentDurationAutoDisabledExpr")]
  public bool IsAspViewComponentDurationAutoDisabled;
  
  public static readonly Expression<Func<DpaSettings, bool>> IsOnAutoDisableAspInspectionsExpr = key => key.IsOnAutoDisableAspInspections;

  [SettingsEntry(true, typeof(Strings), "IsOnAutoDisableAspInspectionsExpr")]
  public bool IsOnAutoDisableAspInspections;

  /// <summary>
  /// Read as a pair with the frame size entry below: the count defaults to 200 and the frame size
  /// to 100. Their units are not fixed in this class.
  /// </summary>
  public static readonly Expression<Func<DpaSettings, int>> AutoDisableAspInspectionsEventsPerFrameCountExpr = key => key.DisableAspInspectionsEventsPerFrameCount;

  [SettingsEntry(200, typeof(Strings), "DisableAspInspectionsEventsPerFrameCountExpr")]
  public int DisableAspInspectionsEventsPerFrameCount;
  
  public static readonly Expression<Func<DpaSettings, int>> AutoDisableAspInspectionsFrameSizeExpr = key => key.DisableAspInspectionsFrameSize;

  [SettingsEntry(100, typeof(Strings), "DisableAspInspectionsFrameSizeExpr")]
  public int DisableAspInspectionsFrameSize;

  /// <summary>
  /// Each issue type maps to its own long threshold. Since the attribute gives no default, any
  /// fallback for a missing key comes from the code that reads it.
  /// </summary>
  [SettingsIndexedEntry(typeof(Strings), "MapOfIssueTypeToThresholdInBytesSettingDescription")]
  public IIndexedEntry<IssueType, long> Thresholds;

  public static readonly Expression<Func<DpaSettings, IIndexedEntry<IssueType, long>>> ThresholdsExpr = pc => pc.Thresholds;

  public static readonly Expression<Func<DpaSettings, int>> AspIssuesOutdateTimeoutExpr = pc => pc.AspIssuesOutdateTimeout;
  
  /// <summary>
  /// Defaults to 14 and is paired with the boolean switch below, whose default is true.
  /// </summary>
  [SettingsEntry(14, typeof(Strings), "AspIssuesOutdateTimeoutSettingDescription")]
  public int AspIssuesOutdateTimeout;

  public static readonly Expression<Func<DpaSettings, bool>> AspIssuesOutdateTimeoutEnableExpr = pc => pc.AspIssuesOutdateTimeoutEnable;

  [SettingsEntry(true, typeof(Strings), "AspIssuesOutdateTimeoutSettingDescription")]
  public bool AspIssuesOutdateTimeoutEnable;
  
  [SettingsIndexedEntry(typeof(Strings), "MapOfIssueTypeToEnableInspectionsSettingDescription")]
  public IIndexedEntry<IssueType, bool> EnableInspections;
  public static readonly Expression<Func<DpaSettings, IIndexedEntry<IssueType, bool>>> EnableInspectionsExpr = pc => pc.EnableInspections;

  /// <summary>
  /// Include and exclude filters are separate maps from a filter string to a bool, so each filter
  /// can be kept in the map and still be switched off.
  /// </summary>
  [SettingsIndexedEntry(typeof(Strings), "IncludeFiltersSettingDescription")]
  public IIndexedEntry<string, bool> IncludeFilters;

  public static readonly Expression<Func<DpaSettings, IIndexedEntry<string, bool>>> IncludeFiltersExpr = key => key.IncludeFilters;
  
  [SettingsIndexedEntry(typeof(Strings), "ExcludeFiltersSettingDescription")]
  public IIndexedEntry<string, bool> ExcludeFilters;
  
  public static readonly Expression<Func<DpaSettings, IIndexedEntry<string, bool>>> ExcludeFiltersExpr = key => key.ExcludeFilters;

  [SettingsEntry(true, typeof(Strings), "HighlightingOnSettingDescription")]
  public bool IsHighlightingsOn;
  
  public static readonly Expression<Func<DpaSettings, bool>> IsHighlightingsOnExpr = key => key.IsHighlightingsOn;
}
