/*
 * Animates the two stacked circle groups behind a battle icon with NGUI tweens. For each group,
 * RotationStart starts an endless slow spin of the inner and outer rings in opposite directions
 * and a ping-pong flash of both light layers. It then hooks the button so that a tap runs
 * TouchCircleAccele. A tap swaps the spins for one-second single turns, and when an inner ring
 * finishes, the default spin of its group is rebuilt. OnDestroy drops the tweens, clears child
 * textures, destroys the objects and clears the button delegate.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// バトルアイコン用背景の回転処理
	/// </summary>
	public class BackRotation : MonoBehaviour
	{
		[SerializeField]
		private TopCircleObj top_circle_obj_;

		[SerializeField]
		private LowCircleObj low_circle_obj_;

		[SerializeField]
		private AnimationCurve rotate_curve_;
		[SerializeField]
		private AnimationCurve alpha_curve_;
		[SerializeField]
		private AnimationCurve accele_curve_;

		[SerializeField]
		private ButtonTemplate	button_;

		/// <summary>
		/// After each start this holds the outer ring's tween, because the inner ring's tween is
		/// assigned first and then replaced; the low fields work the same way.
		/// </summary>
		private TweenRotation top_in_rotation_tween_;
		private TweenAlpha top_in_alpha_tween_;
		private TweenAlpha top_out_alpha_tween_;

		private TweenRotation low_in_rotation_tween_;
		private TweenAlpha low_in_alpha_tween_;
		private TweenAlpha low_out_alpha_tween_;

		public BackRotation(){}

		/// <summary>
		/// The tap handler is registered only here, so taps do nothing before this call.
		/// </summary>
		public void RotationStart(){
			TopCircleDefultRotate();
			TopCircleAlpha( );
			LowCircleDefultRotate();
			LowCircleAlpha( );
		 	button_.SetDelegate( TouchCircleAccele );
		}

		//デフォルト回転開始
		private void TopCircleDefultRotate( )
		{
			//中の回転
			top_in_rotation_tween_ = TweenRotation.Begin( top_circle_obj_.in_base_obj_, 48, Quaternion.AngleAxis(180, Vector3.forward) );
			// The 180 degree target passed to Begin is overwritten below. From and to turn the
			// ring one full turn from its current z angle to z+360 over 48 seconds, and Loop
			// repeats it; starting at 30 degrees, it runs from 30 to 390.
			top_in_rotation_tween_.animationCurve = rotate_curve_;
			top_in_rotation_tween_.from = top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			top_in_rotation_tween_.to = new Vector3( 0f, 0f, 360f + top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			top_in_rotation_tween_.style = UITweener.Style.Loop;

			//外側の回転
			top_in_rotation_tween_ = TweenRotation.Begin( top_circle_obj_.out_base_obj_, 48, Quaternion.AngleAxis(180, Vector3.forward) );
			// The outer ring runs the reverse range, z+360 down to z, taking the inner ring's
			// angle as its reference, so the two rings counter-rotate.
			top_in_rotation_tween_.animationCurve = rotate_curve_;
			top_in_rotation_tween_.from = new Vector3( 0f, 0f, 360f + top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			top_in_rotation_tween_.to = top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			top_in_rotation_tween_.style = UITweener.Style.Loop;
		}

		//デフォルトフラッシュ開始
		private void TopCircleAlpha( )
		{
			//中のフラッシュ
			top_in_alpha_tween_ = TweenAlpha.Begin( top_circle_obj_.in_light_obj_, 1.4f, 1.0f );
			// Both light layers fade from fully opaque to transparent in 1.4 seconds and back
			// again, shaped by alpha_curve_.
			top_in_alpha_tween_.animationCurve = alpha_curve_;
			top_in_alpha_tween_.from = 1f;
			top_in_alpha_tween_.to = 0f;
			top_in_alpha_tween_.style = UITweener.Style.PingPong;

			//外側のフラッシュ
			top_out_alpha_tween_ = TweenAlpha.Begin( top_circle_obj_.out_light_obj_, 1.4f, 1.0f );
			top_out_alpha_tween_.animationCurve = alpha_curve_;
			top_out_alpha_tween_.from = 1f;
			top_out_alpha_tween_.to = 0f;
			top_out_alpha_tween_.style = UITweener.Style.PingPong;
		}

		//デフォルト回転開始
		private void LowCircleDefultRotate( )
		{
			//中の回転
			low_in_rotation_tween_ = TweenRotation.Begin( low_circle_obj_.in_base_obj_, 48, Quaternion.AngleAxis(180, Vector3.forward) );
			// Same setup as the top group: a 48-second looping inner spin forward and an outer
			// spin in reverse.
			low_in_rotation_tween_.animationCurve = rotate_curve_;
			low_in_rotation_tween_.from = low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			low_in_rotation_tween_.to = new Vector3( 0f, 0f, 360f + low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			low_in_rotation_tween_.style = UITweener.Style.Loop;

			//外側の回転
			low_in_rotation_tween_ = TweenRotation.Begin( low_circle_obj_.out_base_obj_, 48, Quaternion.AngleAxis(180, Vector3.forward) );
			low_in_rotation_tween_.animationCurve = rotate_curve_;
			low_in_rotation_tween_.from = new Vector3( 0f, 0f, 360f + low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			low_in_rotation_tween_.to = low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			low_in_rotation_tween_.style = UITweener.Style.Loop;
		}
		
		//デフォルトフラッシュ開始
		private void LowCircleAlpha( )
		{
			//中のフラッシュ
			low_in_alpha_tween_ = TweenAlpha.Begin( low_circle_obj_.in_light_obj_, 1.4f, 1.0f );
			// The low lights flash with the same 1.4-second ping-pong as the top ones.
			low_in_alpha_tween_.animationCurve = alpha_curve_;
			low_in_alpha_tween_.from = 1f;
			low_in_alpha_tween_.to = 0f;
			low_in_alpha_tween_.style = UITweener.Style.PingPong;
			
			//外側のフラッシュ
			low_out_alpha_tween_ = TweenAlpha.Begin( low_circle_obj_.out_light_obj_, 1.4f, 1.0f );
			low_out_alpha_tween_.animationCurve = alpha_curve_;
			low_out_alpha_tween_.from = 1f;
			low_out_alpha_tween_.to = 0f;
			low_out_alpha_tween_.style = UITweener.Style.PingPong;
		}

		//タッチ時の加速処理
		private void TouchCircleAccele(int flag )
		{
			//中の回転
			top_in_rotation_tween_ = TweenRotation.Begin( top_circle_obj_.in_base_obj_, 1, Quaternion.AngleAxis(180, Vector3.forward) );
			// The tap turns each ring one full turn in one second on accele_curve_, starting from
			// its current angle so there is no jump.
			top_in_rotation_tween_.animationCurve = accele_curve_;
			top_in_rotation_tween_.from = top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			top_in_rotation_tween_.to = new Vector3( 0f, 0f, 360f + top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			top_in_rotation_tween_.style = UITweener.Style.Once;
			// Only the inner ring's finish restarts the default spin, and TopCircleDefultRotate
			// then rebuilds both rings of this group.
			top_in_rotation_tween_.onFinished.Add( new EventDelegate(TopCircleDefultRotate) );

			//外側の回転
			top_in_rotation_tween_ = TweenRotation.Begin( top_circle_obj_.out_base_obj_, 1, Quaternion.AngleAxis(180, Vector3.forward) );
			top_in_rotation_tween_.animationCurve = accele_curve_;
			top_in_rotation_tween_.from = new Vector3( 0f, 0f, 360f + top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			top_in_rotation_tween_.to = top_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			top_in_rotation_tween_.style = UITweener.Style.Once;

			//中の回転
			low_in_rotation_tween_ = TweenRotation.Begin( low_circle_obj_.in_base_obj_, 1, Quaternion.AngleAxis(180, Vector3.forward) );
			low_in_rotation_tween_.animationCurve = accele_curve_;
			low_in_rotation_tween_.from = low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			low_in_rotation_tween_.to = new Vector3( 0f, 0f, 360f + low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			low_in_rotation_tween_.style = UITweener.Style.Once;
			// The low group is restarted the same way from its inner ring.
			low_in_rotation_tween_.onFinished.Add( new EventDelegate(LowCircleDefultRotate) );

			//外側の回転
			low_in_rotation_tween_ = TweenRotation.Begin( low_circle_obj_.out_base_obj_, 1, Quaternion.AngleAxis(180, Vector3.forward) );
			low_in_rotation_tween_.animationCurve = accele_curve_;
			low_in_rotation_tween_.from = new Vector3( 0f, 0f, 360f + low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles.z );
			low_in_rotation_tween_.to = low_circle_obj_.in_base_obj_.transform.localRotation.eulerAngles;
			low_in_rotation_tween_.style = UITweener.Style.Once;
		}

		public void OnDestroy()
		{
			top_in_rotation_tween_ = null;
			top_in_alpha_tween_ = null;
			top_out_alpha_tween_ = null;
			low_in_rotation_tween_ = null;
			low_in_alpha_tween_ = null;
			low_out_alpha_tween_ = null;

			// Each object is checked on its own, so a missing one is skipped; child textures are
			// cleared before the object itself is destroyed.
			if( top_circle_obj_ != null )
			{
				if( top_circle_obj_.in_base_obj_ != null )
				{
					TextureDestroy( top_circle_obj_.in_base_obj_.transform );
					Destroy( top_circle_obj_.in_base_obj_ );
				}
				if( top_circle_obj_.in_light_obj_ != null )
				{
					TextureDestroy( top_circle_obj_.in_light_obj_.transform );
					Destroy( top_circle_obj_.in_light_obj_ );
				}
				if( top_circle_obj_.out_base_obj_ != null )
				{
					TextureDestroy( top_circle_obj_.out_base_obj_.transform );
					Destroy( top_circle_obj_.out_base_obj_ );
				}
				if( top_circle_obj_.out_light_obj_ != null )
				{
					TextureDestroy( top_circle_obj_.out_light_obj_.transform );
					Destroy( top_circle_obj_.out_light_obj_ );
				}
			}

			if( low_circle_obj_ != null )
			{
				if( low_circle_obj_.in_base_obj_ != null )
				{
					TextureDestroy( low_circle_obj_.in_base_obj_.transform );
					Destroy( low_circle_obj_.in_base_obj_ );
				}
				if( low_circle_obj_.out_base_obj_ != null )
				{
					TextureDestroy( low_circle_obj_.out_base_obj_.transform );
					Destroy( low_circle_obj_.out_base_obj_ );
				}
				if( low_circle_obj_.in_light_obj_ != null )
				{
					TextureDestroy( low_circle_obj_.in_light_obj_.transform );
					Destroy( low_circle_obj_.in_light_obj_ );
				}
				if( low_circle_obj_.out_light_obj_ != null )
				{
					TextureDestroy( low_circle_obj_.out_light_obj_.transform );
					Destroy( low_circle_obj_.out_light_obj_ );
				}
			}
			
			if( button_ != null )
			{
				// Clearing the delegate means the button no longer calls TouchCircleAccele.
				button_.DelegateClear();
				button_ = null;
			}
		}

		/// <summary>
		/// テクスチャ破棄
		/// </summary>
		/// <param name="l_transform">L transform.</param>
		private void TextureDestroy( Transform l_transform )
		{
			// Each direct child is expected to carry a UITexture; only its mainTexture reference
			// is cleared, and deeper descendants are not visited.
			for(int cnt = 0; cnt < l_transform.childCount; cnt++ )
			{
				l_transform.GetChild(cnt).GetComponent<UITexture>().mainTexture = null;
			}
		}


		/// <summary>
		/// Inspector-editable set of the upper circle's four objects: two rings that rotate and two
		/// light layers that flash.
		/// </summary>
		[System.Serializable]
		private class TopCircleObj
		{
			public GameObject in_base_obj_;
			public GameObject out_base_obj_;

			public GameObject in_light_obj_;
			public GameObject out_light_obj_;
		}

		/// <summary>
		/// The same four objects for the lower circle.
		/// </summary>
		[System.Serializable]
		private class LowCircleObj
		{
			public GameObject in_base_obj_;
			public GameObject out_base_obj_;
			
			public GameObject in_light_obj_;
			public GameObject out_light_obj_;
		}
	}
}
