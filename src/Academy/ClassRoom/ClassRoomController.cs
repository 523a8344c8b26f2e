/*
 * Builds and runs the class room scene: Initialize instantiates eight panel objects under this
 * transform, records them in object_list, prepares each with this controller, gives them rising
 * panel depths and starts them hidden. It then queues the ranking-rule texture and creates the
 * character detail controller. LoadBgTexture is a coroutine meant to follow Initialize, because it
 * loads the background and then every entry Initialize queued. ChangeScene despawns pooled objects
 * and destroys the spawn pool, while OnDestroy frees textures and unloads unused assets.
 */
namespace Academy.ClassRoom
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Academy.Common;
  using Academy;
  using Academy.CharacterDetail;
  using GameTextBank;
  using UI;
  using API;
  using UnityEngine;

  public class ClassRoomController : SceneControllerBase
  {
    [SerializeField]
    private ClassRoomMemberList member_list_prefab_ = null;
    public ClassRoomMemberList member_list { get; private set; }

    [SerializeField]
    private ClassDetail detail_prefab_ = null;
    public ClassDetail detail { get; private set; }

    [SerializeField]
    private ClassRoomRanking ranking_prefab_ = null;
    public ClassRoomRanking ranking { get; private set; }

    [SerializeField]
    private ClassRoomLogRanking log_prefab_ = null;
    public ClassRoomLogRanking log { get; private set; }

    [SerializeField]
    private ClassRoomRankingButton event_menu_prefab_ = null;
    public ClassRoomRankingButton event_menu { get; private set; }

    [SerializeField]
    private ClassRoomHoldingEvent open_event_prefab_ = null;
    public ClassRoomHoldingEvent open_event { get; private set; }

    [SerializeField]
    private ClassSNS sns_prefab_ = null;
    public ClassSNS sns { get; private set; }

    [SerializeField]
    private RankingRule ranking_rule_prefab_ = null;
    public RankingRule ranking_rule { get; private set; }

    [SerializeField]
    private ClassRoomState state_ = null;
    public ClassRoomState state { get; private set; }

    [SerializeField]
    private UITexture bg_texture_ = null;
    [SerializeField]
    private CharacterDetailController character_detail_controller_prefab_ = null;
    public CharacterDetailController character_detail_controller { get; private set; }

    [SerializeField]
    private SetBinderTexture binder_texture_ = null;
    private Texture class_texture_;
    private Texture class_icon_texture_;

    [SerializeField]
    private List<BinderTextureLoadData> binder_load_data_ = new List<BinderTextureLoadData>();

    public int user_id { get; set; }

    public bool is_class_mate_room { get; set; }

    /// <summary>
    /// Every object made through CreateObject, in creation order; Initialize walks it to prepare,
    /// layer and hide them, so this order sets their relative depth.
    /// </summary>
    List<ClassRoomObjectBase> object_list = new List<ClassRoomObjectBase>();

    public override void Initialize()
    {
      base.Initialize();

      Resources.UnloadUnusedAssets();

      state = state_;

      // SpawnPoolの作成
      PoolCreate(this.GetType().ToString(), gameObject, true);
      // Each CreateObject call appends to object_list, so detail starts at depth 1 and
      // ranking_rule at depth 8 in the loop below.
      detail = CreateObject(detail_prefab_, transform);
      member_list = CreateObject(member_list_prefab_, transform);
      ranking = CreateObject(ranking_prefab_, transform);
      log = CreateObject(log_prefab_, transform);
      event_menu = CreateObject(event_menu_prefab_, transform);
      open_event = CreateObject(open_event_prefab_, transform);
      sns = CreateObject(sns_prefab_, transform);
      ranking_rule = CreateObject(ranking_rule_prefab_, transform);

      int depth = 1;
      // 画面の初期設定
      foreach (var obj in object_list)
      {
        // Preparation must come first: it caches the object's UIPanels and buttons, and
        // SetPanelDepth and Hide do nothing to them while those caches are null.
        obj.Preparation(this);
        obj.SetPanelDepth(depth);
        obj.Hide(ClassRoomObjectBase.HideStates.Hide);
        // Depth advances by one per object, while SetPanelDepth numbers an object's own panels
        // upward from the value it is given.
        ++depth;
      }

      // Queues the ranking rule texture for LoadBgTexture; this must follow the CreateObject
      // calls, since ranking_rule is null before them, and each Initialize call adds another
      // entry.
      BinderTextureLoadData load_data = new BinderTextureLoadData();
      load_data.binder_texture_ = this.ranking_rule.binder_texture;
      load_data.texture_tag_name_ = "PARCHMENT_08";
      this.binder_load_data_.Add(load_data);

      // キャラ詳細のプレハブを生成
      this.character_detail_controller = Instantiate(this.character_detail_controller_prefab_);
      this.character_detail_controller.transform.parent = this.transform;
      // Same local scale reset as in CreateObject.
      this.character_detail_controller.transform.localScale = Vector3.one;

      character_detail_controller.Initialize();
    }

    /// <summary>
    /// 生成処理(親子付けもやっとくぜ)
    /// </summary>
    public T CreateObject<T>(T prefab,Transform root) where T : ClassRoomObjectBase
    {
      // Objectの作成の作成
      var obj = Instantiate(prefab);
      obj.transform.parent = root;
      // Reparenting through transform.parent keeps the world scale, so the local scale is set back
      // to one afterwards.
      obj.transform.localScale = Vector3.one;
      // Registering here is what puts the object into Initialize's preparation, depth and hide
      // loop.
      object_list.Add(obj);
      return obj;
    }

    /// <summary>
    /// 背景テクスチャ変え
    /// </summary>
    public void ChangeBgTexture(bool in_active)
    {
      // Shows or hides the background only through alpha; the texture stays loaded.
      if (in_active)
      {
        this.bg_texture_.alpha = 1.0f;
      }
      else
      {
        this.bg_texture_.alpha = 0.0f;
      }
    }

    public IEnumerator LoadBgTexture()
    {
      // Each load is awaited before the next starts, so the background comes first and the queued
      // entries follow in list order; each callback applies the texture and sizes the widget to
      // its pixels.
      yield return StartCoroutine(this.binder_texture_.LoadTexture(TextureList.GetFileName("CLASS_BG"), p =>
      {
        p.Apply();
        p.ui_tex.MakePixelPerfect();
      }));

      // ロードデータに入っていたらロードの処理
      foreach (var data in binder_load_data_)
      {
        yield return StartCoroutine(data.binder_texture_.LoadTexture(TextureList.GetFileName(data.texture_tag_name_), p =>
        {
          p.Apply();
          p.ui_tex.MakePixelPerfect();
        }));
      }

      // Every UISprite found with no atlas then gets one from its name; FindObjectsOfType returns
      // only active objects, so inactive sprites are skipped.
      List<UISprite> active_ui_sprites = new List<UISprite>(FindObjectsOfType<UISprite>());
      foreach (var ui_sprite in active_ui_sprites.FindAll(p => null == p.atlas))
      {
        ui_sprite.SetAtlasFromName();
      }

      // Waits one more frame before the coroutine ends.
      yield return 0;
    }

    /// <summary>
    /// シーン削除時の各種終了処理
    /// </summary>
    public override void OnDestroy()
    {
      base.OnDestroy();

      // Textures are destroyed and the background's mainTexture reference is dropped so the
      // UnloadUnusedAssets call below can release what nothing refers to any more.
      if (class_texture_ != null)
      {
        Destroy(class_texture_);
        class_texture_ = null;
      }

      if (class_icon_texture_ != null)
      {
        Destroy(class_icon_texture_);
        class_icon_texture_ = null;
      }

      if (bg_texture_ != null && bg_texture_.mainTexture != null)
      {
        bg_texture_.mainTexture = null;
      }

      Resources.UnloadUnusedAssets();
      GC.Collect();
    }

    /// <summary>
    /// オイまだシーン遷移早いわ退避だよ退避・・・
    /// </summary>
    public override void ChangeScene()
    {
      // 退避処理
      base.ChangeScene();

      sns.SetTweetData(null);

      // Pooled instances are despawned before the pool object itself is destroyed; the field is
      // then nulled so no destroyed reference is kept.
      AllDespown();
      // SpawnPoolの削除(この子に合わせて生成削除してるけど空で消えた場合の対応)
      Destroy(spawn_pool_);
      spawn_pool_ = null;
    }

    /// <summary>
    /// Starts the daily print scene and yields each frame until it reports is_end.
    /// </summary>
    IEnumerator PrintCheck()
    {
      GameSystem.daily_print.InScene(null);

      while (!GameSystem.daily_print.is_end)
      {
        yield return null;
      }
    }
  }
}
