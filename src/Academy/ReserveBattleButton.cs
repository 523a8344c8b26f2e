/*
 * Fills one row of the reserved battle list from a saved arcana record: the suit and arcana name,
 * the rank sprite, the capture rate, the save date and a reverse icon. Initialize also stores the
 * arcana's battle data, which Start later uses to show the card, so Initialize must run before
 * Start. A click only forwards to the delegate the owning list set.
 */
using UnityEngine;
using Academy.Arcana;

namespace Academy
{
	namespace MyRoom
	{
		public class ReserveBattleButton : UI.ButtonTemplate
		{
			[SerializeField]
			private Arcana.ArcanaCard arcana_card_;

            /// <summary>
            /// Suit index derived from the arcana id; used only to look up the suit name.
            /// </summary>
            private int suit;


            [System.Serializable]
            private class ParameterObj
            {
                public UISprite rank;
                public UILabel name;
                public UILabel capture;
                public UILabel time;
                public GameObject max_capture;
                public GameObject reverse_icon;

                ~ParameterObj()
                {
                    rank = null;
                    name = null;
                    capture = null;
                    time = null;
                }
            }
			[SerializeField]
			private ParameterObj param_obj_ = new ParameterObj();



            // アルカナID
            private BattleArcanaData arcana_battle_data_ = new BattleArcanaData();


			public void Initialize( API.SaveArcanaData data )
			{
                suit = GameSystem.arcana_manager.GetSuit(data.arcanaId);
                string name = GameSystem.arcana_manager.GetSuitData(suit).name;
                // The label reads "suit name - arcana name".
                name = name + " - " + GameSystem.arcana_manager.GetArcanaData(data.arcanaId).name;
                param_obj_.name.text = name;

                // rank is one-based here; rank 1 requests sprite index 0.
                string rank = GameSystem.arcana_manager.GetSpriteNameArcanaBkHd(data.rank -1 );
				param_obj_.rank.spriteName = rank;
				param_obj_.rank.MakePixelPerfect();

				// At 100 or above the max marker replaces the percentage text; for example, 85
				// shows "85%".
				if( data.captureRate >= 100 )
				{
					param_obj_.capture.gameObject.SetActive( false );
					param_obj_.max_capture.SetActive(true);
				}
				else
				{
					param_obj_.capture.gameObject.SetActive( true );
					param_obj_.max_capture.SetActive(false);
					param_obj_.capture.text = data.captureRate.ToString() + "%";
				}

                // DateTime.Parse throws FormatException on text it cannot read; the "/" in the
                // output format is the current culture's date separator.
                System.DateTime date = System.DateTime.Parse(data.savedDate);
				param_obj_.time.text = date.ToString("yyyy/MM/dd HH:mm");

				// Values other than 0 and 1 leave the icon in its previous state, which matters
				// for a reused pooled row.
				if( data.upsideDownFlag == 0 ) // 正位置は非表示
				{
					param_obj_.reverse_icon.SetActive(false);
				}
				else if( data.upsideDownFlag == 1 ) // 逆位置は逆位置アイコン表示
				{
					param_obj_.reverse_icon.SetActive(true);
				}

                arcana_battle_data_ = GameSystem.arcana_manager.GetBattleArcanaData(data.arcanaId);
			}

			public void ButtonActive( bool active )
			{
				gameObject.SetActive(active);
			}

			public override void Click()
			{
				CallDelegate();
			}

            void Start()
            {
                // Reads arcana_battle_data_, so a row whose Initialize never ran shows the default
                // data's id.
                arcana_card_.ViewArcanaCard(arcana_battle_data_.id);
            }

            public override void OnDestroy()
            {
                base.OnDestroy();

                param_obj_ = null;
                arcana_card_ = null;
                arcana_battle_data_ = null;
            }
		}
	}
}
