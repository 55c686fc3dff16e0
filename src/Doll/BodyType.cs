namespace GARRINO.Doll {
	/// <summary>
	/// 血がでる部位
	/// </summary>
	public enum BodyType {
		/// <summary>
		/// The body regions that blood can be painted on.
		/// </summary>
		Head,
		UpperBody,
		LowerBody,
	}
}
