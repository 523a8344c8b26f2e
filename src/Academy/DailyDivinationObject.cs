/*
 * Plays a daily card reveal: LoadCard runs first as a coroutine to bind the card archive, show the
 * card back and decode the face image into a held texture. SetData then fills the labels, hides
 * the result widgets and starts a chain of timed iTween animations that hand off to each other
 * through Invoke. The chain turns the card edge-on, swaps in the preloaded face, moves the card
 * aside, shows the detail, slides the character in and finally reveals the message, bonus and
 * buttons. The face swap uses whatever texture LoadCard has decoded, so LoadCard must have
 * finished before the flip reaches its midpoint. Either button or the Android back key closes the
 * view, frees textures, returns to the previous button layer and fires push_close.
 */
using UnityEngine;
using System.Collections;

using Academy.UI;
using Academy.Common;




namespace Academy
{
	namespace DailyDivination
	{
		/// <summary>
		/// デイリー占い
		/// </summary>
		public class DailyDivinationObject : ObjectBase
		{
			/// <summary>
			/// トランプの最大値
			/// </summary>
			const int max_num = 22;
			/// <summary>
			/// Archive bound by LoadCard for the card images and unbound again once both images are
			/// read.
			/// </summary>
			const string cpk_name = "tarotcard.cpk";
			/// <summary>
			/// 自分のカードの名前
			/// </summary>
			const string card_name_top = "tarotcard_";
			/// <summary>
			/// 裏のカードの名前
			/// </summary>
			const string card_back_name_top = "tarotcard_back";
			/// <summary>
			/// テクスチャの拡張子
			/// </summary>
			const string texture_bottom = ".png";

			/// <summary>
			/// 閉じる時に押された時の処理
			/// </summary>
			public PushDelegate push_close;
			/// <summary>
			/// はいボタン
			/// </summary>
			[SerializeField] ButtonTemplate ok_button_;
			/// <summary>
			/// 閉じるボタン
			/// </summary>
			[SerializeField] ButtonTemplate area_button_;
			/// <summary>
			/// 占いの詳細
			/// </summary>
			[SerializeField] UILabel detail_;
			/// <summary>
			/// メッセージ
			/// </summary>
			[SerializeField] UILabel message_;
			/// <summary>
			/// メッセージのGameObject
			/// </summary>
			[SerializeField] GameObject message_obj_;

			/// <summary>
			/// 女装備
			/// </summary>
			[SerializeField] Transform chara_obj_;
			/// <summary>
			/// カードの表
			/// </summary>
			[SerializeField] UITexture card_;
			/// <summary>
			/// カードの名前
			/// </summary>
			[SerializeField] UILabel name_;
			/// <summary>
			/// ボーナス文字
			/// </summary>
			[SerializeField] UISprite bonus_;
			/// <summary>
			/// 戻る
			/// </summary>
			[SerializeField] AndroidBackKey android_back_key_;

			/// <summary>
			/// テクスチャのロード
			/// </summary>
			[SerializeField] SetBinderTexture binder_texture_;

			/// <summary>
			/// カードの番号
			/// </summary>
			int card_id_;
			/// <summary>
			/// トランプが逆か
			/// </summary>
			bool reverse_;
			/// <summary>
			/// 読み込み用テクスチャ
			/// </summary>
			Texture2D load_texture_;

			/// <summary>
			/// データのセット
			/// </summary>
			/// <param name="detail">Detail.</param>
			/// <param name="message">Message.</param>
			/// <param name="id">Identifier.</param>
			/// <param name="reverse_type">Reverse_type.</param>
			/// <param name="sprite_name">Sprite_name.</param>
			public void SetData( string detail, string message, int id, int reverse_type, string name, string sprite_name )
			{
				// For a non-negative id this wraps it into 0..21, e.g. 25 gives 3; the face image
				// itself comes from the number passed to LoadCard, not from this value.
				card_id_ = id % max_num;
				// Only a reverse_type of 1 marks the card as reversed; any other value shows it
				// upright.
				reverse_ = reverse_type == 1;

				detail_.text = detail;
				message_.text = message;

				// Both buttons share PushButton, so either one closes the view the same way.
				ok_button_.SetDelegate( PushButton );
				area_button_.SetDelegate( PushButton );

				name_.text = name;
				bonus_.spriteName = sprite_name;

				// Name, detail and bonus start hidden and are made visible at fixed points of the
				// animation chain.
				bonus_.alpha = 0;
				detail_.alpha = 0;
				name_.alpha = 0;

				// Shifts the character 400 units right of its current position; CharaIn later
				// tweens it to local x 176, which is the slide-in.
				chara_obj_.localPosition += Vector3.right*400;
				// Buttons and message stay inactive until AnimationEnd, so the buttons cannot be
				// pressed while the animation runs.
				ok_button_.gameObject.SetActive( false );
				area_button_.gameObject.SetActive( false );
				message_obj_.SetActive( false );
				card_.transform.localPosition = Vector3.zero;
				card_.transform.localRotation = new Quaternion( 0, 0, 0, 0 );

				// A reversed card gets a different starting rotation, set before the flip tweens
				// begin.
				if( reverse_ == true )
				{
					card_.transform.localRotation = new Quaternion( 0, 0, 180, 0 );
				}

				// カードのアニメーションスタート
				CardAnimationStart();


				if( android_back_key_ != null )
				{
					// Routes the Android back key to the OK button's OnClick, so back behaves like
					// pressing OK; Close clears this route again.
					android_back_key_.SetSendMessageObject( ok_button_.gameObject, "OnClick" );
				}
			}

