namespace GARRINO.Doll
{
	/// <summary>
	/// ダメージによって人形に対してペイント可能なオブジェクト 
	/// </summary>
	public interface IBurnPaintable
	{
		/// <summary>
		/// Burnのadjustを行う
		/// </summary>
		void Initialize();
		
		/// <summary>
		/// BodyTypeに対して、BurnLevelを元にペイントを行う
		/// </summary>
		/// <param name="burnLevel">Burn level.</param>
		void Paint(BurnLevel burnLevel);
	}
}
