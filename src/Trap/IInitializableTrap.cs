namespace GARRINO.Trap {
	/// <summary>
	/// Trapの初期化を行うinterface
	/// </summary>
	public interface IInitializableTrap {
		/// <summary>
		/// Called once to set up a trap before it is used.
		/// </summary>
		void Initialize ();
	}}
