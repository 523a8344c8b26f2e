/*
 * On Start, runs Entry on the party select and the arcana list that are set in the Inspector; the
 * OK and Back callbacks only write to the log.
 */
using Academy;
using Academy.UI;
using UnityEngine;

namespace Academy.Battle {
    public class BattlePartySelectController : MonoBehaviour
    {
        [SerializeField] BattlePartySelect battle_party_select;
        [SerializeField] ArcanaList arcana_list_;

        //-----------------------------------------------------------
        // ボタンのコールバック
        //-----------------------------------------------------------
        public void OnOK() {
            Debug.Log("OK");
        }

        public void OnBack() {
            Debug.Log("Back");
        }

        //-----------------------------------------------------------
        // 起動
        //-----------------------------------------------------------
        void Start()
        {
            // BattlePartySelect and ArcanaList also call Entry in their own Start, so each Entry
            // is called from both places.
            battle_party_select.Entry();
            arcana_list_.Entry();
        }
    }
}
