/*
 * One mission row, filled by MasterTableBase from the mission CSV and read by MissionCore;
 * ToString dumps every field for the debug log.
 */
using Tulip.Util;

namespace GARRINO.Core 
{
	public class MissionMaster : MasterBase
	{
		public int number;
        public string mission;
        public int rewardpoint;
        public string type;
        /// <summary>
        /// The weapon fields hold trap master ids, and 0 leaves a slot unused; a nonzero damage or
        /// times selects the damage or times check instead of a combo.
        /// </summary>
        public int weapon1;
        public int weapon2;
        public int weapon3;
        public int damage;
        public int times;

        public override string ToString()
        {
            var ret = "----- dump mission master ----\n";
            ret += "number: " + number + "\n";
            ret += "mission: " + mission + "\n";
            ret += "rewardpoint: " + rewardpoint + "\n";
            ret += "type: " + type + "\n";
            ret += "weapon1: " + weapon1 + "\n";
            ret += "weapon2: " + weapon2 + "\n";
            ret += "weapon3: " + weapon3 + "\n";
            ret += "damage: " + damage + "\n";
            ret += "times: " + times + "\n";
            return ret;
        }
		
	}
}
