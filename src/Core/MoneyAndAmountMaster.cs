/*
 * One level row of the cost/amount table, loaded through MasterTableBase in MasterDataManager and
 * exposed as a list; ToString writes every field for the debug log printed while loading.
 */
using Tulip.Util;

namespace GARRINO.Core 
{
    /// <summary>
    /// Class money and amount master.
    /// </summary>
	public class MoneyAndAmountMaster : MasterBase
	{
        public int level;
        public int money;
        public int moneyLevelUpPointCost;
        public int amount;
        public int amountLevelUpPointCost;

        public override string ToString()
        {
            var ret = "----- dump money and amount master -----\n";
            ret += "level: " + level+ "\n";
            ret += "money: " + money + "\n";
            ret += "moneyLevelUpPointCost: " + moneyLevelUpPointCost + "\n";
            ret += "amount: " + amount + "\n";
            ret += "amountLevelUpPointCost: " + amountLevelUpPointCost + "\n";
            return ret;
        }
	}
}
