namespace Pathfinding {
	/// <summary>State of a path</summary>
	public enum PathCompleteState {
		/// <summary>The path has not yet been calculated</summary>
		NotCalculated,
		/// <summary>Path calculation failed</summary>
		Error,
		/// <summary>The path was successfully calculated</summary>
		Complete,
		/// <summary>
		/// The path was calculated, but the supplied end point was invalid so a path to the closest point was returned instead
		/// </summary>
		Partial
	}
}
