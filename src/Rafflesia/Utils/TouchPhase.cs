namespace Rafflesia.Utils {
	/// <summary>
	/// Unityのデフォルトできているものと等価
	/// </summary>
	public enum TouchPhase {
		/// <summary>
		/// Trapが選ばれていない時に、設定される初期化のtypeの変更
		/// </summary>
		None = 99,

		/// <summary>
		/// A finger touched the screen.
		/// </summary>
		Began = 0,

		/// <summary>
		/// A finger moved on the screen.
		/// </summary>
		Move = 1,

		/// <summary>
		/// A finger is touching the screen but hasn't moved since the last frame.
		/// </summary>
		Stationary = 2,

		/// <summary>
		/// A finger was lifted from the screen. This is the final phase of a touch.
		/// </summary>
		Ended = 3,

		/// <summary>
		/// The system cancelled tracking for the touch, as when (for example) the user puts the device to her face or more than five touches happened simultaneously. This is the final phase of a touch.
		/// </summary>
		Canceled = 4
	}
}
