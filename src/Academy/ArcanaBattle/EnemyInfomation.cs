/*
 * Shows the enemy's details in one of two layouts. When battle_type is 2, it uses the major
 * layout: name, nickname and card-name images loaded from a packed file, plus an HP bar and level
 * digits. Otherwise it uses the minor layout, with text labels and rank and weekday sprites.
 * Preparation starts the image load, SetEnemyData hides everything and fills the chosen layout,
 * and Hide with Display then shows that layout. ReverseOn sets the flag that gates both reverse
 * tweens, whose return values tell the caller how long to wait. OnDestroy destroys the loaded
 * textures and spawned effects.
 */
using System.Collections;
using CRI;
using UnityEngine;

namespace Academy.ArcanaBattle
{
  [UnityEngine.AddComponentMenu("ArcanaBattle/EnemyInfomation")]
  public class EnemyInfomation : BattleObjectBase
  {
    /// <summary>
    /// Parts of the major layout. Its reverse_obj is still toggled by ReverseOn in either battle
    /// type.
    /// </summary>
    [UnityEngine.SerializeField]
    private MajorArcanaObj major_;

    [UnityEngine.SerializeField]
    private MinorArcanaObj minor_;

    /// <summary>
    /// Easing curves for the fade-in and fade-out of the reverse marker.
    /// </summary>
    [UnityEngine.SerializeField]
    private ReverseAnimationCerves reverse_animation;

    /// <summary>
    /// 逆位置の場合のみ指定時間
    /// </summary>
    public ReverseTime reverse_time; 

    /// <summary>
    /// Set only by ReverseOn. While false, both reverse animation methods do nothing and return 0.
    /// </summary>
    private bool reverse_;

    [System.Serializable]
    private class MajorArcanaObj
    {
      public GameObject   major_base;
      public Academy.Common.EffectDepthSet major_encounter;
      /// <summary>
      /// Filled at runtime by NameBaseDisplay. A non-null value stops the effect from being created
      /// again, and OnDestroy destroys its GameObject.
      /// </summary>
      public Academy.Common.EffectDepthSet major_discovery;
      public Transform    major_encounter_anchor; //!< 遭遇演出を置くアンカー
      public Transform    major_discovery_anchor; //!< 発見演出を置くアンカー
      public UIPanel      name_panel;
      public UITexture    name;         // 大アルカナの名前
      public UITexture    degree;       // アルカナランクの名前
      public UITexture    suit;         // トランプの名前　ハート、スペードとか

      /// <summary>
      /// LoadTexture sets the lv_10 and lv_1 sprite names. SetEnemyData_lv decides which of these
      /// level parts are visible.
      /// </summary>
      public UISprite     lv;
      public UISprite     lv_10;
      public UISprite     lv_1;
      
      public UISprite     lv_master;     
      public GameObject   lv_master_obj; 

      public GameObject   reverse_obj;
      /// <summary>
      /// Set to enemy_hp / enemy_max_hp in SetEnemyData.
      /// </summary>
      public UISlider     hp_bar;
    }

    [System.Serializable]
    private class MinorArcanaObj
    {
      public GameObject   minor_base;
      public UILabel      name;         // 小アルカナの名前
      public UILabel      suit;         // 小アルカナのスート
      public UISprite     week_base;    // 曜日のサークル
      /// <summary>
      /// The sprite name is "week_0" followed by week_type, so week_type 3 gives "week_03".
      /// </summary>
      public UISprite     week;         // 曜日
      public UILabel      description;  // 小アルカナの説明文
      public UILabel      degree;       // 小アルカナの度合い
      public UISprite     rank;         // 小アルカナのランク
      public GameObject   reverse_obj;  // 逆位置のオブジェクト
      /// <summary>
      /// Shown or hidden by ActivePossessionEffect.
      /// </summary>
      public GameObject   possession;   // 所持アルカナの場合
    }

    enum NextState
    {
      Battle,
      Restart,

      End
    }

