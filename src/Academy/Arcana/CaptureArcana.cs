/*
 * Shows a stat card for one arcana picked by id. SetParameter turns the id into a suit and rank
 * through the arcana manager and builds the data with exp 0. SetUIData then writes the icon and
 * every label from that data. Set arcana_book before calling SetParameter, because it is passed on
 * to the icon.
 */
using UnityEngine;
using GameTextBank;

namespace Academy.Arcana
{
    public class CaptureArcana : MonoBehaviour
    {
        [System.Serializable]
        class ParameterOpj
        {
            [SerializeField]
            public ArcanaIcon arcana_icon;
            [SerializeField]
            public UILabel name_label;
            [SerializeField]
            public UISprite rank_label;
            [SerializeField]
            public UILabel level_label;
            [SerializeField]
            public UILabel pow_label;
            [SerializeField]
            public UILabel def_label;
            [SerializeField]
            public UILabel agi_label;
            [SerializeField]
            public UILabel deauty_label;
            [SerializeField]
            public UILabel hp_label;
        }

        [SerializeField]
        ParameterOpj param_obj_ = new ParameterOpj();

        BattleArcanaData arcana_data_;

        public BattleArcanaBook arcana_book
        {
            get;
            set;
        }

        bool is_levelup_end_ = false;

        public bool is_levelup_end
        {
            get
            {
                return is_levelup_end_;
            }
        }

        public void SetParameter(int id)
        {
            arcana_data_ = new BattleArcanaData();

            int suit = GameSystem.arcana_manager.GetSuit(id);
            int rank = GameSystem.arcana_manager.GetRank(id);
            // With exp 0, the shown stats are the ones CreateArcanaData gives for no experience.
            arcana_data_ = GameSystem.arcana_manager.CreateArcanaData(suit, rank,0);

            SetUIData();
        }

        void SetUIData()
        {
            param_obj_.arcana_icon.arcana_book = arcana_book;
            param_obj_.arcana_icon.SetData(arcana_data_);
            param_obj_.name_label.text = arcana_data_.name;
            // The rank is padded to two digits, so rank 3 selects "common_rank_a_03".
            param_obj_.rank_label.spriteName = "common_rank_a_" + string.Format("{0:D2}", arcana_data_.rank);
            // Concatenating with string.Empty turns each number into label text.
            param_obj_.level_label.text = string.Empty + arcana_data_.level;
            param_obj_.pow_label.text = string.Empty + arcana_data_.pow;
            param_obj_.def_label.text = string.Empty + arcana_data_.def;
            param_obj_.agi_label.text = string.Empty + arcana_data_.agi;
            param_obj_.deauty_label.text = string.Empty + arcana_data_.beauty;
            param_obj_.hp_label.text = string.Empty + arcana_data_.hp;
        }
    }
}
