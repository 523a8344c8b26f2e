/*
 * Shared base for the image effects: it holds the shader reference and the material built from it.
 * The material is created lazily through CreateMaterial, either by the material property or by
 * Check, and is destroyed in OnDisable. Because Unity's null test is true for a destroyed object,
 * the next access builds the material again. Start disables the component when the platform has no
 * image-effect support or the shader is missing or unsupported. Check repeats these tests each
 * frame so subclasses can fall back to a plain copy.
 */
namespace Academy.CustomShader
{
    #region using

    using UnityEngine;

    #endregion // using

    /// <summary>
    /// ポストエフェクト基底クラス.
    /// </summary>
    public class PostEffectBase : MonoBehaviour
    {
        #region field

		public  const float kMaterialToggleOff = 0.4f;
		public  const float kMaterialToggleOn  = 1.0f;

        [SerializeField]
        protected Shader shader_;

        /// <summary>
        /// ランタイムで使うシェーダー.
        /// </summary>
        Material material_ = null;

        #endregion // field

        #region property

        /// <summary>
        /// 基底クラスのシェーダー.
        /// </summary>
        public Shader shader
        {
			get
			{
				return shader_;
			}

        }

        /// <summary>
        /// 基底クラスのマテリアル.
        /// </summary>
        protected Material material
        {
            get
            {
                // Filled on first read; if CreateMaterial returns null the field stays null and
                // the next read tries again.
                if( material_ == null )
                {
                    material_ = CreateMaterial( shader_, material_ );
                }

                return material_;
            }
        }

        #endregion // property

        #region protected method

        /// <summary>
        /// エラー回避の為、エフェクトが使えない時は通常通り表示する.
        /// </summary>
        protected bool Check()
        {
            if( material_ == null )
            {               
                material_ = CreateMaterial( shader_, material_ );
            }

            // Returns false if any one of the four conditions holds, so subclasses should use
            // material only after a true result.
            if(  null == shader_ ||
               !shader_.isSupported ||
               !SystemInfo.supportsImageEffects ||
               null == material_ )
            {
                return false;
            }

            return true;
        }
		#endregion
		#region MonoBehaviour methods
        /// <summary>
        /// 初期化.
        /// </summary>
        protected virtual void Start()
        {
            if( !SystemInfo.supportsImageEffects ) // エフェクトが使用できなかったら
            { 
                enabled = false;
                // Returning here skips the shader test because the component is already disabled.
                return;
            }

            // Unity's bool conversion is false for both a null and a destroyed shader.
            if( !shader || !shader.isSupported ) // シェーダーがなにもない &　シェーダーがアタッチされていなかったら
            {
                enabled = false;
            }
        }

        /// <summary>
        /// ポストエフェクト切り替え.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="destination">Destination.</param>
        protected virtual void OnRenderImage( RenderTexture source, RenderTexture destination )
        {
        }


        /// <summary>
        /// リセット.
        /// </summary>
        protected virtual void Reset()
        {          
        }

        #endregion // MonoBehaviour methods

        #region protected method

		protected Material CreateMaterial( Shader s, Material m2Create ) 
		{
			if ( !s ) 
			{
				Debug.Log( "Missing shader in " + ToString() );
				
				return null;
			}
			
			// Reuses the given material only if it already wraps this same shader and the shader
			// is still supported.
			if ( m2Create && ( m2Create.shader == s ) && ( s.isSupported ) ) 
			{
				return m2Create;
			}
			
			if ( !s.isSupported ) 
			{
				return null;
			} 
			else 
			{
				m2Create = new Material( s );
				// DontSave keeps the runtime material out of saved scenes, so it must be destroyed
				// by hand, as OnDisable does.
				m2Create.hideFlags = HideFlags.DontSave;
				
				if ( m2Create ) 
				{
					return m2Create;
				} 
				else 
				{
					return null;
				}
			}
		}
		
		#endregion // protected method
	
		#region MonoBehaviour methods
		
		/// <summary>
		/// 解放.
		/// </summary>
		protected virtual void OnDisable()
		{
			if( material_ )
			{
				DestroyImmediate( material_ );
			}
		}
		
		#endregion // MonoBehaviour methods
    }
}