    [System.Serializable]
    private class ReverseAnimationCerves
    {
      public AnimationCurve in_;

      public AnimationCurve out_;
    }

    /// <summary>
    /// Durations in seconds. With the defaults, ReverseInAnimation returns 0.5 + 1.0 = 1.5 and
    /// ReverseOutAnimation returns 1.0.
    /// </summary>
    [System.Serializable]
    public class ReverseTime
    {
      public float in_ = 0.5f;

      public float display_ = 1.0f;

      public float out_ = 1.0f;
    }

    /// <summary>
    /// 戦闘前の初期化
    /// </summary>
    public override void Preparation(ArcanaBattleController in_controller)
    {
      base.Preparation(in_controller);

      if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
      {// エンカウントの場合だけ大きいアルカナの名前とかを取得する
        // Runs as a coroutine, so the name images arrive some frames after Preparation returns,
        // and nothing else here waits for them.
        StartCoroutine(LoadTexture());
      }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public EnemyInfomation()
    {
    }

    /// <summary>
    /// 表示状態の切り替え
    /// </summary>
    public override void Hide(BattleObjectBase.HideStates hide_status)
    {
      base.Hide(hide_status);

      // Only the Display state shows a layout; every other state is handled by the base class
      // alone.
      if (hide_status == BattleObjectBase.HideStates.Display)
      {
        Display();
      }
    }

    /// <summary>
    /// 敵の情報（画像以外）を設定
    /// </summary>
    public void SetEnemyData()
    {
      Academy.Arcana.BattleArcanaData data = AppGameData.temporary.arcana_battle_container.battle_enemy;

      // Everything starts hidden so that only the layout picked below is later switched on by
      // Display; the possession marker is reset as well.
      minor_.minor_base.SetActive(false);
      major_.major_base.SetActive(false);
      major_.reverse_obj.SetActive(false);
      minor_.reverse_obj.SetActive(false);
      minor_.possession.SetActive(false);

      if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2)
      {
        minor_.name.text   = data.name;
        minor_.suit.text   = GameSystem.arcana_manager.GetSuitData(data.suit).name;
        minor_.description.text = data.description;
        minor_.rank.spriteName = GameSystem.arcana_manager.GetSpriteNameBattleBeforeRank( data.rank );
        // MakePixelPerfect resizes the sprite to its new image, so SetCenterPosition below reads
        // the correct width.
        minor_.rank.MakePixelPerfect();
        minor_.degree.text = data.degree;
        minor_.week.spriteName = "week_0" + data.week_type;

        // Lays each sprite and its label out side by side around the parent's centre.
        SetCenterPosition( minor_.rank, minor_.degree );
        SetCenterPosition( minor_.week_base, minor_.suit );
      }
      else
      {
        // The name stays transparent until NameDisplay or NameDisplayAlpha raises the alpha.
        major_.name_panel.alpha = 0.0f;
        // The float casts avoid integer division, which would give 0 for any HP below the maximum.
        // For example, 30 / 120 gives 0.25. A max HP of 0 gives NaN or Infinity.
        major_.hp_bar.value = (float)AppGameData.temporary.arcana_battle_container.battle_environment.enemy_hp / (float)AppGameData.temporary.arcana_battle_container.battle_environment.enemy_max_hp;
        SetEnemyData_lv();
      }
    }

    /// <summary>
    /// 逆位置のオブジェクトが必要か
    /// </summary>
    public void ReverseOn(bool is_reverse)
    {
      // Both layouts' markers are toggled whichever layout is active, but only the minor one is
      // animated below.
      major_.reverse_obj.SetActive( is_reverse );
      minor_.reverse_obj.SetActive( is_reverse );
      reverse_ = is_reverse;
    }

