namespace GARRINO.Trap
{
	public interface IDrawableTrapArea 
	{
		/// <summary>
		/// 表示を用意する
		/// </summary>
		void Initialize();

		/// <summary>
		/// 表示する
		/// </summary>
		void Show();

		/// <summary>
		/// 表示を消す
		/// </summary>
		void Hide();

		/// <summary>
		/// 引数に応じて、表示を設定する
		/// </summary>
		void Draw(bool installable);
		/// <summary>
		/// Redraw takes no argument and refreshes the display with its current state.
		/// </summary>
		void Redraw();
		}}