			/// <summary>
			/// 閉じる
			/// </summary>
			public override void Close()
			{
				if( android_back_key_ != null )
				{
					android_back_key_.SetSendMessageObject( null, "OnClick" );
				}

				// Frees the decoded face texture and whatever the card currently shows, then
				// returns the button controller to the previous layer.
				Destroy( load_texture_ );
				Destroy( card_.mainTexture );

				GameSystem.button_controller.BackLayer();
			}

			/// <summary>
			/// ボタンが押された時の処理
			/// </summary>
			/// <param name="flag">Flag.</param>
			void PushButton( int flag )
			{
				// Close runs before push_close so the textures and layer are released before the
				// caller reacts.
				Close();

				if( push_close != null )
				{
					push_close();
				}
			}

			/// <summary>
			/// カードを初める
			/// </summary>
			void CardAnimationStart()
			{
				card_.transform.localPosition = Vector3.zero;
				card_.transform.localScale = Vector3.one;

				// 時間
				float delay_time = 1f;
				// Timeline: from 1.0 s to 1.5 s the card turns to 90 degrees on y and grows to
				// 1.2; at 1.5 s the face is swapped in; from 1.5 s to 2.0 s it turns back to 0 and
				// shrinks to 1; at 2.0 s CardAnimationMove starts.
				float time = 0.5f;

				Hashtable hash = new Hashtable();

				hash.Add( "y", 90 );
				hash.Add( "islocal", true );
				hash.Add( "delay", delay_time );
				hash.Add( "time", time );
				hash.Add( "easetype", iTween.EaseType.easeOutCubic );

				iTween.RotateTo( card_.gameObject, hash );

				// 拡大
				hash.Clear();
				hash.Add( "x", 1.2f );
				hash.Add( "y", 1.2f );
				hash.Add( "islocal", true );
				hash.Add( "delay", delay_time );
				hash.Add( "time", time );
				hash.Add( "easetype", iTween.EaseType.easeOutCubic );

				iTween.ScaleTo( card_.gameObject, hash );

				// Fires exactly when the first rotation ends, so the texture change happens while
				// the card is edge-on and unseen.
				Invoke( "ChangeCardSprite", delay_time + time );

				// The second half starts where the first ends: 1 + 0.5 = 1.5 s.
				delay_time += time;

				// 縮小
				hash.Clear();
				hash.Add( "y", 0 );
				hash.Add( "islocal", true );
				hash.Add( "delay", delay_time );
				hash.Add( "time", time );
				hash.Add( "easetype", iTween.EaseType.easeInCubic );

				iTween.RotateTo( card_.gameObject, hash );

				hash.Clear();
				hash.Add( "x", 1f );
				hash.Add( "y", 1f );
				hash.Add( "islocal", true );
				hash.Add( "delay", delay_time );
				hash.Add( "time", time );
				hash.Add( "easetype", iTween.EaseType.easeInCubic );

				iTween.ScaleTo( card_.gameObject, hash );

				// Runs 2.0 s after the start, once both closing tweens have finished.
				Invoke( "CardAnimationMove", delay_time + time );
			}

			/// <summary>
			/// カードの表を変更
			/// </summary>
			void ChangeCardSprite()
			{
				// Shows the face texture decoded by LoadCard; if LoadCard has not finished, this
				// field is still null.
				card_.mainTexture = load_texture_;
			}

			/// <summary>
			/// カードの移動
			/// </summary>
			void CardAnimationMove()
			{
				// The name appears as soon as the flip ends; the move itself waits another second.
				name_.alpha = 1f;

				float delay_time = 1f;
				float time = 0.5f;

				Hashtable hash = new Hashtable();

				// The card moves to local (-140, 80) from 1.0 s to 1.5 s after this call, then
				// DetailIn runs.
				hash.Add( "x", -140 );
				hash.Add( "y", 80 );
				hash.Add( "islocal", true );
				hash.Add( "delay", delay_time );
				hash.Add( "time", time );
				hash.Add( "easetype", iTween.EaseType.easeOutCubic );

				iTween.MoveTo( card_.gameObject, hash );

				Invoke( "DetailIn", delay_time + time );
			}

