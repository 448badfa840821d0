/*
 * Defines the indicator states as flags: bit 0b100 marks in progress and the lower bits hold the
 * result (normal, success or failed). Two extensions set or clear the in-progress form. Each
 * extension handles the six named values and throws ArgumentOutOfRangeException for any other
 * combination, such as 0b011 or 0b111.
 */
using System;
using JetBrains.Metadata.Utils;

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.ViewModel.Interface
{
  [Flags]
  public enum CoverageIndicatorState {
    Normal = 0b000,
    Success = 0b001,
    Failed = 0b010,

    InProgressNormal = 0b100,
    InProgressSuccess = 0b101,
    InProgressFailed = 0b110
  }

  public static class CoverageIndicatorStateExtension
  {
    /// <summary>
    /// Idempotent: a value already in progress maps to itself, so applying this twice is harmless.
    /// </summary>
    public static CoverageIndicatorState ToInProgressState(this CoverageIndicatorState state)
    {
      return state switch
      {
        CoverageIndicatorState.Normal => CoverageIndicatorState.InProgressNormal,
        CoverageIndicatorState.Success => CoverageIndicatorState.InProgressSuccess,
        CoverageIndicatorState.Failed => CoverageIndicatorState.InProgressFailed,

        CoverageIndicatorState.InProgressNormal => CoverageIndicatorState.InProgressNormal,
        CoverageIndicatorState.InProgressSuccess => CoverageIndicatorState.InProgressSuccess,
        CoverageIndicatorState.InProgressFailed => CoverageIndicatorState.InProgressFailed,

        _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
      };
    }

    /// <summary>
    /// Clears the progress bit for the named values; for example, InProgressFailed (0b110) becomes
    /// Failed (0b010).
    /// </summary>
    public static CoverageIndicatorState ToFinishState(this CoverageIndicatorState state)
    {
      return state switch
      {
        CoverageIndicatorState.Normal => CoverageIndicatorState.Normal,
        CoverageIndicatorState.Success => CoverageIndicatorState.Success,
        CoverageIndicatorState.Failed => CoverageIndicatorState.Failed,

        CoverageIndicatorState.InProgressNormal => CoverageIndicatorState.Normal,
        CoverageIndicatorState.InProgressSuccess => CoverageIndicatorState.Success,
        CoverageIndicatorState.InProgressFailed => CoverageIndicatorState.Failed,

        _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
      };
    }
  }
}
