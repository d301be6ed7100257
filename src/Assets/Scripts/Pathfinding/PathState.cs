namespace Pathfinding {
	/// <summary>
	/// State of a path in the pathfinding pipeline.
	/// See: <see cref="Path.state"/>
	/// </summary>
	public enum PathState : int {
		/// <summary>The path has been created but not yet requested</summary>
		Created = 0,
		/// <summary>The path is in the queue waiting to be calculated</summary>
		PathQueue = 1,
		/// <summary>The path is being calculated</summary>
		Processing = 2,
		/// <summary>The path is ready and waiting to be returned</summary>
		ReturnQueue = 3,
		/// <summary>The path has been returned</summary>
		Returned = 4
	}
}