    /// <summary>
    /// 逆位置表示
    /// </summary>
    public float ReverseInAnimation()
    {
      if( reverse_ == true)
      {
        // from is set to 0 after Begin so that the fade always starts fully transparent.
        TweenAlpha tween = TweenAlpha.Begin( minor_.reverse_obj,reverse_time.in_, 1.0f);
        tween.delay = 0;
        tween.from = 0;
        tween.animationCurve = reverse_animation.in_;
        tween.style = UITweener.Style.Once;

        // 設定した時間
        return reverse_time.in_ + reverse_time.display_;
      }

      return 0.0f;
    }

    /// <summary>
    /// 逆位置非表示
    /// </summary>
    public float ReverseOutAnimation()
    {
      if (reverse_ == true)
      {
        // Fades from fully opaque to 0 over out_ seconds using the out_ curve.
        TweenAlpha tween = TweenAlpha.Begin(minor_.reverse_obj, reverse_time.out_, 0.0f);
        tween.delay = 0;
        tween.from = 1.0f;
        tween.animationCurve = reverse_animation.out_;
        tween.style = UITweener.Style.Once;

        // 設定した時間
        return reverse_time.out_;
      }

      return 0.0f;
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Display()
    {
      if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
      {
        if (AppGameData.temporary.arcana_battle_container.is_fast_skip == true)
        {
          // When fast skip is on, the frame effect and the name appear at once instead of after
          // the delays below.
          NameBaseDisplay();
          NameDisplay();
          major_.major_base.SetActive(true);
          return;
        }

        // Invoke looks methods up by name, so renaming NameBaseDisplay or NameDisplay breaks these
        // calls without a compile error. The frame appears at 0.5 s and the name at 0.8 s.
        Invoke("NameBaseDisplay", 0.5f);
        Invoke("NameDisplay", 0.8f);
        major_.major_base.SetActive(true);
      }
      else
      {
        minor_.minor_base.SetActive(true);
      }
    }

    /// <summary>
    /// 所持してる場合は*を付けるエフェクトを出す
    /// </summary>
    public bool ActivePossessionEffect(bool active)
    {
      // Only a true request is re-evaluated. For battle_type 4 or 5 the result is false; otherwise
      // it depends on whether arcana_list has an entry for the enemy's suit.
      if (active == true)
      {
        // 大アルカナと皇帝は無効
        if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 5 || AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 4)
        {
          active = false;
        }

        else if (GameSystem.arcana_manager.arcana_list[AppGameData.temporary.arcana_battle_container.battle_enemy.suit] == null)
        {// 未所持の場合
          // arcana_list is indexed by the enemy's suit; a null entry means the marker is shown.
          active = true;
        }
        else
        {// 既に所持している場合
          active = false;
        }
      }

      minor_.possession.SetActive(active);

      // The caller gets back whether the marker actually ended up visible.
      return active;
    }

    /// <summary>
    /// Picks the discovery or the encounter frame effect from the discovery flag, plays its sound,
    /// spawns it under the matching anchor at local zero, and returns early if that effect already
    /// exists.
    /// </summary>
    private void NameBaseDisplay()
    {
      // 発見の場合
      if (AppGameData.temporary.arcana_battle_container.battle_environment.discovery == true)
      {
        if (major_.major_discovery != null)
        {
          return;
        }

        AtomAudioPlayer.Play("BATTLE_MAJOR_DISCOVERY", false, false);
        // The depth is one below the name panel's sortingOrder, so a panel at 10 puts the frame at
        // 9 and the frame draws beneath the name.
        major_.major_discovery = battle_.effect_manager.CreateSetDepht("ef_battle_arcana_discovery_frame", 3002, major_.name_panel.sortingOrder - 1).GetComponent<Common.EffectDepthSet>();
        major_.major_discovery.transform.parent = major_.major_discovery_anchor;
        major_.major_discovery.transform.localPosition = Vector3.zero;
      }
      else
      {
        if (major_.major_encounter != null)
        {
          return;
        }

        AtomAudioPlayer.Play("BATTLE_MAJOR_ENCOUNTER", false, false);
        major_.major_encounter = battle_.effect_manager.CreateSetDepht("ef_battle_arcana_appearance_frame", 3002, major_.name_panel.sortingOrder - 1).GetComponent<Common.EffectDepthSet>();
        major_.major_encounter.transform.parent = major_.major_encounter_anchor;
        major_.major_encounter.transform.localPosition = Vector3.zero;
      }
    }

