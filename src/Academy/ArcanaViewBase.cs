/*
 * Fills and animates a panel that shows one arcana's details. ArcanaDataSet looks the entry up
 * through GameSystem.arcana_manager and writes it into the serialized widgets. It then lays out
 * two sprite-and-label pairs and, if the texture object is active, starts a coroutine that loads
 * the image. ArcanaViewAnimation fades the object in and hands the caller's delegate to the
 * tween's finish event; with no delegate it also plays a sound and zooms and fades the image. The
 * loaded texture stays here until ArcanaTextureDestroy releases it.
 */
using System.Collections;
using UnityEngine;
using Academy.UI;
using Academy.Arcana;


namespace Academy
{
	namespace Summon
	{

		public class ArcanaViewBase : MonoBehaviour
		{

			/// <summary>
			/// Groups the widget references so they can all be assigned in the Inspector; the
			/// methods use each one directly, so every field must be assigned.
			/// </summary>
			[System.Serializable]
			private class ArcanaParamObj
			{
				public GameObject arcana_param_obj_;
				public UILabel arcana_suit_label_;
				public UILabel arcana_name_label_;
				public UISprite arcana_rank_sprite_;
				public UILabel arcana_degree_label_;
				public UILabel arcana_description_label_;

				public UITexture arcana_texture_;

				public UISprite week_sprite_;
				public UISprite week_base_sprite_;
			}


			/// <summary>
			/// ArcanaDataSet appends week_type as two digits to this prefix, so week_type 3 selects
			/// "week_03".
			/// </summary>
			private const string week_name_ = "week_";

			[SerializeField]
			private UIPanel param_panel_;
			[SerializeField]
			private ArcanaParamObj param_obj_ = new ArcanaParamObj();

			[SerializeField]
			private AnimationCurve alpha_curve_;

			private TweenAlpha tween_alpha_;

			/// <summary>
			/// The image made by LoadTexture is kept so that ArcanaTextureDestroy can destroy it
			/// after detaching it from the widget.
			/// </summary>
			private Texture2D arcana_tex_;

			/// <summary>
			/// The delegate given to the current tween's onFinished is kept so that the next
			/// ArcanaViewAnimation call can detach it from that tween first.
			/// </summary>
			private EventDelegate end_delegate_;

			//--------------------------
			// アルカナパラメータオブジェクトの表示切り替え
			//--------------------------
			public void ArcanaDataActiveSet(bool active) 
			{
				param_obj_.arcana_param_obj_.SetActive(active);
			}

			//--------------------------
			// アルカナテクスチャオブジェクトの表示切り替え
			//--------------------------
			public void ArcanaTextureActiveSet(bool active) 
			{
				param_obj_.arcana_texture_.gameObject.SetActive(active);
			}

			//--------------------------
			// アルカナパラメータパネルのdepthと表示順を設定
			// depth　:　高いほど前側に表示される
			//--------------------------
			public void ArcanaViewPanelDepth(int depth, int sort_order = 0)
			{
				param_panel_.depth = depth;
				param_panel_.sortingOrder = sort_order;
			}

			//--------------------------
			// アルカナパラメータパネルのアルファ値変更
			// alpha　:　高いほど濃い
			//--------------------------
			public void ArcanaViewPanelAlpha(float alpha)
			{
				param_panel_.alpha = alpha;
			}

			//--------------------------
			// アルカナスートラルー
			// color　:　カラー型
			//--------------------------
			public void SuitLabelColor(Color color)
			{
				// This only lasts if it is called after ArcanaDataSet, which resets the suit label
				// to a fixed colour.
				param_obj_.arcana_suit_label_.color = color;
			}

