namespace GARRINO.Trap {
	/// <summary>
	/// 値の変化に応じて表示を書き換える可能性のあるinterface
	/// </summary>
	public interface IRedrawableTrap {
		/// <summary>
		/// Refreshes the display after a value has changed.
		/// </summary>
		void Redraw();
	}}
