using UnityEngine;


namespace Academy.CustomShader
{
    #region using


    #endregion // using

    /// <summary>
    /// セピアトーン画面表示.
    /// </summary>
    [AddComponentMenu( "Academy/PostEffect/SepiaTone" )]
	[ExecuteInEditMode]
	public class SepiaToneEffect : MonoToneEffect 
	{
        #region field

        [SerializeField]
        private bool is_sepia_tone_;

        #endregion // field

        #region property

        /// <summary>
        /// セピアトーンを使うかどうか.
        /// </summary>
        public bool is_sepia_tone
        {
            get
            {
                return is_sepia_tone_;
            }

            set
            {
                is_sepia_tone_ = value;
            }
        }

        #endregion // property


		/// <summary>
        /// ポストエフェクト切り替え(override).
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="destination">Destination.</param>
		protected override void OnRenderImage ( RenderTexture source, RenderTexture destination )
		{
			// シェーダーに効果値を与える
			tone_volume = Mathf.Clamp( tone_volume, 0f, 1f );

            // セピアON/OFF判定
            if (is_sepia_tone_ == true)
            {
                material.SetFloat("_ToneVolume", tone_volume); // シェーダーの情報を送る
                material.SetFloat("_SepiaToneVolume", tone_volume); // シェーダーの情報を送る
            }
            else
            {
                material.SetFloat("_ToneVolume", tone_volume); // シェーダーの情報を送る
                material.SetFloat("_SepiaToneVolume", 0f); // シェーダーの情報を送る
            }

			// Copies the source through the material, so the values set above change this
			// image.
			Graphics.Blit( source, destination, material );
		}
	}
}
