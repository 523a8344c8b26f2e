/*
 * Request data shared by the battle/end, battle/resume and battle/getProphecy calls; the builders
 * copy the nested pv2 object under the pv2 key.
 */
using System.Collections.Generic;

namespace API
{
    public class BattleEndRequestV2 : BaseAPIRequest
    {
        public string token;

        public int bigArcanaBattleId = 0;
        public int type = 0;
        public int endFlag = 0;

        public BattleEndRequestV2pv2 pv2 = new BattleEndRequestV2pv2();

        public List<SkillItemData> skillItemData = new List<SkillItemData>();
    }

    public class BattleEndRequestV2pv2
    {
        public int useProphecy = 0;
        /// <summary>
        /// Because this defaults to 1, a freshly created pv2 already passes the builders' inclusion
        /// check.
        /// </summary>
        public int playerSkillId = 1;
        public List<int> playerSkillTargertArcanaIds = new List<int>();
        public List<int> useDeathblowArcanaIds = new List<int>();
        public int helpArcanaDeckPos = -1; //援軍
        public int rejectHelp = 0; //拒否援軍
    }
}
