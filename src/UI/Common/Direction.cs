namespace GARRINO.UI.Common
{
	/// <summary>
	/// 上下に関するenum
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Down has the value zero, so it is the default.
		/// </summary>
		Down,
		Up,
	}
}
