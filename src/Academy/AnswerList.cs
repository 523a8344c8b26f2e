/*
 * Shows one answer row as a button. Initialize stores the choice data and its zero-based index,
 * and spawns a hit flash and a correct-answer loop effect under the button sprite the first time.
 * It then fills the labels and sprites from the bet. The spawned effects are kept in
 * create_trans_list_ so DespownCreateEffect can return them to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

namespace Academy
{
	namespace Answer
	{
		public class AnswerList : UI.ButtonTemplate
		{
			GameData.ProphecyAnswerData answer_data_;

			[SerializeField] private UILabel 	ui_label_;						// オブジェクトに貼り付けてある Label へのポインタ
			[SerializeField] private UILabel 	gold_label_;					//	ゴールドラベル
			[SerializeField] private UISprite	answer_num_sprite_;				//	答え番号
			[SerializeField] private UISprite	flag_sprite_;					//	確信か通常か

			//  答えの番号
			private int answer_num_ = 0;
			//  正解時出るキラキラ
			private GameObject answer_correct_loop_eff_ = null;
			//	ヒットエフェクト
			private GameObject hit_object_ = null;

			AnswerManager manager_;

			List<Transform> create_trans_list_ = new List<Transform>();

			public void Initialize(AnswerManager manager, GameData.ProphecyAnswerData data, int num)
			{
				answer_data_ = data;
				answer_num_ = num;

				// Only the first manager passed in is kept.
				if( manager_ == null ){ manager_ = manager; }
				
				CreateEffectSet();
				// The hit flash is hidden again on every Initialize.
				hit_object_.SetActive(false);

				ButtonDataSet();
			}

			public void ListViewSet(bool active)
			{
				gameObject.SetActive( active );
			}
			
			public void AnswerHitEffect(bool active)
			{
				hit_object_.SetActive( active );
			}

			public bool AnswerHitEffectGetActive(){
				return hit_object_.activeSelf;
			}

			public void AnswerCorrectLoopEffectActive(bool active)
			{
				answer_correct_loop_eff_.SetActive( active );
			}

			public void DespownCreateEffect(){
				// Each effect is reactivated before it goes back to the pool through the effect
				// manager.
				for(int i = 0; i < create_trans_list_.Count; i++){
					create_trans_list_[i].gameObject.SetActive(true);
					manager_.scene_controller_.effect_manager.Despawn(create_trans_list_[i]);
				}
				create_trans_list_.Clear();
			}

			private void CreateEffectSet()
			{
				// Spawned only once per row, parented to the button sprite, and kept hidden until
				// AnswerHitEffect is called.
				if( hit_object_ == null ){
					Transform create_trans = manager_.scene_controller_.effect_manager.Create("ef_answer_flameflash_00");
					create_trans.gameObject.SetActive( false );
					create_trans.parent = ui_sprite.transform;
					create_trans.localScale = Vector3.one;
					hit_object_ = create_trans.gameObject;
					create_trans_list_.Add( create_trans );
				}

				hit_object_.transform.localPosition = Vector3.zero;

                if (answer_correct_loop_eff_ == null)
                {
                    Transform create_trans = manager_.scene_controller_.effect_manager.Create("ef_answer_flameflash_correct_00");
                    create_trans.gameObject.SetActive( false );
                    create_trans.parent = ui_sprite.transform;
                    create_trans.localScale = new Vector3( 568, 568, 568 );
                    create_trans.localPosition = Vector3.zero;
                    answer_correct_loop_eff_ = create_trans.gameObject;
                    create_trans_list_.Add( create_trans );
                }
                answer_correct_loop_eff_.transform.localPosition = Vector3.zero;

			}

            private void ButtonDataSet()
            {
                ui_label_.text = answer_data_.answer_word;
                // Index 0 becomes sprite "number_question_01" through answer_num_ + 1 and
                // two-digit padding.
                answer_num_sprite_.spriteName = string.Format( "number_question_{0:00}", answer_num_ + 1);
                if (answer_data_.bet_price >= 0)
                {
                    // For a bet of 1500 at odds 12.34, the text becomes
                    // "[000000]1,500G×[ff0000]12.3[-][-]"; odds of 10 or more are wrapped in red.
                    gold_label_.text = "[000000]" + answer_data_.bet_price.ToString("#,0") + "G";
                    string local_rate = answer_data_.bet_odds_rate.ToString("f1");
                    if (answer_data_.bet_odds_rate >= 10)
                    {
                        local_rate = "[ff0000]" + answer_data_.bet_odds_rate.ToString("f1") + "[-]";
                    }
                    gold_label_.text += "×" + local_rate + "[-]";
                }
                else
                {
                    gold_label_.text = string.Empty;
                }

                // A confidence bet shows sprite _04 with the flag visible, a normal bet shows _00,
                // and an unbet choice shows _01. The flag is hidden in both of the last two cases.
                if (answer_data_.bet_price >= 0)
                {
                    if (answer_data_.confidence_flag == 1)
                    {
                        SetSprite("prophecytest_choices_04");
                        flag_sprite_.alpha = 1.0f;
                    }
                    else
                    {
                        SetSprite("prophecytest_choices_00");
                        flag_sprite_.alpha = 0.0f;
                    }
                }
                else
                {
                    SetSprite("prophecytest_choices_01");
                    flag_sprite_.alpha = 0.0f;
                }
            }


			void OnDestroy()
			{
				hit_object_ = null;
				answer_correct_loop_eff_ = null;
			}
		}

	}
}
