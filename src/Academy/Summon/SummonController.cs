/*
 * Scene controller for the summon scene: Initialize creates a pool, sets the header title and
 * spawns the SummonManager from a prefab, handing it this controller. LoadAtlas loads five frame
 * and background images in sequence, decodes each into a texture set on a matching material, and
 * frees the binder copy after each one. BackLoadTexture loads the binder textures listed in the
 * inspector one after another. On disable the manager's prefabs and the manager go back to the
 * pool; on destroy the textures made in LoadAtlas are destroyed and the back panel is closed
 * unless the current scene id is ArcanaBattle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy;
using Academy.Common;
using Academy.UI;

namespace Academy.Summon
{
  /// <summary>
  /// サモンの各処理を管理するクラス
  /// </summary>
  public class SummonController : SceneControllerBase
  {
    [System.Serializable]
    private struct BinderFile
    {
      public string tag_;
      public Academy.Common.SetBinderTexture binder_;
    }

    [SerializeField]
    private Transform gacha_manager_trans_;

    /// <summary>
    /// Each entry pairs a tag resolved through TextureList with the binder that loads it;
    /// BackLoadTexture walks them in list order.
    /// </summary>
    [SerializeField]
    private List<BinderFile> binders_;
    [SerializeField]
    private Material material_start;
    [SerializeField]
    private Material material_end;
    [SerializeField]
    private Material material_summon;
    [SerializeField]
    private Material material_arcana_book;
    [SerializeField]
    private Material material_battle;

    private SummonManager gacha_manager_;
    /// <summary>
    /// Textures created in LoadAtlas, kept here so OnDestroy can destroy them after the material
    /// fields have been cleared.
    /// </summary>
    private Texture2D texture_start;
    private Texture2D texture_end;
    private Texture2D texture_summon;
    private Texture2D texture_arcana_book;
    private Texture2D texture_battle;

    /// <summary>
    /// サモン管理をする。
    /// </summary>
    public SummonManager manager
    {
      get { return gacha_manager_; }
    }

    /// <summary>
    /// オーバーライド用
    /// </summary>
    public override void ChangeScene()
    {
      // Only writes a log line; no scene change happens here.
      Debug.Log("AAA");
    }

    /// <summary>
    /// SummonManagerの為のPrefabを作る
    /// </summary>
    public override void Initialize()
    {
      // The pool name includes the current scene id.
      PoolCreate("ProphecyManager" + GameSystem.scene_manager.current_scene_id, gameObject, false);

      GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.Gasha);
      CreateManagerPrefab();
    }

    /// <summary>
    /// 必要なテクスチャをバインダーに問い合わせのち読み込む
    /// </summary>
    /// <returns></returns>
    public IEnumerator BackLoadTexture()
    {
      foreach (var file in binders_)
      {
        // Each load is awaited before the next one starts.
        string filename = TextureList.GetFileName( file.tag_ );
        yield return StartCoroutine(
          file.binder_.LoadTexture(filename,
            (sprite) =>
            {
              sprite.Apply();
            }));
      }
    }

    /// <summary>
    /// サモン管理Prefabを作成
    /// </summary>
    private void CreateManagerPrefab()
    {
      // プールの作る時はこのスクリプトそのプールtransformで設定しないと怒られる
      var manager_pool = new PathologicalGames.PrefabPool(gacha_manager_trans_);
      // The pool for the manager prefab is created before PoolObjectCreate spawns from that same
      // transform.
      PrefabPoolCreate(manager_pool);

      // The spawned manager is initialized with this controller.
      gacha_manager_ = PoolObjectCreate(gacha_manager_trans_).GetComponent<SummonManager>();
      gacha_manager_.Initialize(this);
    }

    /// <summary>
    /// 背景やアルカナカードが使うテクスチャ読み込み
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadAtlas()
    {
      //------エンドカード枠-----//
      texture_end = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
      // Each block runs the same order: load the file into the binder, decode it into the 1x1
      // placeholder texture, remove the binder copy, then assign the texture to the material.
      string file_name = TextureList.GetFileName("BATTLE_END");
      yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
      // The binder entry is read here, so RemoveFile has to come after decoding.
      texture_end.LoadImage(GameSystem.binder.load_files[file_name]);
      GameSystem.binder.RemoveFile(file_name);
      material_end.mainTexture = texture_end;
      //*****************************

      //------スタートカード枠-----//
      texture_start = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
      file_name = TextureList.GetFileName("BATTLE_START");
      yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
      texture_start.LoadImage(GameSystem.binder.load_files[file_name]);
      GameSystem.binder.RemoveFile(file_name);
      material_start.mainTexture = texture_start;
      //*****************************

      //-------サモンカード枠------//
      texture_summon = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
      file_name = TextureList.GetFileName("SUMMON");
      yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
      texture_summon.LoadImage(GameSystem.binder.load_files[file_name]);
      GameSystem.binder.RemoveFile(file_name);
      material_summon.mainTexture = texture_summon;
      //*****************************

      //-------アルカナ一覧カード枠------//
      texture_arcana_book = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
      file_name = TextureList.GetFileName("ARCANA_BOOK");
      yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
      texture_arcana_book.LoadImage(GameSystem.binder.load_files[file_name]);
      GameSystem.binder.RemoveFile(file_name);
      material_arcana_book.mainTexture = texture_arcana_book;
      //*****************************

      //-------戦闘系共通背景------//
      texture_battle = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
      file_name = TextureList.GetFileName("BATTLE_COMMON");
      yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
      texture_battle.LoadImage(GameSystem.binder.load_files[file_name]);
      GameSystem.binder.RemoveFile(file_name);
      material_battle.mainTexture = texture_battle;
      //*****************************

      material_start = null;
      // The materials keep their textures; only this component's references to the materials are
      // dropped.
      material_end = null;
      material_summon = null;
      material_arcana_book = null;
      material_battle = null;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public override void OnDestroy()
    {
      base.OnDestroy();

      // The black back panel is left alone when the current scene id is ArcanaBattle.
      if (GameSystem.scene_manager.current_scene_id != (int)SceneName.ArcanaBattle)
      {
        GameSystem.fade_controller.BackOff(FadeController.BackType.kNonePanel);
      }

      // 消さなくてはならない使用されているテクスチャを削除
      if (texture_start != null) 
        Destroy(texture_start);
      // Textures made in code are destroyed here; any that LoadAtlas did not reach are still null
      // and skipped.
      if (texture_end != null) 
        Destroy(texture_end);
      if (texture_summon != null) 
        Destroy(texture_summon);
      if (texture_arcana_book != null)
        Destroy(texture_arcana_book);
      if (texture_battle != null)
        Destroy(texture_battle);

      gacha_manager_ = null;
      gacha_manager_trans_ = null;

      texture_start = null;
      texture_end = null;
      texture_summon = null;
      texture_arcana_book = null;
      texture_battle = null;

      binders_ = null;
    }

    private void OnDisable()
    {
      // The manager's own summon prefabs go back to the pool before the manager itself does.
      if (gacha_manager_ != null)
      {
        gacha_manager_.DespownSummonPrefab();
        PoolDespown(gacha_manager_.transform);
      }
    }
  }
}