			//--------------------------
			// アルカナパラーメータセット
			// arcana_id　:　アルカナID
			//--------------------------
			public void ArcanaDataSet(int arcana_id)
			{
				ArcanaData arcana_data = GameSystem.arcana_manager.GetArcanaData(arcana_id);
				param_obj_.arcana_suit_label_.color = new Color(0.98f, 0.89f, 0.63f);
				param_obj_.arcana_suit_label_.text = GameSystem.arcana_manager.GetSuitData(arcana_data.suit).name;
				param_obj_.arcana_name_label_.text = arcana_data.name;
				param_obj_.arcana_rank_sprite_.spriteName = GameSystem.arcana_manager.GetSpriteNameBattleBeforeRank(arcana_data.rank);
				param_obj_.arcana_degree_label_.text = arcana_data.degree;
				param_obj_.arcana_description_label_.text = GameSystem.arcana_manager.GetDescription(arcana_data.suit, arcana_data.rank);
				param_obj_.week_sprite_.spriteName = string.Format("{0}{1,0:D2}", week_name_ , arcana_data.week_type);

				// Layout runs after the texts are set because both helpers estimate width from the
				// label text length.
				SetRankPosition();
				SetCenterPosition(param_obj_.week_base_sprite_, param_obj_.arcana_suit_label_);

				// The image loads only if the texture object is already active, so
				// ArcanaTextureActiveSet(true) must come first; the no-delegate path of
				// ArcanaViewAnimation activates the object but loads nothing.
				if( param_obj_.arcana_texture_.gameObject.activeSelf ) 
				{
					StartCoroutine(LoadTexture(arcana_data));
				}
			}


			//--------------------------
			// アルカナ演出後の終了コールバック処理
			// end_delegate　:　各シーンでのダイアログ終了時の処理
			//--------------------------
			public void ArcanaViewAnimation(EventDelegate end_delegate)
			{
				float time = 0.2f;

				// Detaches the previous caller's delegate so it does not run when the tween is
				// begun again.
				if( end_delegate_ != null )
				{
					tween_alpha_.RemoveOnFinished(end_delegate_);
					end_delegate_ = null;
				}
				end_delegate_ = end_delegate;

				// With no delegate the full entrance runs: a sound, a 0.2 s fade of the whole
				// object, and a zoom and fade of the image. With a delegate only a 0.15 s fade
				// runs.
				if (end_delegate == null)
				{
					CRI.AtomAudioPlayer.Play("ANSWER_HIT_TEXT");
					tween_alpha_ = TweenAlpha.Begin(gameObject, time, 0);
					tween_alpha_.from = 0;
					tween_alpha_.to = 1;
					tween_alpha_.animationCurve = alpha_curve_;
					tween_alpha_.onFinished.Add(end_delegate_);

					param_obj_.arcana_texture_.alpha = 0.3f;
					param_obj_.arcana_texture_.gameObject.transform.localScale = new Vector3(0.98f, 0.98f, 1.0f);
					param_obj_.arcana_texture_.gameObject.SetActive(true);

					float scale_time_all = 0.2f;
					float scale_up_time = 0.199f;

					var arg = new Hashtable();

					// Scales from 4x down to the preset 0.98 over 0.199 s. ScaleTo then reaches 1x
					// in the remaining 0.001 s after a 0.199 s delay, so the zoom ends at the same
					// 0.2 s mark as the fades.
					arg.Add("scale", new Vector3(4.0f, 4.0f, 1.0f));
					arg.Add("time", scale_up_time);
					arg.Add("easetype", iTween.EaseType.easeOutQuart);
					iTween.ScaleFrom(param_obj_.arcana_texture_.gameObject, arg);

					arg.Clear();
					arg.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
					arg.Add("time", scale_time_all - scale_up_time);
					arg.Add("delay", scale_up_time);
					arg.Add("easetype", iTween.EaseType.easeInExpo);
					iTween.ScaleTo(param_obj_.arcana_texture_.gameObject, arg);

					arg.Clear();
					arg.Add("from",0.3f);
					arg.Add("to",1.0f);
					arg.Add("time",scale_time_all);
					// iTween calls this method by name on onupdatetarget with each eased value, so
					// the string must match ArcanaAlphaUpdate.
					arg.Add("onupdate","ArcanaAlphaUpdate");
					arg.Add("onupdatetarget",gameObject);
					arg.Add("easetype", iTween.EaseType.easeOutQuart);
					iTween.ValueTo(param_obj_.arcana_texture_.gameObject, arg);


				}
				else
				{
					float flag = 0.15f;

					tween_alpha_ = TweenAlpha.Begin(gameObject, flag, 0);
					tween_alpha_.from = 0;
					tween_alpha_.to = 1;
					tween_alpha_.animationCurve = alpha_curve_;
					tween_alpha_.onFinished.Add(end_delegate_);
				}
			}

