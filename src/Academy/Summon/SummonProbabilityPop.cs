/*
 * Shows a popup listing summon probabilities by rank, one pooled row per entry. Awake registers a
 * pool for the row prefab. ProbabilityPopActive blocks other buttons, dims the screen behind the
 * panel, spawns and fills the rows, and arranges them with the grid. Close returns the rows to the
 * pool and undoes the button layer and the dim, so each open must be paired with one Close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Academy.UI;

namespace Academy.Summon {
	// 一つ一つの確率表示を行う場所の処理　//
	public class SummonProbabilityList : MonoBehaviour {
		[SerializeField] private UISprite		rank_sprite_;		// 確率表示する物のランク
		[SerializeField] private UILabel		prob_label_;		// 確率のラベル

		// 設定する時の処理　//
		public void RankProbabilityData(int rank, string probability){
			// データを設定する　//　
			rank_sprite_.spriteName = GameSystem.arcana_manager.GetSpriteNameArcanaBkHd(rank);
			prob_label_.text = probability;
		}

	}


	// ポップアップ自体の仕組み　//
	public class SummonProbabilityPop : MonoBehaviour {

		// 確率表示用の構造体 //
		[Serializable]
		public class SummonProbabilityData {
			public float probability_ = 0.0f;
			public int rank_; // Sprite用
			public string rate_display_ = string.Empty; // ラベルで使用
		}
		
		[SerializeField] private ButtonTemplate					ok_button_;				// 閉じるボタンのデリゲート
		[SerializeField] private UIPanel						panel_;					// 深度用
		
		[SerializeField] private Transform						list_base_trans_;		// リストの親
		[SerializeField] private Transform						create_list_;			// リストを生成する物
		
		[SerializeField] private UIGrid							grid_;					// グリッド　リスポジしておく
		
		[SerializeField] private AndroidBackKey					android_back_key_;		// アンドロイドの戻るキー
		
		private List<Transform>		list_trans_ = new List<Transform>();		// 作った物を動的にデストロイしておく

		#region 公開処理
		// ポップアップを有効化して確率を設定させて、ボタンで閉じる。
		public void ProbabilityPopActive(List<SummonProbabilityData> prob_data){
			// The Android back key clicks the OK button, which runs Close.
			this.android_back_key_.SetSendMessageObject(this.ok_button_.gameObject, "OnClick");
			
			// ボタンを無効なフォルダに入りこませる (押せなくしておく)
			GameSystem.button_controller.NextLayer();

			// ポップアップを有効化できるようにしておく
			transform.gameObject.SetActive(true);

			// ポップアップの深度を修正する
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, panel_.depth-1, 0.7f, 0);
			// 閉じるボタンのデリゲートを設定しておく
			ok_button_.SetDelegate(Close);
			
			// Close despawns the rows but leaves them in this list, so the list is cleared here
			// before new rows are added.
			this.list_trans_.Clear();
			// 引き取ってきたデータからリストを生成する
			for(int i=prob_data.Count-1; i>=0; --i){
				// pool処理しているのでデータを表示できるようにしておく
				Transform trans = GameSystem.scene_controller.PoolObjectCreate(this.create_list_);
				// 親を設定して表示する
				trans.parent = this.list_base_trans_;
				// Rows are created from the last data entry to the first. The scale is reset after
				// reparenting each row.
				trans.localScale = Vector3.one;
				this.list_trans_.Add(trans);
				
				SummonProbabilityList prob_list = trans.GetComponent<SummonProbabilityList>();
				// rank_ is stored one higher than the index the sprite lookup takes. For example,
				// rank_ 3 is passed as 2.
				prob_list.RankProbabilityData(prob_data[i].rank_-1, prob_data[i].rate_display_);
			}
			this.grid_.Reposition();
			ok_button_.ResetLayer();
		}
		
		
		// ポップアップを閉じる時の処理 -> ボタンのデリゲートで受け取る
		private void Close(int flag){
			android_back_key_.SetSendMessageObject(null, "OnClick");
			
			// 生成したオブジェクトを全て削除して　いなくなってもらう
			for(int i=0; i<list_trans_.Count; ++i){
				// Each row goes back to the pool registered in Awake rather than being destroyed.
				GameSystem.scene_controller.PoolDespown(list_trans_[i]);
			}
			transform.gameObject.SetActive(false);
			// 閉じる
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
			// ボタンを元に戻す
			GameSystem.button_controller.BackLayer();
		}
		#endregion

		#region その他
		// プールしておく
		void Awake(){
			// Registers the row prefab once per instance, so PoolObjectCreate can spawn rows from
			// it.
			var prefab_pool = new PathologicalGames.PrefabPool(this.create_list_);
			GameSystem.scene_controller.PrefabPoolCreate(prefab_pool);
		}
		#endregion

		#region 削除処理
		private void OnDestroy() {
			ok_button_.DelegateClear();
			
			ok_button_ = null;
			panel_ = null;
			list_base_trans_ = null;
			create_list_ = null;
			
			grid_ = null;
			
			android_back_key_ = null;
			
			list_trans_.Clear();    list_trans_ = null;
		}
		#endregion
	} // class SummonProbabilityPop
}
