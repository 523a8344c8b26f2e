/*
 * Holds the shop teacher's texture, speech balloon and move animation. It exposes the texture and
 * the balloon to other shop code, runs the move animation, and loads the teacher texture from a
 * binder.
 */
using UnityEngine;
using Academy;
using Academy.Common;
using Academy.UI;
using System.Collections;

namespace Academy
{
	namespace Shop
	{
		public class ShopTeacher : MonoBehaviour
		{
			/// <summary>
			/// ショップ先生画像
			/// </summary>
			[SerializeField]
			UITexture teacher_texture_ = null;
			/// <summary>
			/// ショップ先生
			/// </summary>
			public UITexture teacher_texture
			{
				get { return teacher_texture_; }
			}

			/// <summary>
			/// 吹き出し
			/// </summary>
			[SerializeField]
			SpeechBalloon speech_balloon_ = null;
			public SpeechBalloon speech_balloon
			{
				get { return speech_balloon_; }
			}

			/// <summary>
			/// 先生移動
			/// </summary>
			[SerializeField]
			MoveCurveAnimation teacher_move_ = null;

			/// <summary>
			/// 室内でつかうバイナリマネージャー
			/// </summary>
			[SerializeField]
			SetBinderTexture binder_texture_ = null;

			/// <summary>
			/// Index 0 closes the speech balloon before the move starts; other indices leave the
			/// balloon as it is. in_end is passed through to the move animation.
			/// </summary>
			public void StartAnimation(int in_index, System.Action in_end = null)
			{
				if(in_index == 0)
				{
					speech_balloon_.Close();
				}
				teacher_move_.StartAnimation(in_index, in_end);
			}

			/// <summary>
			/// Loads the teacher texture by its TextureList file name and applies it in the load
			/// callback. in_mono is forwarded to the binder's loader.
			/// </summary>
			public IEnumerator LoadTexture(MonoBehaviour in_mono)
			{
				yield return StartCoroutine(binder_texture_.LoadTexture(TextureList.GetFileName("TEACHER_CAITLYN"),
				(SetBinderTexture p) =>
				{
					p.Apply();
				}, in_mono));
			}

			private void OnDisable()
			{
			}

			void Start ()
			{

			}
		}
	} // Shop
} // Academy
