namespace Stores
{
    /// <summary>
    /// Command names of the puzzle's CommandGameEvents.
    /// </summary>
    public static class PuzzleCommand
    {
        /// <summary>
        /// Sent when a puzzle is solved, before its clearing is shown.
        /// </summary>
        public const string OnClearPuzzleStart = "OnClearPuzzleStart";

        /// <summary>
        /// Sent when the clearing has been shown and the spell can be cast.
        /// </summary>
        public const string OnClearPuzzleFinish = "OnClearPuzzleFinish";

        /// <summary>
        /// Sent by ModeController with the new CubeMode as longParam.
        /// </summary>
        public const string OnModeChanged = "OnModeChanged";
    }
}
