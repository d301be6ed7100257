namespace Pathfinding {
	/// <summary>
	/// Controls how much information to log to the console when a path is completed.
	/// Using This can be useful to track down why a path might not be completing correctly.
	/// </summary>
	public enum PathLog {
		/// <summary>No Logging (or very minimal)</summary>
		None,
		/// <summary>Will Log the Path.error messages on error and a short message when a path completes successfully</summary>
		Normal,
		/// <summary>
		/// Logs errors, warnings and info about the pathfinding
		/// Warning: This incurs an overhead on the pathfinding
		/// </summary>
		Heavy,
		/// <summary>Will log all info directly to the game window instead of the Console. May be useful on builds.</summary>
		InGame,
		/// <summary>Only Log Errors (such as exceptions) to the debug log</summary>
		OnlyErrors
	}
}