    private void NameDisplay()
    {
      // Called only by name through Invoke, or directly on fast skip.
      major_.name_panel.alpha = 1.0f;
    }

    public void NameDisplayAlpha(float alpha)
    {
      // major_ is null after OnDestroy, so late calls do nothing.
      if( major_ !=null) 
      {
        major_.name_panel.alpha = alpha;
        // Refresh applies the new alpha to the panel's drawn widgets at once.
        major_.name_panel.Refresh();
      }
    }

    /// <summary>
    /// リスタート呼び出し
    /// </summary>
    public void Restart()
    {
      // Hides both layouts and both reverse markers. The possession marker and the spawned effects
      // are left as they are.
      minor_.minor_base.SetActive(false);
      major_.major_base.SetActive(false);
      major_.reverse_obj.SetActive(false);
      minor_.reverse_obj.SetActive(false);
    }

    /// <summary>
    /// Estimates the label width as character count × fontSize. The sprite is placed at minus half
    /// that width and the label at plus half the sprite width. For example, a 3-character label at
    /// size 20 is 60 wide, so the sprite goes to x = -30; a 40-wide sprite puts the label at x =
    /// 20. Both y values are 0.
    /// </summary>
    private void SetCenterPosition(UISprite sprite, UILabel label )
    {
      float sprite_width = sprite.width;
      float label_width = label.text.Length * label.fontSize;

      Vector3 pos = Vector3.zero;
      
      pos.x = -label_width / 2 ;

      sprite.transform.localPosition = pos;

      pos.x = sprite_width / 2;

      label.transform.localPosition = pos;
    }

    private IEnumerator LoadTexture()
    {
      BindModule binder = new BindModule();
      
      // The three images below are read from this bound package.
      yield return StartCoroutine( binder.BindCpk( this, BindModule.installTargetPath, "majorname.cpk", false ) );

      // The enemy id is zero-padded to five digits, so id 42 gives "Arcananame_00042.png".
      string load_name = "Arcananame_" + AppGameData.temporary.arcana_battle_container.battle_enemy.id.ToString("D5") + ".png";

      yield return StartCoroutine( binder.LoadFile( this, load_name ) );
      
      // A 0×0 texture is enough, because LoadImage resizes it to the decoded PNG.
      Texture2D tex_ = new Texture2D(0,0,TextureFormat.ARGB32, false);
      tex_.LoadImage( binder.load_files[load_name]);

      // Drops the raw bytes from the binder once decoded; the texture itself is kept and destroyed
      // in OnDestroy.
      binder.RemoveFile(load_name);

      major_.name.mainTexture = tex_;

      load_name = "ArcanaNickname_" + AppGameData.temporary.arcana_battle_container.battle_enemy.id.ToString("D5") + ".png";
      yield return StartCoroutine(binder.LoadFile(this, load_name));
      tex_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
      tex_.LoadImage(binder.load_files[load_name]);
      binder.RemoveFile(load_name);
      major_.degree.mainTexture = tex_;

      // トランプ
      load_name = "ArcanaCardname_" + AppGameData.temporary.arcana_battle_container.battle_enemy.id.ToString("D5") + ".png";
      yield return StartCoroutine(binder.LoadFile(this, load_name));
      tex_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
      tex_.LoadImage(binder.load_files[load_name]);
      binder.RemoveFile(load_name);
      major_.suit.mainTexture = tex_;
      
      // 現在のレベル
      int ArcanaLv = AppGameData.temporary.arcana_battle_container.battle_environment.major_lv;
      bool is_masterMode = AppGameData.temporary.arcana_battle_container.battle_environment.major_isMasterMode;

      if (is_masterMode == false)
      {
        // 10の位
        if (ArcanaLv / 10 >= 1)
        {
          // For level 37, the tens sprite is "btl_major_num_03". Below 10, the tens sprite is left
          // unchanged and SetEnemyData_lv hides it.
          load_name = "btl_major_num_" + ((int)(ArcanaLv / 10)).ToString("D2");
          UISprite spr = major_.lv_10;
          spr.spriteName = load_name;
          spr.MakePixelPerfect();
        }

        // 1の位
        load_name = "btl_major_num_" + ((int)(ArcanaLv % 10)).ToString("D2");

        {
          // For level 37, the ones sprite is "btl_major_num_07"; for level 5, it is
          // "btl_major_num_05".
          UISprite spr = major_.lv_1;
          spr.spriteName = load_name;
          spr.MakePixelPerfect();
        }
      }

      // Releases all loaded files and bindings before disposing the binder.
      binder.RemoveFileAll();
      binder.RemoveBindAll();
      binder.Dispose();
    }

