/*
 * Camera post effect that renders the frame through the shader's material with a clamped tone
 * value, and copies the frame unchanged when the effect can't run. Each frame, OnRenderImage asks
 * the base class's Check for a usable material. It then copies the frame into a texture kept
 * across frames, passes that texture and the tone value to the material, blits through it, and
 * copies the result to the screen. Start and Reset switch on the Camera on the same object, and
 * OnDisable releases the kept texture.
 */
namespace Academy.CustomShader
{
    #region using

    using Common;
    using UnityEngine;

    #endregion // using

    /// <summary>
    /// モノトーン表示.
    /// </summary>
    [AddComponentMenu( "Academy/PostEffect/MonoTone" )]
    public class MonoToneEffect : PostEffectBase
    {
        #region field
        /// <summary>
        /// Created at the size of the first rendered frame, with a 0-bit depth buffer, and kept
        /// across frames.
        /// </summary>
        private RenderTexture accumTexture = null;

        [SerializeField]
        private float tone_volume_;

        #endregion // field

        #region property

        /// <summary>
        /// シェーダー値を返す. 0～1
        /// </summary>
        public float tone_volume
        {
            get
            {
                return tone_volume_;
            }
            set
            {
                tone_volume_ = value;
            }
        }

        #endregion // property

        #region MonoBehaviour methods

        /// <summary>
        /// 初期化.
        /// </summary>
        protected override void Start()
        {
            _Init();

            // 基底クラスのメソッドを実行
            base.Start();
        }

        /// <summary>
        /// リセット.
        /// </summary>
        protected override void Reset()
        {
            base.enabled = true;

            _Init();
        }

        /// <summary>
        /// シェーダー実行.
        /// </summary>
        protected override void OnRenderImage( RenderTexture source, RenderTexture destination )
        {
            if (!Check())
            {
                // Without a usable material the frame still reaches the screen unchanged.
                Graphics.Blit(source, destination);
                return;
            }

            if (accumTexture == null)
                accumTexture = new RenderTexture(source.width, source.height, 0);
            Graphics.Blit(source, accumTexture);

            // Clamped in place, so the stored field itself is corrected: 1.5 becomes 1 and -0.2
            // becomes 0.
            tone_volume_ = Mathf.Clamp( tone_volume_, 0f, 1f );
            material.SetTexture("_MainTex", accumTexture);
            material.SetFloat( "_ToneVolume", tone_volume_ ); // シェーダーの情報を送る

            Graphics.Blit( source, accumTexture, material );
            Graphics.Blit( accumTexture, destination );
        }

        #endregion // MonoBehaviour methods

        #region private method

        /// <summary>
        /// 初期化.
        /// </summary>
        void _Init()
        {        
            // Needs a Camera on this object, since Unity calls OnRenderImage only for scripts
            // attached to a camera.
            GetComponent<Camera>().enabled = true; // 起動時にカメラを有効にする
        }

        #endregion // private method

        protected override void OnDisable()
        {
            base.OnDisable();
            // Unity's == treats a destroyed object as null, so the null check in OnRenderImage
            // builds a new texture when rendering resumes.
            DestroyImmediate(accumTexture);
        }
    }
}
