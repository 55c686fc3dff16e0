/*
 * One trap type's display name and unlock damage, built by NameAndUnlockCore.Setup from JSON;
 * ToString feeds its debug log.
 */
using GARRINO.Trap;

namespace GARRINO.Core 
{
	public class NameAndUnlockMaster
	{
		public TrapType type;
        public int damage;
        public string name;

        public override string ToString()
        {
            var ret = "----- dump name and unlock -----\n";
            ret += "type: " + type.ToString()+ "\n";
            ret += "name: " + name + "\n";
            ret += "damage: " + damage + "\n";
            return ret;
        }
	}
}
