namespace SimpleJSON
{
	/// <summary>
	/// バイナリでシリアライズされる
	/// JSON の 型。
	/// </summary>
	public enum JSONBinaryTag
	{
		/// <summary>
		/// The numbers are explicit because they are written into binary data, so existing values
		/// must not change.
		/// </summary>
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
}
