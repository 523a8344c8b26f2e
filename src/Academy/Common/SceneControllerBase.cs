/*
 * Scene controller base that adds a camera reference, a read-once transition flag and iTween
 * helpers to the pool controller. Initialize caches the Camera component of the serialized
 * main_camera_ object, so main_camera stays null until it runs or when no object is assigned.
 * ChangeScene removes tween entries whose target object is gone, then calls iTween.Stop().
 * OnDestroy drops the references after the base cleanup.
 */
using UnityEngine;
using System.Collections;

namespace Academy.Common
{
    public class SceneControllerBase : PoolControllerBace
    {
        [SerializeField]
        protected GameObject main_camera_;
        protected Camera camera_ = null;
        protected bool is_state_move_ = false;
        /// <summary>
        /// メインのカメラを返します.
        /// </summary>
        public Camera main_camera
        {
            get
            {
                return camera_;
            }
        }

        /// <summary>
        /// 移行中にタッチされたか判定する.
        /// </summary>
        /// <returns>
        /// true
        /// 移行中にタッチした.
        /// false
        /// 問題なくタッチした.
        /// </returns>
        public bool is_state_move
        {
            get
            {
                // Reading the flag also clears it, so a set is reported only to the first getter
                // call; later reads return false until it is set again.
                bool ret = is_state_move_;

                is_state_move_ = false;

                return ret;
            }
            set
            {
                is_state_move_ = value;
            }
        }

        /// <summary>
        /// シーン初期化
        /// </summary>
        public virtual void Initialize()
        {
            Debug.Log(GetType() + "::Initialize.");

            if (null != main_camera_) camera_ = main_camera_.GetComponent<Camera>();
        }

        /// <summary>
        /// シーン解体
        /// </summary>
        public virtual void Final()
        {
        }


        /// <summary>
        /// シーン変更具
        /// </summary>
        public virtual void ChangeScene()
        {
            try
            {
                // Looping over a copy of iTween.tweens lets entries be removed from the live list
                // inside the loop without breaking the enumeration.
                foreach (var i in new ArrayList(iTween.tweens))
                {
                    var table = (Hashtable)i;
                    var obj = (GameObject)table["target"];
                    if (obj == null)
                    {
                        iTween.tweens.Remove(i);
                    }
                }
                iTween.Stop();
            }
            catch (System.Exception ex)
            {
                // Any failure in the cleanup or in Stop is only logged, so the exception does not
                // propagate to the caller of ChangeScene.
                Debug.LogError("iTween.Stop() Error" + ex.Message);
            }
        }

        /// <summary>
        /// 破棄.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            main_camera_ = null;
            camera_= null;
            spawn_pool_ = null;
        }

        /// <summary>
        /// カメラ振動.
        /// </summary>
        /// <param name="time">時間</param>
        /// <param name="power">強さ</param>
        public void CameraShake(float time = 1.0f, float power = 0.5f)
        {
            Hashtable tb = new Hashtable();
            // islocal shakes the camera object's local position, with power as the amount on both
            // x and y for time seconds.
            tb.Add("islocal", true);
            tb.Add("x", power);
            tb.Add("y", power);
            tb.Add("time", time);
            iTween.ShakePosition(main_camera_, tb);
        }

        /// <summary>
        /// エフェクトを正規化する
        /// </summary>
        /// <param name="effect">正規化するエフェクト</param>
        public void EffectRescaling(Transform effect)
        {
            // Dividing local x by world x gives the factor that cancels the inherited scale. With
            // local 1 and a parent scale of 2, lossy x is 2, the factor is 0.5 and local becomes
            // 0.5, so world x is back to 1. Only x is measured, but all three axes are scaled.
            var scale = effect.localScale.x / effect.lossyScale.x;
            var scale_v = effect.localScale;
            scale_v *= scale;
            effect.localScale = scale_v;
        }
    }
}
