/*
 * Plays a CRI Mana movie on an NGUI UITexture on the same GameObject. Awake gives the texture a
 * 1×1 white placeholder. Prepare resizes that placeholder to the configured screen size, prepares
 * the player, sets looping, and swaps the screen's material for the player's movie material. A
 * movie is started either by the caller calling SetFile, Prepare and Play in that order, or by
 * Start when isStartOnPlay is set. The screen size fields are shared by Prepare and SetScreenSize,
 * and the placeholder texture is destroyed with the component.
 */
using UnityEngine;

namespace CRI
{
	// 動画(CRI MANA)プレイヤー
	[RequireComponent(typeof(UITexture))]
    [RequireComponent(typeof(CriManaPlayer))]
    public class ManaMoviePlayer : MonoBehaviour
    {
        private UITexture screen;
        private CriManaPlayer player;

        //動画を表示する
        private Texture2D screen_tex;

        /// <summary>
        /// When set, Start loads file_name with no binder and plays it immediately. If SetFile
        /// returns false, nothing is prepared.
        /// </summary>
        [SerializeField]
        private bool isStartOnPlay;

        [SerializeField]
        private bool isLoop;

        [SerializeField]
        private string file_name;	//再生したいファイル名

        [SerializeField]
        private int screenWidth = 100; //スクリーンサイズ横

        [SerializeField]
        private int screenHeight = 100; //スクリーンサイズ縦

        /// <summary>
        /// 動画ファイルを再生するためのステータス
        /// </summary>
        public CriManaPlayer.Status status
        {
            get
            {
                return player.GetStatus();
            }
        }

        /// <summary>
        /// 動画ポーズ ステータス
        /// </summary>
        public bool isPause
		{
			get
			{
				return player.IsPaused();
			}
		}

        /// <summary>
        /// 動画ファイルをセットする
        /// </summary>
        /// <param name="binder"> バインダー</param>
        /// <param name="file_path"> 動画ファイルのパス</param>
        /// <param name="mode"> セットモード</param>
        /// <returns></returns>
        public bool SetFile(CriFsBinder binder, string file_path, CriManaPlayer.SetMode mode = CriManaPlayer.SetMode.New)
        {
            return player.SetFile(binder, file_path, mode);
        }

        /// <summary>
        /// 動画再生準備
        /// </summary>
        public void Prepare()
        {
            Prepare(isLoop);
        }

        /// <summary>
        /// 動画再生準備
        /// </summary>
        public void Prepare(bool loop)
        {
			// The loop argument also overwrites the serialized isLoop, so a later parameterless
			// Prepare reuses it.
			isLoop = loop;

			//リサイズ
			screen_tex.Resize(screenWidth, screenHeight);

            // The movie material is assigned after Prepare here, so the screen always gets the
            // player's current material.
            player.Prepare();

			//ループ
			player.loop = isLoop;
	
			//テクスチャを設定
			screen.material = player.movieMaterial;

			//サイズ設定
			screen.SetDimensions(screenWidth, screenHeight);
        }

        /// <summary>
        /// 動画再生準備のみ行う
        /// </summary>
        public void SetPrepare()
        {
            // Prepares the player without touching loop, texture size or material. Those still
            // come from an earlier Prepare call or the scene setup.
            player.Prepare();
        }

        /// <summary>
        /// Prepare関数を呼び出すとき、ループ設定できるため、
        /// prepare関数と分けて設定する関数
        /// </summary>
        /// <param name="loop"></param>
        public void SetLoop(bool loop)
        {

            // Stored in isLoop too, so a later parameterless Prepare keeps this setting.
            isLoop = loop;
            player.loop = isLoop;
        }

        /// <summary>
        /// 再生
        /// </summary>
        public void Play()
        {
            player.Play();
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            player.Stop();
        }

        /// <summary>
        /// 再生速度
        /// </summary>
        public void SetSpeed(float speed = 1.0f)
        {
            player.speed = speed;
        }

        public int GetScreenWidth()
        {
            return screenWidth;
        }

        public int GetScreenHeight()
        {
            return screenHeight;
        }

        /// <summary>
        /// 表示順を上下させる
        /// </summary>
		public void SetScreenDepth( int depth)
		{
			screen.depth = depth;
		}

        /// <summary>
        /// 表示座標を反転させる
        /// </summary>
        /// <param name="height"></param>
        /// <param name="width"></param>
		public void SetReverse(bool height, bool width)
		{
			// height flips top-to-bottom and width flips left-to-right.
			player.flipTopBottom = height;
			player.flipLeftRight = width;
		}

		/// <summary>
		/// スクリーンサイズの変更
		/// </summary>
		/// <param name="height">Height.</param>
		/// <param name="width">Width.</param>
		public void SetScreenSize(int height, int width)
		{
			// The parameter order is height first, then width. The placeholder is resized only if
			// Awake has already created it.
			screenWidth = width;
			screenHeight = height;
			if( screen_tex != null)
			{
				screen_tex.Resize(screenWidth, screenHeight);
			}
			screen.SetDimensions(screenWidth, screenHeight);
		}

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
			// A 1×1 white texture gives the UITexture something to draw, and a size for
			// MakePixelPerfect, until Prepare installs the movie material.
			screen_tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			screen_tex.SetPixel(0, 0, Color.white);
			screen_tex.Apply();
			screen = GetComponent<UITexture>();
            player = GetComponent<CriManaPlayer>();
			screen.mainTexture = screen_tex;
			screen.MakePixelPerfect();
        }
        private void Start()
        {
            if (isStartOnPlay)
            {
                if (SetFile(null, file_name) == false)
                {
                    return;
                }
                Prepare();
                Play();
            }
        }

		private void Update()
		{
            if (status == CriManaPlayer.Status.Playing)
            {
                // The depth ends unchanged in value, but both assignments go through UITexture's
                // depth setter on every frame while the movie is playing.
                screen.depth += 1;
				screen.depth -=1;
            }
        }
    
		private void OnDestroy()
        {
            // The texture was created in code, so it is destroyed explicitly here. Destroying the
            // GameObject alone does not free it.
            Destroy(screen_tex);
            screen_tex = null;
        }

    }
}
