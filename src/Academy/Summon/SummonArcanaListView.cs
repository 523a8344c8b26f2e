/*
 * Builds and runs the summon result screen: Initialize spawns ten pooled result rows and loads the
 * background texture, SummonListView shows the screen and fills rows from the result held by the
 * manager's SummonArcanaDataSet, tapping a row opens a pooled detail view, and the next button
 * tears it down and hands control back to the manager. Row index, button return_flag and position
 * in arcana_data_list_ line up, which is why that list is cleared whenever the screen closes.
 * Opening the screen and the detail view each push a button layer that closing pops again. After
 * closing it waits for the daily print, then lets the data set show any vote ticket popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy;
using Academy.Arcana;
using Academy.ArcanaBook;
using Academy.UI;

// サモンの一覧

namespace Academy.Summon
{
  /// <summary>
  /// サモン一覧表示、アルカナの詳細表示、テクスチャ周りの設定を行うクラス
  /// </summary>
  public class SummonArcanaListView : MonoBehaviour
  {
    /// <summary>
    /// オブジェクトが存在するフォルダのタグ、テクスチャ関係
    /// </summary>
    [System.Serializable]
    private struct BinderFile
    {
      /// <summary>
      /// Tag resolved through TextureList to a file name, and the binder that loads that file.
      /// </summary>
      public string tag_;
      public Academy.Common.SetBinderTexture binder_;
    }

    [SerializeField]
    private BinderFile binders_;

    [SerializeField]
    private GameObject list_object_;
    [SerializeField]
    private Transform summon_list_trans_;
    [SerializeField]
    private Transform list_base_trans_;
    [SerializeField]
    private UIGrid grid_;
    [SerializeField]
    private ButtonTemplate next_button_;
    [SerializeField]
    private UITexture header_title_; 
    [SerializeField]
    private Transform arcana_detile_trans_;
    [SerializeField]
    private UISprite get_moon_piece_sprite_;
    [SerializeField]
	private UIPanel my_panel_;

    private SummonManager manager_;
    private List<Transform> summon_list_ = new List<Transform>();
    private int search_num_ = -1;
    /// <summary>
    /// Replaced in CreateSummonList by the manager's shared result object.
    /// </summary>
    private API.RareGachaData api_summon_data_ = new API.RareGachaData();
    private ArcanaDetileView arcana_detile_ = null;
    /// <summary>
    /// Row buttons in creation order; each one's return_flag is its row index.
    /// </summary>
    private List<ButtonTemplate> arcana_button_list_ = new List<ButtonTemplate>();
    /// <summary>
    /// Arcana shown in the rows, appended in row order by SetListData, so entry i belongs to the
    /// row and button with return_flag i.
    /// </summary>
    private List<ArcanaData> arcana_data_list_ = new List<ArcanaData>();

    /// <summary>
    /// Detail view spawned each time the screen is shown and despawned in NextButton.
    /// </summary>
    private Transform create_detile_trans_ = null;

    /// <summary>
    /// 一覧表示を作成・各ボタンや使用するプレファブのプールを作っておく
    /// </summary>
    /// <param name="manager"></param>
    public void Initialize(SummonManager manager)
    {
      list_object_.SetActive(true);
			// Kept invisible while the list object is active for texture loading;
			// BackBaseLoadTexture restores the alpha and hides the list again.
			my_panel_.alpha = 0f;
      manager_ = manager;

      // ｴｲｼﾞｰによる拡縮潰れを防止する為、スケールを初期化
      transform.localScale = Vector3.one;
      next_button_.SetDelegate(NextButton);

      var arcana_detile_pool = new PathologicalGames.PrefabPool(arcana_detile_trans_);
      manager_.scene_controller_.PrefabPoolCreate(arcana_detile_pool);

      // Ten rows are pooled up front; CreateSummonList fills one row per drawn arcana.
      for (int i = 0; i < 10; i++)
      {
        var create_trans = manager_.scene_controller_.PoolObjectCreate(summon_list_trans_);
        create_trans.parent = list_base_trans_;
        // ｴｲｼﾞｰによる拡縮潰れを防止する為、スケールを初期化
        create_trans.localScale = Vector3.one;
        summon_list_.Add(create_trans);
        ButtonTemplate button = create_trans.gameObject.GetComponent<ButtonTemplate>();
        // Index handed back on tap, which ArcanaDetailButton uses to look up arcana_data_list_.
        button.return_flag = i;
        button.SetDelegate(ArcanaDetailButton);
        arcana_button_list_.Add(button);
      }

        StartCoroutine(BackBaseLoadTexture());
    }

    /// <summary>
    /// 必要なテクスチャをバインダーに問い合わせのち読み込む
    /// </summary>
    /// <returns></returns>
    private IEnumerator BackBaseLoadTexture()
    {
      string filename = TextureList.GetFileName( binders_.tag_ );
      yield return StartCoroutine(
        binders_.binder_.LoadTexture(filename,
        (sprite) =>
        {
          sprite.Apply();
        }));
      // Runs only after the load finishes, so the panel becomes visible with its texture and the
      // list then stays hidden until SummonListView.
      my_panel_.alpha = 1f;
      list_object_.SetActive(false);
    }

    /// <summary>
    /// 表示をオンにして、使用しそうなものを事前作成
    /// </summary>
    public void SummonListView()
    {
      // カードを受取る瞬間はHeader,Launcherの移動や非表示はしない
      GameSystem.launcher.LauncherBlackActive(true);

      // The detail view is spawned now but kept inactive until a row is tapped.
      create_detile_trans_ = manager_.scene_controller_.PoolObjectCreate(arcana_detile_trans_);
      create_detile_trans_.parent = transform;
      // ｴｲｼﾞｰによる拡縮潰れを防止する為、スケールを初期化
      create_detile_trans_.localScale = Vector3.one;
      arcana_detile_ = create_detile_trans_.gameObject.GetComponent<ArcanaDetileView>();
      create_detile_trans_.gameObject.SetActive(false);

      list_object_.SetActive(true);
      next_button_.gameObject.SetActive(false);
      GameSystem.button_controller.NextLayer();
      next_button_.gameObject.SetActive(true);
      // The title load runs alongside list creation; LoadTitle returns at once when a title
      // texture is already set.
      StartCoroutine(LoadTitle());
      CreateSummonList();
    }

    /// <summary>
    /// APIから取ってきたデータからAllDispRankを保持
    /// </summary>
    private void SetSummonArcanaAllDispRank(API.RareGachaData api_summon_data)
    {
      // Does nothing without a result or owned arcana; suits the manager has no entry for are
      // skipped.
      if (api_summon_data == null || api_summon_data.user_arcana == null) return;
      for (var i = 0; i < api_summon_data.user_arcana.Count; i++)
      {
        var suit = GameSystem.arcana_manager.GetSuit((int)api_summon_data.user_arcana[i].arcanaId);
        if (GameSystem.arcana_manager.arcana_data[suit] != null)
        {
          // Passes the stored allDispRank together with the server's value; how the two combine is
          // decided inside SetArcanaAllDispRank.
          GameSystem.arcana_manager.SetArcanaAllDispRank(GameSystem.arcana_manager.arcana_data[suit].allDispRank, api_summon_data.user_arcana[i].allDispRank);
        }
      }
    }

    /// <summary>
    /// アルカナ一覧表示を作成
    /// </summary>
    private void CreateSummonList()
    {
      var summon_list_pool = new PathologicalGames.PrefabPool(summon_list_trans_);
      manager_.scene_controller_.PrefabPoolCreate(summon_list_pool);

      // Reads the same object SummonArcanaDataSet filled, so this must run after SummonApi has
      // completed.
      api_summon_data_ = manager_.summon_arcana_data.GetApiSummonData();
      SetSummonArcanaAllDispRank(api_summon_data_);

      // All ten rows are hidden first so rows from a larger earlier result do not stay visible.
      for (int i = 0; i < 10; i++)
      {
        summon_list_[i].gameObject.SetActive(false);
      }

      for (int i = 0; i < api_summon_data_.get_arcana.Count; i++)
      {
        summon_list_[i].gameObject.SetActive(true);
        SetListData((int)api_summon_data_.get_arcana[i].arcanaId, i);
      }
      // The moon piece mark shows only for ten or more results: a ten-pull shows it, a single pull
      // hides it.
      get_moon_piece_sprite_.gameObject.SetActive(api_summon_data_.get_arcana.Count < 10 ? false : true);
      grid_.Reposition();
    }

    /// <summary>
    /// アルカナ一覧表示
    /// </summary>
    /// <param name="arcana_id">アルカナID</param>
    /// <param name="index">表示させる為の番号</param>
    private void SetListData(int arcana_id, int index)
    {
      var data = GameSystem.arcana_manager.GetArcanaData(arcana_id);
      var view = summon_list_[index].GetComponent<SummonArcanaList>();
      view.DataSet(data);
      // Appended rather than indexed, so the list must start empty for positions to match rows;
      // NextButton clears it.
      arcana_data_list_.Add(data);
    }

    /// <summary>
    /// アルカナ一覧表示で選択したUIが、自身の場合、詳細表示を生成
    /// </summary>
    /// <param name="index"></param>
    private void ArcanaDetailButton(int index)
    {
      GameSystem.header.HeaderActiveNonDisable(false);
      GameSystem.launcher.LauncherActiveNonDisable(false);
      GameSystem.button_controller.NextLayer();
      create_detile_trans_.gameObject.SetActive(true);
      // The stored entry is used only for its id; the detail view gets the manager's arcana_list
      // entry for that id's suit.
      int suit = GameSystem.arcana_manager.GetSuit(arcana_data_list_[index].id);
      ArcanaData data = GameSystem.arcana_manager.arcana_list[suit];
      arcana_detile_.ArcanaDetileViewActve(data, CloseArcanaDetail, 10, 10);
    }

    /// <summary>
    /// アルカナの詳細表示を解除
    /// </summary>
    /// <param name="flag"></param>
    private void CloseArcanaDetail(int flag)
    {
      // Undoes ArcanaDetailButton: hides the view, restores header and launcher, and pops the
      // button layer it pushed.
      create_detile_trans_.gameObject.SetActive(false);
      GameSystem.header.HeaderActiveNonDisable(true);
      GameSystem.launcher.LauncherActiveNonDisable(true);
      GameSystem.button_controller.BackLayer();
    }

    /// <summary>
    /// 次ボタンで、一旦表示非表示設定をしてから、Prefabをプールして、画面の切り替え
    /// </summary>
    /// <param name="flag"></param>
    private void NextButton(int flag)
    {
      create_detile_trans_.gameObject.SetActive(true);
      
      manager_.scene_controller_.PoolDespown(create_detile_trans_);

      list_object_.SetActive(false);
      // Cleared so the next result's rows start again at position 0 of this list.
      arcana_data_list_.Clear();
      GameSystem.button_controller.BackLayer();
      manager_.SummonReset();
      GameSystem.header.HeaderActiveNonDisable(true);
      GameSystem.launcher.LauncherActiveNonDisable(true);
      GameSystem.launcher.LauncherBlackActive(false);

      // Unloads assets no longer referenced and forces a garbage collection once the screen's
      // objects are released.
      Resources.UnloadUnusedAssets();
      System.GC.Collect();

      StartCoroutine(PrintCheck());
    }

    /// <summary>
    /// タイトルのテクスチャを読み込む
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadTitle()
    {
      // The title texture is loaded once and kept until OnDestroy.
      if (header_title_.mainTexture != null) yield break;

      // The format pads the number to two digits, giving title_22.png.
      var sprite_name = string.Format("title_{0:D2}.png", 22);
      yield return GameSystem.instance.StartCoroutine(
        GameSystem.binder.LoadFile(GameSystem.instance, sprite_name));
      // LoadImage replaces the zero-sized texture's size and contents with the decoded file.
      Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
      texture.LoadImage(GameSystem.binder.load_files[sprite_name]);
      texture.name = sprite_name;
      header_title_.mainTexture = texture;
      header_title_.MakePixelPerfect();

      // バインダーを解放
      GameSystem.binder.RemoveFile(sprite_name);
    }

    void OnDestroy()
    {
      // The title texture was created in code, so it is destroyed explicitly here.
      Destroy(header_title_.mainTexture);
      header_title_.mainTexture = null;

	  summon_list_.Clear();

      list_object_ = null;
      summon_list_trans_ = null;
      list_base_trans_ = null;
      grid_ = null;
      next_button_.DelegateClear();
      next_button_ = null;
      header_title_ = null;
      arcana_detile_trans_ = null;
      get_moon_piece_sprite_ = null;
      my_panel_ = null;
      
      manager_ = null;
      summon_list_ = null;
      api_summon_data_ = null;
      arcana_detile_ = null;
      arcana_button_list_.Clear();
      arcana_button_list_ = null;
      arcana_data_list_.Clear();
      arcana_data_list_ = null;
      create_detile_trans_ = null;
    }

    /// <summary>
    /// デイリープリントのチェックを挟み、終了後にアイテム配布の確認を行う
    /// </summary>
    /// <returns></returns>
    private IEnumerator PrintCheck()
    {
      GameSystem.button_controller.NextLayer();
      GameSystem.daily_print.InScene();
      
      // Polls once per frame until the daily print reports it has ended.
      while (!GameSystem.daily_print.is_end) 
      {
        yield return null;
      }
      
      GameSystem.button_controller.ResetButtonFlagAll();
      // Runs last so any vote ticket popup appears only after the daily print has finished.
      manager_.summon_arcana_data.CheckSummonItemData();
    }
    
    public UnityEngine.Texture GetBinderTexture()
    {
      // Returns null when no binder or binder texture is set.
      if (binders_.binder_ != null && binders_.binder_.ui_tex != null)
      {
        return binders_.binder_.ui_tex.mainTexture;
      }
      else
      {
        return null;
      }
    }
  }

}
