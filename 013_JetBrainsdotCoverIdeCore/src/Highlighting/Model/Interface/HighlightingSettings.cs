/*
 * Declares the persisted highlighting settings key under the environment settings root, with one
 * entry per option and its default. By default highlighting is on, no source snapshot location is
 * set, the mode shows only markers, unit test results affect colours, and markers are plain. Each
 * field is paired with a static expression that selects it, so an entry can be named by a typed
 * lambda instead of a string.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface
{
    [SettingsKey(typeof(EnvironmentSettings), "HighlightingSettings", KeyNameOverride = "Highlighting")]
    public class HighlightingSettings
    {
        [SettingsEntry(true, "HighlightingEnabled", EntryNameOverride = "HighlightingEnabled")]
        public readonly bool HighlightingEnabled;
        public static readonly Expression<Func<HighlightingSettings, bool>> HighlightingEnabledExpression = settings => settings.HighlightingEnabled;

        /// <summary>
        /// The default is null, written with the null-forgiving operator, so code that reads this
        /// entry must handle an unset location.
        /// </summary>
        [SettingsEntry(null!, "HighlightingSourceSnapshotLocation", EntryNameOverride = "HighlightingSourceSnapshotLocation")]
        public readonly string HighlightingSourceSnapshotLocation;
        public static readonly Expression<Func<HighlightingSettings, string>> HighlightingSourceSnapshotLocationExpression = settings => settings.HighlightingSourceSnapshotLocation;

        /// <summary>
        /// The default mode is OnlyMarkers.
        /// </summary>
        [SettingsEntry(HighlightingMode.OnlyMarkers, "HighlightingMode", EntryNameOverride = "HighlightingMode")]
        public readonly HighlightingMode HighlightingMode;
        public static readonly Expression<Func<HighlightingSettings, HighlightingMode>> HighlightingModeExpression = settings => settings.HighlightingMode;

        [SettingsEntry(true, "ConsiderUnitTestResultsInHighlightingColors", EntryNameOverride = "ConsiderUnitTestResultsInHighlightingColors")]
        public readonly bool ConsiderUnitTestResultsInHighlightingColors;
        public static readonly Expression<Func<HighlightingSettings, bool>> ConsiderUnitTestResultsInHighlightingColorsExpression = settings => settings.ConsiderUnitTestResultsInHighlightingColors;

        /// <summary>
        /// Shaped markers are off by default.
        /// </summary>
        [SettingsEntry(false, "UseShapedMarkers", EntryNameOverride = "UseShapedMarkers")]
        public readonly bool UseShapedMarkers;
        public static readonly Expression<Func<HighlightingSettings, bool>> UseShapedMarkersExpression = settings => settings.UseShapedMarkers;
    }
}
