namespace SWorker
{
	/// <summary>
	/// ツイートの結果。
	/// </summary>
	public enum SocialWorkerResult 
	{
		/// <summary>
		/// 成功。
		/// </summary>
	    Success,
		
		/// <summary>
		/// 未使用 (Error でまとめらた)。
		/// </summary>
	    NotAvailable,
		
		/// <summary>
		/// 失敗。
		/// </summary>
	    Error,
	}
}