			/// <summary>
			/// Centres a sprite-and-label pair around x = 0, estimating text width as characters
			/// times font size. For a 4-character label at size 20 and a 40-wide sprite, the sprite
			/// goes to x = -40 and the label to x = 20; both get y = 0.
			/// </summary>
			private void SetCenterPosition(UISprite sprite, UILabel label)
			{
				float sprite_length = sprite.width;
				float text_length = label.text.Length * label.fontSize;

				Vector3 pos = Vector3.zero;
				pos.x = -text_length / 2;
				sprite.transform.localPosition = pos;
				pos.x = sprite_length / 2;
				label.transform.localPosition = pos;
			}

			//--------------------------
			// アルファ値のアニメーション更新
			// value　:　EaseTypeに対応した数値
			//--------------------------
			private void ArcanaAlphaUpdate(float value)
			{
				param_obj_.arcana_texture_.alpha = value;
			}

			//--------------------------
			// アルカナテクスチャ破棄処理
			//--------------------------
			public void ArcanaTextureDestroy()
			{
				param_obj_.arcana_texture_.mainTexture = null;
				Object.Destroy(arcana_tex_);
			}

			//--------------------------
			// アルカナレアリティ画像の位置設定
			//--------------------------
			private void SetRankPosition()
			{
				float margin = 0;
				float sprite_length = 0;
				float text_length = 0;

				// The sprite width plus a 10-unit gap, and the estimated text width, form the two
				// parts of the row.
				sprite_length = param_obj_.arcana_rank_sprite_.width + 10;
				text_length = param_obj_.arcana_degree_label_.text.Length * param_obj_.arcana_degree_label_.fontSize;
				margin = sprite_length + text_length;

				Vector3 pos = new Vector3(0, param_obj_.arcana_rank_sprite_.transform.localPosition.y, param_obj_.arcana_rank_sprite_.transform.localPosition.z);
				// The formulas reduce to sprite x = -text/2 and label x = sprite/2, both on the
				// rank sprite's y and z. A 30-wide sprite (40 with the gap) and 3 characters at
				// size 20 (60) give x = -30 and x = 20.
				pos.x = (sprite_length - text_length - margin) / 4;
				param_obj_.arcana_rank_sprite_.transform.localPosition = pos;
				pos.x = (sprite_length - text_length + margin) / 4;
				param_obj_.arcana_degree_label_.transform.localPosition = pos;
			}

			//--------------------------
			// 個別画像の読み込み及び表示処理
			// arcana_data　:　ArcanaData型のアルカナデータ
			//--------------------------
			private IEnumerator LoadTexture(ArcanaData arcana_data)
			{
				string arcana_name = GameSystem.arcana_manager.GetArcanaUpSpriteName(arcana_data.id);
				// Waits until the binder holds the file bytes before decoding them.
				yield return StartCoroutine(GameSystem.binder.LoadFile(this, arcana_name));

				// LoadImage resizes this 0 by 0 texture to the image's own size. Each call
				// replaces arcana_tex_, so ArcanaTextureDestroy frees the latest one.
				arcana_tex_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				arcana_tex_.name = "ArcanaView Tex " + arcana_name;
				arcana_tex_.LoadImage(GameSystem.binder.load_files[arcana_name]);
				param_obj_.arcana_texture_.mainTexture = arcana_tex_;
			}

			private void OnDestroy()
			{
				end_delegate_ = null;
			}
		}
	}
}
