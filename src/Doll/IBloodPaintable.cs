namespace GARRINO.Doll
{
	/// <summary>
	/// ダメージによって人形に対してペイント可能なオブジェクト 
	/// </summary>
	public interface IBloodPaintable
	{
		/// <summary>
		/// BodyType を取得する
		/// </summary>
		BodyType GetBodyType ();

		/// <summary>
		/// Bloodのajustを行う
		/// </summary>
		void Initialize();
		
		/// <summary>
		/// BodyTypeに対して、BloodLevelを元にペイントを行う
		/// </summary>
		/// <param name="bloodLevel">Blood level.</param>
		void Paint(BloodLevel bloodLevel);
	}
}
