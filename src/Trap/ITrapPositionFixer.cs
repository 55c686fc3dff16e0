using UnityEngine;
using GARRINO.Room;

namespace GARRINO.Trap {
	/// <summary>
	/// Interface of fixing position in trap.
	/// </summary>
	public interface ITrapPositionFixer {
		/// <summary>
		/// transformの位置を固定する
		/// </summary>
		void Fix (RoomAreaDetailType type);
	}
}
