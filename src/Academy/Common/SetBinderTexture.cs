/*
 * Loads an image file through the binder (CRI.BindModule) and shows it on the UITexture on the
 * same object. Awake creates one placeholder texture, and each load writes into it. Start or
 * OnEnable can begin a load hosted on the scene controller. The load coroutine fetches the bytes,
 * decodes them into the texture, releases the binder's copy and then runs a callback, usually
 * Apply. Status goes from Init to Loading and then to End, or to Error when the binder holds no
 * data for the file name.
 */
using UnityEngine;
using System.Collections;

namespace Academy.Common
{
    /// <summary>
    /// バインダーから画像の読み込みをしなテクスチャを設定します.
    /// </summary>
    public class SetBinderTexture : MonoBehaviour
    {
        private Texture2D tex;
        public enum LoadStatus : int
        {
            Init,
            Loading,
            End,
            Error,
        };
        [SerializeField]
        private bool loadOnStart = false;   // Start時にロードするかどうか
        [SerializeField]
        private bool loadOnEnable = false;  // Onenable時にロードするかどうか
        [SerializeField]
        private bool autoSnap = false;      // ロード後の画像をautoSnapするかどうか
        [SerializeField]
        private string _file_name;          // セットしたファイル名
        public string file_name  // セットしたファイル名のアクセッサ
        {
            get
            {
                return _file_name;
            }
            set
            {
                _file_name = value;
            }
        }

        public UITexture ui_tex { get; set; }   // UITextureのキャッシュ
        public CRI.BindModule binder { get; set; }  // バインダーのデータを取得
        public LoadStatus Status { get; private set; }  // ロードの状態を取得

        /// <summary>
        /// Host MonoBehaviour that runs the load coroutines; Start, OnEnable or the outer
        /// LoadTexture sets it.
        /// </summary>
        MonoBehaviour _mono;
        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
            // The null check makes a repeated call do nothing, so the existing texture and Status
            // are kept after Awake.
            if (tex == null)
            {
                tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);

                ui_tex = GetComponent<UITexture>(); // UITexture取得

                Status = LoadStatus.Init;
            }
        }

        private void Awake()
        {
            Initialize();
        }

        void Start()
        {
            // OnEnable runs before Start. The started coroutine sets Status to Loading before its
            // first yield, so a load begun in OnEnable that is still running stops Start from
            // beginning a second one.
            if (loadOnStart && Status != LoadStatus.Loading)
            {
                // シーンコントローラーからコルチンを動かす
                _mono = GameSystem.scene_controller;
                _mono.StartCoroutine(LoadTexture(_file_name, (p) => { p.Apply(); }, _mono));
            }
        }

        void OnEnable()
        {
            if (loadOnEnable && Status != LoadStatus.Loading)
            {
                _mono = GameSystem.scene_controller;
                _mono.StartCoroutine(LoadTexture(_file_name, (p) => { p.Apply(); }, _mono));
            }
        }

        /// <summary>
        /// バインダーからテスクチャをロードしてからActionを実行する
        /// </summary>
        /// <param name="in_file_name">バインダーに参照したファイルの名前</param>
        /// <param name="action">セットした後に実行するか</param>
        /// <param name="mono"> <=セットするとloadオブジェクトを使いたいスクリプトのコールバックに返すことも出来ます</param>
        public IEnumerator LoadTexture(string in_file_name, UnityEngine.Events.UnityAction<SetBinderTexture> action, MonoBehaviour mono = null)
        {
            // MonoBehaviorをセットしてあればコルチンを実行スクリプトへ返す(セットしていなければこのスクリプト)
            if (mono != null)
                _mono = mono;
            else
                _mono = this;

            // This overload always uses GameSystem.binder. The inner load and the binder's file
            // load both run on _mono, and this coroutine waits until they finish.
            yield return _mono.StartCoroutine(LoadTexture(GameSystem.binder, in_file_name, action));
        }

        /// <summary>
        /// バインダーからテスクチャをロードしてからActionを実行する
        /// </summary>
        /// <param name="in_binder">バインダーデータ</param>
        /// <param name="in_file_name">バインダーに参照したファイルの名前</param>
        /// <param name="action">セットした後に実行するか</param>
        public IEnumerator LoadTexture(CRI.BindModule in_binder, string in_file_name, UnityEngine.Events.UnityAction<SetBinderTexture> action)
        {
            Status = LoadStatus.Loading;// 状態をロード中にする

            binder = in_binder;
            _file_name = in_file_name;

            // バインダーからファイルをロード
            yield return _mono.StartCoroutine(binder.LoadFile(_mono, _file_name));

            // ロードした情報が取得できているかチェック
            if (!binder.load_files.ContainsKey(_file_name))
            {
                // If the binder produced no data for the name, Status becomes Error and the
                // callback is skipped, so the texture keeps its previous contents.
                Status = LoadStatus.Error;
                yield break;
            }

            // ロードしたファイルをTexutreにセット
            tex.LoadImage(binder.load_files[_file_name]);
            // LoadImage has already replaced the texture's size and pixels with the decoded image;
            // Clamp stops the edges from repeating when the texture is sampled at its borders.
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.name = _file_name;

            // バインダーが持っていたロード情報を削除
            binder.RemoveFile(_file_name);

            // アクションを実行(基本はApplyを指定している)
            action(this);

            // End is set only after the callback returns, so a callback that reads Status still
            // sees Loading.
            Status = LoadStatus.End;
        }

        /// <summary>
        /// UITextureに指定したTextureを反映する
        /// </summary>
        public void Apply()
        {
            // Apply(false) uploads the pixels without rebuilding mipmaps, and the texture was
            // created without them; ui_tex comes from Initialize.
            tex.Apply(false);
            ui_tex.mainTexture = tex;

            // autoSnap resizes the widget to the texture's pixel size.
            if (autoSnap)
                ui_tex.MakePixelPerfect();
        }

        /// <summary>
        /// Textureを削除
        /// </summary>
        void OnDestroy()
        {
            // A texture created with new is not freed along with the GameObject, so it is
            // destroyed here.
            if (tex != null)
                Destroy(tex);

            tex = null;
            _file_name = null;
            _mono = null;
        }
    }
}
