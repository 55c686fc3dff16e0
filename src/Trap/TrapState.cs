namespace GARRINO.Trap {
	/// <summary>
	/// Trapの状態
	/// </summary>
	public enum TrapState {
		/// <summary>
		/// A trap moves from Init to Play and then to Finish.
		/// </summary>
		Init,
		Play,
		Finish,
	}
}