    /// <summary>
    /// enemyレベルの設定
    /// </summary>
    private void SetEnemyData_lv()
    {
      // 現在のレベル
      int ArcanaLv = AppGameData.temporary.arcana_battle_container.battle_environment.major_lv;
      // Only sets which level parts are visible; the digit images come from LoadTexture. In master
      // mode everything is hidden, including lv_master_obj, which major_showAnime shows later.
      bool is_masterMode = AppGameData.temporary.arcana_battle_container.battle_environment.major_isMasterMode;

      if (is_masterMode == true)
      {
        major_.lv_master_obj.SetActive(false);
        major_.lv.gameObject.SetActive(false);
        major_.lv_1.gameObject.SetActive(false);
        major_.lv_10.gameObject.SetActive(false);
      }
      else
      {
        major_.lv_master_obj.SetActive(false);
        major_.lv.gameObject.SetActive(true);
        // 10の位
        if (ArcanaLv / 10 >= 1)
        {
            // Level 10 or above shows both digits; level 9 shows only the ones digit.
            major_.lv_1.gameObject.SetActive(true);
            major_.lv_10.gameObject.SetActive(true);
        }
        else
        {
            major_.lv_1.gameObject.SetActive(true);
            major_.lv_10.gameObject.SetActive(false);        
        }
      }
    }
    /// <summary>
    /// Only in master mode: activates the master-level object and plays the TweenAlpha and
    /// TweenScale attached to it forward. Otherwise it does nothing.
    /// </summary>
    public void major_showAnime()
    {
        bool is_masterMode = AppGameData.temporary.arcana_battle_container.battle_environment.major_isMasterMode;

        if (is_masterMode == true)
        {
            major_.lv_master_obj.SetActive(true);

            var alphatween = major_.lv_master_obj.GetComponent<TweenAlpha>();
            var scaletween = major_.lv_master_obj.GetComponent<TweenScale>();
            alphatween.gameObject.SetActive(true);

            alphatween.PlayForward();
            scaletween.gameObject.SetActive(true);
            scaletween.PlayForward();
        }
    }

    /// <summary>
    /// Destroys the textures made in LoadTexture and the spawned frame effects, then clears the
    /// references so that calls such as NameDisplayAlpha made afterwards see null.
    /// </summary>
    protected override void OnDestroy()
    {
      base.OnDestroy();

      if(major_.name.mainTexture != null)
        Destroy(major_.name.mainTexture);

      if (major_.degree.mainTexture != null)
        Destroy(major_.degree.mainTexture);

      if (major_.suit.mainTexture != null)
        Destroy(major_.suit.mainTexture);

      if (major_.major_discovery != null)
      {
        Destroy(major_.major_discovery.gameObject);
      }
      if (major_.major_encounter != null)
      {
        Destroy(major_.major_encounter.gameObject);
      }

      major_ = null;
      minor_ = null;

      reverse_animation = null;
      reverse_time = null;
    }
  }
}