			// カードの説明文を表示
			void DetailIn()
			{
				detail_.alpha = 1f;

				// Detail and character entry start together, with no extra delay.
				CharaIn();
			}

			/// <summary>
			/// キャラクター移動
			/// </summary>
			void CharaIn()
			{
				float delay_time = 0;
				float time = 1;

				Hashtable hash = new Hashtable();

				// Slides the character from its offset position to local x 176 over 1 s, starting
				// immediately.
				hash.Add( "x", 176 );
				hash.Add( "islocal", true );
				hash.Add( "delay", delay_time );
				hash.Add( "time", time );
				hash.Add( "easetype", iTween.EaseType.easeOutCubic );

				iTween.MoveTo( chara_obj_.gameObject, hash );

				Invoke( "AnimationEnd", delay_time + time );
			}

			/// <summary>
			/// アニメーション終了
			/// </summary>
			void AnimationEnd()
			{
				// Last step of the chain: only from here can the buttons close the view.
				message_obj_.gameObject.SetActive( true );
				ok_button_.gameObject.SetActive( true );
				area_button_.gameObject.SetActive( true );

				bonus_.alpha = 1f;
			}

			/// <summary>
			/// 占いカードのロード
			/// </summary>
			/// <param name="number">Number.</param>
			/// <param name="mono">Mono.</param>
			public IEnumerator LoadCard( int number, MonoBehaviour mono )
			{
				// テクスチャ
				if( binder_texture_.ui_tex.mainTexture == null )
				{
					// The shared background texture is loaded and applied only when its target has
					// none yet, so later opens skip this step.
					yield return mono.StartCoroutine
					(
						binder_texture_.LoadTexture
						(
							TextureList.GetFileName( "PARCHMENT_02" ),
							delegate( SetBinderTexture p )
							{
								p.Apply();
							},
							mono
						)
					);
				}

				// Selects the face image; e.g. 25 gives 3, and the two-digit format turns that
				// into the name tarotcard_03.png.
				card_id_ = number % max_num;

				/// カードのCPKロード
				yield return mono.StartCoroutine
				(
					GameSystem.binder.BindCpk( mono, CRI.BindModule.installTargetPath, cpk_name, false )
				);


				// 裏の画像の表示
				string bind_name = card_back_name_top + texture_bottom;
				// The binder puts the loaded bytes in load_files under the file name; they are
				// read from there and then removed.
				yield return mono.StartCoroutine
				(
					GameSystem.binder.LoadFile( mono, bind_name )
				);

				// A 0 by 0 texture is enough because LoadImage resizes it to the decoded image;
				// the back is shown at once.
				Texture2D texture = new Texture2D( 0, 0, TextureFormat.ARGB32, false );
				texture.LoadImage( GameSystem.binder.load_files[ bind_name ] );
				card_.mainTexture = texture;
				GameSystem.binder.RemoveFile( bind_name );

				// 表の画像の読み込み
				bind_name = card_name_top + card_id_.ToString( "D2" ) + texture_bottom;

				yield return mono.StartCoroutine
				(
					GameSystem.binder.LoadFile( mono, bind_name )
				);

				// The face is decoded now but only shown by ChangeCardSprite during the flip.
				load_texture_ = new Texture2D( 0, 0, TextureFormat.ARGB32, false );
				load_texture_.LoadImage( GameSystem.binder.load_files[ bind_name ] );
				GameSystem.binder.RemoveFile( bind_name );

				// Unbinding comes after both files are read, since each LoadFile needs the archive
				// bound.
				GameSystem.binder.RemoveBind( cpk_name );
			}

			/// <summary>
			/// Releases textures that still exist and drops the button delegates and references so
			/// the buttons and callers stop calling into a destroyed view.
			/// </summary>
			void OnDestroy()
			{
				if( load_texture_ != null )
				{
					Destroy( load_texture_ );
				}

				if( card_ != null && card_.mainTexture != null )
				{
					Destroy( card_.mainTexture );
				}

				if( ok_button_ != null )
				{
					ok_button_.DelegateClear();
					ok_button_ = null;
				}

				if( area_button_ != null )
				{
					area_button_.DelegateClear();
					area_button_ = null;
				}

				push_close = null;

				detail_ = null;
				message_ = null;
				message_obj_ = null;
				chara_obj_ = null;
				card_.mainTexture = null;
				card_ = null;
				name_ = null;
				bonus_ = null;

				load_texture_ = null;
			}
		}
	}
}
