namespace GARRINO.Room 
{
	/// <summary>
	/// ステージの大まかな分類
	/// </summary>
	public enum RoomAreaType 
	{
		/// <summary>
		/// Walls are not split into left and right here, unlike RoomAreaDetailType.
		/// </summary>
		Floor,
		Wall,
		Roof,
		Back,
	}
}
