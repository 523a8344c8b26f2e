/*
 * Runs the shop's purchase screens for costume pieces, hairstyles and skill items. The shop list
 * held by the manager's scene controller is turned into three catalogues, one is filtered into a
 * current list for the chosen category, and pooled rows are spawned for it. Tapping a row opens a
 * detail popup with prices, stat changes and a try-on avatar; a buy button opens a cost
 * confirmation, and its OK button posts the purchase. A success updates local equipment, avatar
 * and item data and shows a completion panel, while a failure opens an error popup whose retry
 * callback re-sends the saved request. Initialize has to run before the list views, since they
 * read manager_ and the catalogues it builds, and most methods share select_category_,
 * cureent_equipment_data_list_ and the NextLayer/BackLayer button stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Academy.UI;
using Academy.Common;
using Academy.CharacterAvatar;
using Academy.Header;
using Academy.Equipment;
using API;
using Academy.Skill;
using Academy;
using GameTextBank;


namespace Academy.Shop
{

public class ShopCoordinateBuyMenu : MonoBehaviour
{
  /// <summary>
  /// Pairs a texture-list tag with a binder. TeacherTextureLoad resolves tag_ to a file name
  /// through TextureList.GetFileName and loads that file into binder_.
  /// </summary>
  [System.Serializable]
  struct BinderFile
  {
    public string tag_;
    public SetBinderTexture binder_;
  }

  /// <summary>
  /// Values sent as buyType in the hair, skill and costume purchase requests. CostCheckOkButton
  /// maps each cost-check flag to one of these two values.
  /// </summary>
  const int BuyTypeAmethyst = 1;
  const int BuyTypeGold = 2;

  /// <summary>
  /// Flags carried as return_flag on the confirmation buttons. 0 to 2 mean amethyst and 10 to 12
  /// mean gold, and the units digit picks costume, hair or item. CostCheckOkButton therefore uses
  /// one switch to pick the currency and a second switch to pick the request.
  /// </summary>
  const int CostCheckFlagAmethystShop = 0;
  const int CostCheckFlagAmethystHair = 1;
  const int CostCheckFlagAmethystItem = 2;
  const int CostCheckFlagGoldShop = 10;
  const int CostCheckFlagGoldHair = 11;
  const int CostCheckFlagGoldItem = 12;

  /// <summary>
  /// SelectIconLineSet fills {0} with a tab index, so tab 3 gives "shop_tag_03" when off and
  /// "shop_tag_s_03" when on; the literal 0 keeps the two-digit shape only for indices 0 to 9.
  /// </summary>
  const string tag_off_name_ = "shop_tag_0{0}";
  const string tag_on_name_ = "shop_tag_s_0{0}";

  /// <summary>
  /// Inspector-bound widgets for the costume list: tab buttons whose list index becomes the
  /// category flag, a page indicator with arrows, and the grid and scroll view that hold the pooled
  /// rows.
  /// </summary>
  [System.Serializable]
  class CoordinateBuyListObj
  {
    public GameObject base_object_;
    public Transform list_base_trans_;
    /// <summary>
    /// The row prefab. Initialize registers a pool for it, and CreateCoordinateBuyList spawns the
    /// rows of all three lists from this one prefab.
    /// </summary>
    public Transform buy_list_trans_;
    public ButtonTemplate sort_button_;
    public UISprite select_type_sprite_;
    /// <summary>
    /// Indexed by select_tag_ in SelectIconLineSet, so it needs an entry for every tab index that
    /// can become selected.
    /// </summary>
    public List<UISprite> select_type_object_list_ = new List<UISprite>();
    public List<ButtonTemplate> select_type_button_list_ = new List<ButtonTemplate>();
    public PageNumList page_num_list_;
    public UIGrid grid_;
    public UIScrollView scroll_view_;
    public UILabel non_item_label_;
    public GameObject arrow_up_;
    public GameObject arrow_down_;
  }

  /// <summary>
  /// Hair list widgets. There are no tabs or page indicator, and CreateCoordinateBuyList toggles
  /// non_item_label_ together with the costume list's label.
  /// </summary>
  [System.Serializable]
  class HairBuyListObj
  {
    public GameObject base_object_;
    public Transform list_base_trans_;
    public ButtonTemplate sort_button_;
    public UIGrid grid_;
    public UIScrollView scroll_view_;
    public UILabel non_item_label_;
    public GameObject arrow_up_;
    public GameObject arrow_down_;
  }

  /// <summary>
  /// Item list widgets. There is no empty-list label here, so an empty item catalogue just leaves
  /// the grid empty.
  /// </summary>
  [System.Serializable]
  class ItemBuyListObj
  {
    public GameObject base_object_;
    public Transform list_base_trans_;
    public ButtonTemplate sort_button_;
    public UIGrid grid_;
    public UIScrollView scroll_view_;
    public GameObject arrow_up_;
    public GameObject arrow_down_;
  }

  /// <summary>
  /// Detail popup shared by the three lists. base_object_ and base_panel_ cover three sibling
  /// popups (product, hair, item), and each popup has a gold and an amethyst price block that is
  /// hidden when its price is -1 or less.
  /// </summary>
  [System.Serializable]
  class SelectProductDataObj
  {
    public UIPanel base_panel_;
    public GameObject base_object_;
    public GameObject avater_object_;
    public UITexture avater_tex_;
    /// <summary>
    /// Builds the try-on avatar texture from AvatarData. It is exposed through the
    /// character_coordinator property, and OnDestroy disposes and destroys it.
    /// </summary>
    public CharacterCoordinator character_coordinator_;
    public Transform curtain_pos_;

    public GameObject product_pop_object_;
    public GameObject gold_base_obj_;
    public GameObject amethyst_base_obj_;
    public UILabel product_item_name_;
    public UILabel product_description_;
    public UILabel product_gold_label_;
    public UILabel product_amethyst_label_;
    /// <summary>
    /// SetCurrentItemName fills these rows by index from the four entries it builds (MP, speed,
    /// prophecy, protection), so this list must not hold more than four rows.
    /// </summary>
    public List<ParameterText> product_param_text_ = new List<ParameterText>();
    public ButtonTemplate product_cancel_button_;
    public ButtonTemplate product_gold_button_;
    public ButtonTemplate product_amethyst_button_;
    public UISprite product_gold_sprite_;
    public UISprite product_amethyst_sprite_;

    public GameObject hair_pop_object_;
    public GameObject hair_gold_base_obj_;
    public GameObject hair_amethyst_base_obj_;
    public UILabel hair_name_label_;
    public UILabel hair_description_;
    public UILabel hair_amethyst_label_;
    public UILabel hair_gold_label_;
    public ButtonTemplate hair_cancel_button_;
    public ButtonTemplate hair_amethyst_button_;
    public ButtonTemplate hair_gold_button_;
    public UISprite hair_product_gold_sprite_;

    public GameObject item_pop_object_;
    public GameObject item_gold_base_obj_;
    public GameObject item_amethyst_base_obj_;
    public UILabel item_name_label_;
    public UILabel item_description_;
    public UILabel item_possesion_number_;
    public UILabel item_amethyst_label_;
    public UILabel item_gold_label_;
    public ButtonTemplate item_cancel_button_;
    public ButtonTemplate item_amethyst_button_;
    public ButtonTemplate item_gold_button_;
    public UISprite item_product_gold_sprite_;
    /// <summary>
    /// Quantity picker for items. Its current number drives the total price label, the confirmation
    /// text and the count sent with a skill purchase.
    /// </summary>
    public ShopDrumRoll item_drum_roll_;
  }

  /// <summary>
  /// The three labels of one stat row: stat name, current value and the value after equipping the
  /// selected item.
  /// </summary>
  [System.Serializable]
  class ParameterText
  {
    public UILabel name;
    public UILabel before;
    public UILabel after;
  }

  /// <summary>
  /// Text and outline settings for one stat row, built by GetParameterText. A line_pt of 0 makes
  /// SetCurrentItemName remove the outline effect.
  /// </summary>
  [System.Serializable]
  class ParameterTextData
  {
    public string name;
    public string before;
    public string after;
    public Color line_color = new Color();
    public int line_pt = 1;
  }

  /// <summary>
  /// Shown after a costume purchase. Now starts DecisionAvater to equip the item; later returns to
  /// the list without equipping.
  /// </summary>
  [System.Serializable]
  class EquipmentSelectObj
  {
    public GameObject base_object_;
    public ButtonTemplate now_button_;
    public ButtonTemplate later_button_;
  }

  /// <summary>
  /// Confirmation panel. Its OK and No buttons both receive the cost-check flag as return_flag, so
  /// each handler knows the currency and the kind of item.
  /// </summary>
  [System.Serializable]
  class CostCheckObj
  {
    public GameObject base_object_;
    public ButtonTemplate ok_button_;
    public ButtonTemplate no_button_;
  }

  /// <summary>
  /// Shown after a successful purchase or equip. Its OK button returns to the list of the current
  /// category.
  /// </summary>
  [System.Serializable]
  class EquipmentCompleteObj
  {
    public GameObject base_object_;
    public ButtonTemplate ok_button_;
  }

  /// <summary>
  /// Shows an enlarged avatar texture through avater_zoom_button_. Both are hidden while an item
  /// popup is open.
  /// </summary>
  [SerializeField]
  Academy.MyRoom.MyRoomZoomAvater zoom_avater_;
  [SerializeField]
  ButtonTemplate avater_zoom_button_;

  [SerializeField]
  Transform curtain_trans_;
  /// <summary>
  /// Prefab spawned when a costume purchase returns old_equip data. EquipMixid runs with the old,
  /// gained and user equipment, and EquipMixidEndDelegate ends it.
  /// </summary>
  [SerializeField]
  Transform mixid_equip_trans_;

  [SerializeField]
  CoordinateBuyListObj coordinate_buy_list_obj_ = new CoordinateBuyListObj();
  [SerializeField]
  HairBuyListObj hair_buy_list_obj_ = new HairBuyListObj();
  [SerializeField]
  ItemBuyListObj item_buy_list_obj_ = new ItemBuyListObj();
  [SerializeField]
  SelectProductDataObj select_product_data_obj_ = new SelectProductDataObj();
  [SerializeField]
  EquipmentSelectObj equipment_select_obj_ = new EquipmentSelectObj();
  [SerializeField]
  EquipmentCompleteObj equipment_complete_obj_ = new EquipmentCompleteObj();
  [SerializeField]
  CostCheckObj cost_check_obj_ = new CostCheckObj();

  /// <summary>
  /// Texture tags that TeacherTextureLoad preloads in list order, each load finishing before the
  /// next one starts.
  /// </summary>
  [SerializeField]
  List<BinderFile> binders_;

  /// <summary>
  /// Pointed at whichever button should receive an OnClick message from the device back key in the
  /// current screen state; a null target clears it.
  /// </summary>
  [SerializeField]
  AndroidBackKey android_back_key_;

  /// <summary>
  /// Rows are moved under this transform before BuyListDespown returns them to the pool, so
  /// despawned rows leave the list grids.
  /// </summary>
  [SerializeField]
  Transform item_list_save_trans_;

  //コスチューム購入系データ
  public CharacterCoordinator character_coordinator
  {
    get{return(select_product_data_obj_.character_coordinator_);}
  }

  /// <summary>
  /// Running texture-build coroutine from MakeTex. LoadTxture stops a previous build before
  /// starting a new one, and MakeFinish clears the field when the build calls back.
  /// </summary>
  private IEnumerator quick_maik = null;

  private ShopManager manager_ = null;
  /// <summary>
  /// EquipCategory.max means no list is open yet. The value filters the current list, and cast to
  /// int it also indexes avatar_list_ and becomes the avatar category id in LoadTxture.
  /// </summary>
  private EquipCategory select_category_ = EquipCategory.max;
  /// <summary>
  /// Costume tab index. It equals the tab button's return_flag, and the page arrows move it by one.
  /// </summary>
  private int select_tag_ = 0;

  /// <summary>
  /// Row components and row transforms spawned by CreateCoordinateBuyList. Only the transform list
  /// is drained by BuyListDespown.
  /// </summary>
  private List<ShopCoordinateList> coordinate_buy_list_ = new List<ShopCoordinateList>();
  private List<Transform> coordinate_buy_trans_list_ = new List<Transform>();

  private bool load_texture_flag_ = false;
  public bool load_texture_flag{get{return(load_texture_flag_);}}

  /// 購入画面全体で使用できるコスチュームリスト
  private List<EquipmentData> equipment_data_list_ = new List<EquipmentData>();
  /// 上記から必要なコスチュームを抜き取った物
  private List<EquipmentData> cureent_equipment_data_list_ = new List<EquipmentData>();
  /// 髪型のみを扱ったリスト
  private List<EquipmentData> equipment_hair_data_list_ = new List<EquipmentData>();
  /// 行動指導書のみを扱ったリスト
  private List<EquipmentData> equipment_item_data_list_ = new List<EquipmentData>();

  /// <summary>
  /// Id and color of the item being tried on; -1 and 0 mean nothing is selected. Purchases and
  /// DecisionAvater write them into avatar_list_ for the selected category.
  /// </summary>
  private int reflection_id_ = -1;

  private List<ButtonTemplate> item_button_list_ = new List<ButtonTemplate>();

  /// <summary>
  /// Index into cureent_equipment_data_list_ of the open detail popup. The amethyst-shortage flow
  /// uses it to reopen the same row.
  /// </summary>
  private int temporary_select_num_ = 0;

  private int reflection_color_ = 0;

  /// <summary>
  /// Set only between a costume purchase that returns old_equip and EquipMixidEndDelegate, which
  /// despawns it.
  /// </summary>
  private Transform equip_mixid_trans_ = null;

  /// <summary>
  /// Created on the first try-on and reused for later ones.
  /// </summary>
  private Curtain curtain_ = null;

  /// <summary>
  /// Arguments of the last costume purchase, kept so CodeErrorPopButton can re-send the same
  /// request; the hair and item fields below serve their own retry callbacks the same way.
  /// </summary>
  private EquipmentData save_buy_data_ = null;
  private int save_buy_type_ = 0;

  private int save_hair_id_ = 0;
  private int save_hair_buy_type_ = 0;

  private int save_item_id_ = 0;
  private int save_item_buy_type_ = 0;
  private int save_item_count_num_ = 0;

  private EquipMixid mixid_ = null;

  /// <summary>
  /// Previous avatar id and color of the selected category. DecisionAvater restores them if the
  /// equip request fails.
  /// </summary>
  private class ApiSaveData
  {
    public int avatar_id_;
    public int avatar_color_id_;
  }

  private ApiSaveData save_api_data_ = new ApiSaveData();

  /// <summary>
  /// The user's avatar list as read in Initialize, indexed by category number. Successful equips
  /// and ReflectionAvatar assign it back to GameSystem.user.avatar.avatars.
  /// </summary>
  private List<AvatarData> avatar_list_ = null;

  /// <summary>
  /// Row index saved when a buy button opens the confirmation. CostCheckOkButton reads it to pick
  /// the item; CostCheckNoButton resets it to 0.
  /// </summary>
  private int check_save_num_ = 0;

  /// <summary>
  /// Wires the buttons, hides the scroll arrows, registers the row pool and builds the catalogues
  /// from shop data the scene controller already holds; it makes no network request itself.
  /// </summary>
  public void Initialize(ShopManager manager)
  {
    // The flag is cleared here and only set once TeacherTextureLoad has finished.
    load_texture_flag_ = false;
    manager_ = manager;
    zoom_avater_.Initialize();

    avatar_list_ = GameSystem.user.avatar.avatars;

    // Each tab button's return_flag is its index. CategorySelectButton maps that index to a
    // category and also stores it as select_tag_.
    for(int i = 0; i < coordinate_buy_list_obj_.select_type_button_list_.Count; i++)
    {
      coordinate_buy_list_obj_.select_type_button_list_[i].SetDelegate(CategorySelectButton);
      coordinate_buy_list_obj_.select_type_button_list_[i].return_flag = i;
    }

    // The page indicator gets one page per tab button, so pages and tabs share the same index.
    coordinate_buy_list_obj_.page_num_list_.Initialize(
      coordinate_buy_list_obj_.select_type_button_list_.Count);
    coordinate_buy_list_obj_.page_num_list_.IconSpriteSet(2);
    coordinate_buy_list_obj_.page_num_list_.SetArrowDelegate(
      PageAroowLeftButton, PageAroowRightButton);

    equipment_select_obj_.now_button_.SetDelegate(NowCoordinateButton);
    equipment_select_obj_.later_button_.SetDelegate(LaterCoordinateButton);
    equipment_complete_obj_.ok_button_.SetDelegate(CoordinateCompleteButton);

    // Both empty-list labels get the same text; the item list has no label of its own.
    coordinate_buy_list_obj_.non_item_label_.text = "購入できるものはありません";
    hair_buy_list_obj_.non_item_label_.text = "購入できるものはありません";
    coordinate_buy_list_obj_.arrow_up_.SetActive(false);
    coordinate_buy_list_obj_.arrow_down_.SetActive(false);
    hair_buy_list_obj_.arrow_up_.SetActive(false);
    hair_buy_list_obj_.arrow_down_.SetActive(false);
    item_buy_list_obj_.arrow_up_.SetActive(false);
    item_buy_list_obj_.arrow_down_.SetActive(false);

    //コスチューム
    PathologicalGames.PrefabPool buy_list_pool =
      new PathologicalGames.PrefabPool(coordinate_buy_list_obj_.buy_list_trans_);
    manager_.scene_controller_.PrefabPoolCreate(buy_list_pool);

    // Reads through manager_.scene_controller_, so manager_ must already be assigned above.
    ApiEquipmentData();
  }

  /// <summary>
  /// Coroutine that preloads the binder textures. Callers can yield on it or poll
  /// load_texture_flag, which turns true at the end.
  /// </summary>
  public IEnumerator TeacherTextureLoad()
  {
    //テクスチャのプリロードの為、全オブジェクトをアクティブ状態にしてアクセスできるようにする
    equipment_select_obj_.base_object_.SetActive(true);
    equipment_complete_obj_.base_object_.SetActive(true);
    cost_check_obj_.base_object_.SetActive(true);
    coordinate_buy_list_obj_.base_object_.SetActive(true);
    hair_buy_list_obj_.base_object_.SetActive(true);
    item_buy_list_obj_.base_object_.SetActive(true);
    select_product_data_obj_.base_object_.SetActive(true);
    select_product_data_obj_.item_pop_object_.SetActive(true);

    // OutButtonFlagAll is called before the loads and ResetButtonFlagAll after them, bracketing
    // the time when every panel is forced active.
    GameSystem.button_controller.OutButtonFlagAll();

    foreach(var file in binders_)
    {
      string filename = TextureList.GetFileName(file.tag_);

      // Each load is awaited before the next one starts, and the callback calls Apply on the
      // loaded object.
      yield return StartCoroutine(file.binder_.LoadTexture(filename, (p) => p.Apply()));
    }

    //テクスチャ作成完了
    equipment_select_obj_.base_object_.SetActive(false);
    equipment_complete_obj_.base_object_.SetActive(false);
    cost_check_obj_.base_object_.SetActive(false);
    coordinate_buy_list_obj_.base_object_.SetActive(false);
    hair_buy_list_obj_.base_object_.SetActive(false);
    item_buy_list_obj_.base_object_.SetActive(false);
    select_product_data_obj_.base_object_.SetActive(false);
    select_product_data_obj_.item_pop_object_.SetActive(false);

    GameSystem.button_controller.ResetButtonFlagAll();

    load_texture_flag_ = true;

    // Waits one more frame before the coroutine ends.
    yield return 0;
  }

  #region カテゴリー別購入リスト

  /// <summary>
  /// Opens the costume list for a category and tab index. It refreshes the page indicator, tab
  /// sprites and rows, and points the header back button at ListBack, which returns to the costume
  /// submenu.
  /// </summary>
  public void CoordinateBuyListView(EquipCategory category, int select_tag)
  {
    select_category_ = category;
    select_tag_ = select_tag;

    coordinate_buy_list_obj_.page_num_list_.SetPageNum(select_tag_, false);
    coordinate_buy_list_obj_.base_object_.SetActive(true);

    SelectIconLineSet();
    // Passing true resets the scroll view to its start for a fresh list.
    CreateCoordinateBuyList(true);

    GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.CoordinateBuy);
    GameSystem.header.SetBackButton(ListBack);
    GameSystem.header.BackButtonAnimation(true);
    GameSystem.launcher.ActiveButton();
  }

  /// <summary>
  /// The hair list has no tabs. Its back button uses ListBackButton, which returns to the main shop
  /// menu rather than the costume submenu.
  /// </summary>
  public void HairBuyListView()
  {
    select_category_ = EquipCategory.hair;

    hair_buy_list_obj_.base_object_.SetActive(true);

    CreateCoordinateBuyList(true);

    GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.HairBuy);
    GameSystem.header.SetBackButton(ListBackButton);
    GameSystem.header.BackButtonAnimation(true);
    GameSystem.launcher.ActiveButton();
  }

  /// <summary>
  /// Same flow as the hair list, but with the item panel and the Item category.
  /// </summary>
  public void ItemBuyListView()
  {
    select_category_ = EquipCategory.Item;

    item_buy_list_obj_.base_object_.SetActive(true);

    CreateCoordinateBuyList(true);

    GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ItemBuy);
    GameSystem.header.SetBackButton(ListBackButton);
    GameSystem.header.BackButtonAnimation(true);
    GameSystem.launcher.ActiveButton();
  }

  /// <summary>
  /// Hides only the detail popup root; its child popups keep their own active state.
  /// </summary>
  public void AvaterTextuteLoadEnd()
  {
    select_product_data_obj_.base_object_.SetActive(false);
  }

  //ID情報書き換え
  private void SetID(int id_num)
  {
    // A negative id_num clears the try-on to id -1 and color 0; otherwise the id and color come
    // from that row of the current list. The category number becomes the avatar category id.
    // LoadTxture runs as a coroutine, so ReflectionAvatar runs before the texture is ready.
    int place = (int)select_category_;

    reflection_id_ = -1;
    reflection_color_ = 0;

    if(id_num >= 0)
    {
      reflection_id_ = cureent_equipment_data_list_[id_num].id;
      reflection_color_ = cureent_equipment_data_list_[id_num].color;
    }

    StartCoroutine(LoadTxture(place, reflection_id_, reflection_color_));
    ReflectionAvatar();
  }

  //試着情報更新
  void ReflectionAvatar()
  {
    // Writes avatar_list_ back to the user's avatar data as it stands. SetID changes only the
    // reflection fields, so this call does not apply the try-on itself.
    GameSystem.user.avatar.avatars = avatar_list_;
  }

  //試着用テクスチャ読み込み
  private IEnumerator LoadTxture(int place, int id, int color)
  {
    // Pushes a button layer so input is blocked during the build, then plays the curtain, builds
    // the avatar texture from one AvatarData for the selected category, plays the curtain again,
    // waits half a second and pops the layer. Each curtain run is awaited until is_playing turns
    // false.
    GameSystem.button_controller.NextLayer();

    // The zoom button stays out of the active layer until the build ends; ResetLayer brings it
    // back.
    avater_zoom_button_.OutLayer();

    // Spawned from the pool once, placed at curtain_pos_ with panel depth 10, and reused on every
    // later try-on.
    if(curtain_ == null)
    {
      Transform obj = GameSystem.scene_controller.PoolObjectCreate(curtain_trans_);
      obj.parent = select_product_data_obj_.curtain_pos_;
      obj.localPosition = Vector3.zero;
      obj.localScale = Vector3.one;
      curtain_ = obj.GetComponent<Curtain>();
      curtain_.panel.depth = 10;
    }

    curtain_.CurtainMoveStart();
    while(curtain_.is_playing)
    {
      yield return true;
    }

    AvatarData avatar_data = new AvatarData();
    avatar_data.avatar_sex = GameSystem.user.parameter.sex;
    avatar_data.avatar_category_id = place;
    avatar_data.avatar_id = id;
    avatar_data.avatar_color_id = color;

    select_product_data_obj_.character_coordinator_.CustomAvatar();
    select_product_data_obj_.character_coordinator_.SetAvatarData(avatar_data);

    // Stops a build still running from an earlier selection, so only the latest selection produces
    // the texture.
    if (quick_maik != null) {
      StopCoroutine(quick_maik);
      quick_maik = null;
    }
    // MakeFinish is passed as the completion callback and clears quick_maik once the build ends.
    quick_maik = select_product_data_obj_.character_coordinator_.MakeTex(MakeFinish);
    yield return StartCoroutine(quick_maik);

    // One extra frame passes after the build before the curtain plays again.
    yield return null;

    curtain_.CurtainMoveStart();
    while(curtain_.is_playing)
    {
      yield return true;
    }

    // Fixed half-second pause before input is released.
    yield return new WaitForSeconds(0.5f);

    GameSystem.button_controller.BackLayer();

    avater_zoom_button_.ResetLayer();

    // After BackLayer the list row buttons are put out of layer, so they stay untouchable while
    // the detail popup is open.
    for(var i = 0; i < item_button_list_.Count; i++)
    {
      item_button_list_[i].OutLayer();
    }
  }

  /// <summary>
  /// Completion callback given to MakeTex; clearing the field stops LoadTxture from stopping a
  /// build that has already ended.
  /// </summary>
  private void MakeFinish() {
    quick_maik = null;
  }

  //コスチュームデータ
  private void ApiEquipmentData()
  {
    // Rebuilds all three catalogues from shop_list_api_data. Each list is cleared first, so
    // repeated calls replace the entries rather than append to them.
    equipment_data_list_.Clear();

    foreach(var data in manager_.scene_controller_.shop_list_api_data.equip)
    {
      // The digits of equipId are split by position: digit 0 is sex, 1-2 category, 3-5 id and 6-7
      // color. For 10301203 that gives sex 1, category 3, id 12 and color 3. Ids with fewer than
      // eight digits are skipped, and digits past the eighth are ignored.
      string eq_id = data.equipId.ToString();
      if(eq_id.Length < 8) continue;

      EquipmentData add_data = new EquipmentData();
      add_data.name = data.name;
      add_data.equip_id = data.equipId;
      add_data.sex = int.Parse(eq_id[0].ToString());
      add_data.category = int.Parse(eq_id[1].ToString() + eq_id[2].ToString());
      add_data.id = int.Parse(eq_id[3].ToString() + eq_id[4].ToString() + eq_id[5].ToString());
      add_data.color = int.Parse(eq_id[6].ToString() + eq_id[7].ToString());
      add_data.agi = data.agility;
      add_data.mp = data.mp;
      add_data.growth_type = data.growthType;
      add_data.skill = data.barrierBreak;
      add_data.description = data.description;
      add_data.level = data.level;
      add_data.protection = data.godPower;
      add_data.propecy = data.predictionPower;
      add_data.gold_buy = data.buyGold;
      add_data.amethyst_buy = data.buyAmethyst;
      add_data.soldout = data.soldout;

      // A newFlag of 0 means not new; any other value marks the entry new.
      if(data.newFlag == 0){add_data.is_new = false;}
      else{add_data.is_new = true;}

      equipment_data_list_.Add(add_data);
    }

    //髪型
    equipment_hair_data_list_.Clear();
    // Hair ids use the same digit layout, taken from data.id. Only name, prices and description
    // are copied, so the stat fields keep their defaults.
    foreach(var data in manager_.scene_controller_.shop_list_api_data.hair)
    {
      string eq_id = data.id.ToString();
      if(eq_id.Length < 8) continue;

      EquipmentData add_data = new EquipmentData();
      add_data.name = data.name;
      add_data.equip_id = data.id;
      add_data.sex = int.Parse(eq_id[0].ToString());
      add_data.category = int.Parse(eq_id[1].ToString() + eq_id[2].ToString());
      add_data.id = int.Parse(eq_id[3].ToString() + eq_id[4].ToString() + eq_id[5].ToString());
      add_data.color = int.Parse(eq_id[6].ToString() + eq_id[7].ToString());
      add_data.amethyst_buy = data.buyAmethyst;
      add_data.gold_buy = data.buyGold;
      add_data.description = data.description;

      if(data.newFlag == 0){add_data.is_new = false;}
      else{add_data.is_new = true;}

      equipment_hair_data_list_.Add(add_data);
    }

    //行動指導書
    equipment_item_data_list_.Clear();
    // Skill items get no digit parsing. Every item gets category 14, and CreateCoordinateBuyList
    // filters this list by (int)EquipCategory.Item, so rows appear only when the two values match.
    foreach(var data in manager_.scene_controller_.shop_list_api_data.skill)
    {
      EquipmentData add_data = new EquipmentData();
      add_data.name = data.name;
      add_data.equip_id = data.id;
      add_data.category = 14;
      add_data.id = data.id;
      add_data.skill_id = data.skillId;
      // The color comes from the skill's data; a skill id SkillManager doesn't know gives -1.
      Academy.Skill.SkillData skill_data = SkillManager.GetSkillData(add_data.skill_id);
      if (skill_data == null) {
        add_data.color = -1;
      } else {
        add_data.color = skill_data.color;
      }
      add_data.amethyst_buy = data.buyAmethyst;
      add_data.gold_buy = data.buyGold;
      // The owned count comes from userSkillItem and is 0 when the user has no entry for the item.
      add_data.quantity = GetUserSkillItemQuantity(data.id);

      // Owning 99 or more marks the item sold out; 99 is also the purchase cap passed to
      // CalcCanBuyNum.
      if(add_data.quantity >= 99){add_data.soldout = 1;}
      else{add_data.soldout = 0;}

      add_data.description = data.description;

      if(data.newFlag == 0){add_data.is_new = false;}
      else{add_data.is_new = true;}

      equipment_item_data_list_.Add(add_data);
    }
  }

  API.EquipUserSkillItem GetUserSkillItem(int id)
  {
    // Linear search by itemId that returns the first match. It returns null when the list is null,
    // empty or has no entry with that id.
    if(
      manager_.scene_controller_.shop_list_api_data.userSkillItem == null ||
      !manager_.scene_controller_.shop_list_api_data.userSkillItem.Any()
    ) {
      return null;
    }

    foreach(var data in manager_.scene_controller_.shop_list_api_data.userSkillItem)
    {
      if(data.itemId == id)
      {
        return data;
      }
    }

    return null;
  }

  int GetUserSkillItemQuantity(int id)
  {
    // An item with no entry counts as 0 owned.
    var item = GetUserSkillItem(id);

    if(item == null) {
      return 0;
    }

    return item.quantity;
  }

  void AddUserSkillItem(int itemId, int quantity)
  {
    // A second entry for the same id is refused with only a warning, leaving the existing quantity
    // as it was; SkillBuyApi updates existing entries directly instead.
    if(GetUserSkillItem(itemId) != null)
    {
      Debug.LogWarning("Already has data.");
      return;
    }

    // The list is created on the first add when the shop data had none.
    if(manager_.scene_controller_.shop_list_api_data.userSkillItem == null)
    {
      manager_.scene_controller_.shop_list_api_data.userSkillItem = new List<EquipUserSkillItem>();
    }

    var item = new EquipUserSkillItem();
    item.itemId = itemId;
    item.quantity = quantity;

    manager_.scene_controller_.shop_list_api_data.userSkillItem.Add(item);
  }

  private IEnumerator EquipmentDataApi()
  {
    // Re-requests the shop list. The result code comes from data, otherwise from error_data, and
    // is -1 when neither arrived. The purchase coroutines below read their results the same way.
    ShopGetItemAPI api = new ShopGetItemAPI(this);
    yield return StartCoroutine(api.RequestToPost());

    int error_code = 0;

    if(api.data != null)
    {
      error_code = api.data.code;
    }
    else if(api.error_data != null)
    {
      error_code = api.error_data.code;
    }
    else
    {
      error_code = -1;
    }

    // Code 0 replaces the shop data and rebuilds the catalogues without respawning rows. A -1
    // popup offers a retry that restarts this coroutine, and any other code uses
    // EquipmentDataApiError.
    if(error_code == 0)
    {
      manager_.scene_controller_.shop_list_api_data = api.data;
      ApiEquipmentData();
    }
    else if (error_code == -1)
    {
      API.ErrorCodeList.ErrorCodePopup(error_code, 100, RetryEquipmentDataApi);
    }
    else
    {
      API.ErrorCodeList.ErrorCodePopup(error_code, 100, EquipmentDataApiError);
    }
  }

  private void RetryEquipmentDataApi(int flag)
  {
    StartCoroutine(EquipmentDataApi());
  }

  private void EquipmentDataApiError(int flag)
  {

  }

  private void SelectIconLineSet()
  {
    // Sets every tab to its off sprite, then sets the selected one to its on sprite. With
    // select_tag_ 2, tab 2 becomes "shop_tag_s_02" and the others "shop_tag_0N". An index outside
    // the list throws.
    for(int i = 0; i < coordinate_buy_list_obj_.select_type_object_list_.Count; i++)
    {
      coordinate_buy_list_obj_.select_type_object_list_[i].spriteName = string.Format(tag_off_name_, i);
    }

    coordinate_buy_list_obj_.select_type_object_list_[select_tag_].spriteName =
      string.Format(tag_on_name_, select_tag_);
  }

  //購入リストを作成
  private void CreateCoordinateBuyList(bool reset_pos)
  {
    // Returns the previous rows to the pool before clearing the lists. item_button_list_ is
    // cleared as well, so LoadTxture only touches the buttons of the rows built here.
    BuyListDespown();

    coordinate_buy_list_.Clear();

    cureent_equipment_data_list_.Clear();

    item_button_list_.Clear();

    CategorySpriteSet();
    //購入できるコードをリストアップ
    if(select_category_ == EquipCategory.hair)
    {
      // The hair and item catalogues are also filtered by category, so entries whose category does
      // not equal the open one's number are dropped.
      cureent_equipment_data_list_ = equipment_hair_data_list_.Where(d => d.category == (int)select_category_).ToList();
    }
    else if(select_category_ == EquipCategory.Item)
    {
      cureent_equipment_data_list_ = equipment_item_data_list_.Where(d => d.category == (int)select_category_).ToList();
    }
    else
    {
      cureent_equipment_data_list_ = equipment_data_list_.Where(d => d.category == (int)select_category_).ToList();
    }

    // Both empty-list labels are set whichever panel is visible, because CreateCoordinateBuyList
    // serves every category.
    if(cureent_equipment_data_list_.Count == 0)
    {
      coordinate_buy_list_obj_.non_item_label_.gameObject.SetActive(true);
      hair_buy_list_obj_.non_item_label_.gameObject.SetActive(true);
    }
    else
    {
      coordinate_buy_list_obj_.non_item_label_.gameObject.SetActive(false);
      hair_buy_list_obj_.non_item_label_.gameObject.SetActive(false);
    }

    //購入リストにコードデータを入力
    for(int i = 0; i < cureent_equipment_data_list_.Count; i++)
    {
      // Every row comes from the same prefab pool. Its return_flag i is its index in
      // cureent_equipment_data_list_, and SelectCoordinateButton uses that index as the selection.
      Transform create_trans = manager_.scene_controller_.PoolObjectCreate(coordinate_buy_list_obj_.buy_list_trans_);
      ShopCoordinateList create_data = create_trans.GetComponent<ShopCoordinateList>();

      var button_template = create_trans.GetComponent<ButtonTemplate>();
      button_template.return_flag = i;
      button_template.SetDelegate(SelectCoordinateButton);

      item_button_list_.Add(button_template);

      create_data.SetData(cureent_equipment_data_list_[i]);
      create_trans.localScale = Vector3.one;
      // The parent depends on the category, so rows land in the grid of the open panel.
      if(select_category_ == EquipCategory.hair)create_trans.parent = hair_buy_list_obj_.list_base_trans_;
      else if(select_category_ == EquipCategory.Item)create_trans.parent = item_buy_list_obj_.list_base_trans_;
      else create_trans.parent = coordinate_buy_list_obj_.list_base_trans_;

      coordinate_buy_list_.Add(create_data);
      coordinate_buy_trans_list_.Add(create_trans);
    }

    // Reposition lays the grid out after all rows are added. Deactivating and reactivating the
    // list root afterwards makes Unity run OnDisable and OnEnable on its children.
    if(select_category_ == EquipCategory.hair)
    {
      hair_buy_list_obj_.grid_.Reposition();
      if(reset_pos)hair_buy_list_obj_.scroll_view_.ResetPosition();

      hair_buy_list_obj_.list_base_trans_.gameObject.SetActive(false);
      hair_buy_list_obj_.list_base_trans_.gameObject.SetActive(true);
    }
    else if(select_category_ == EquipCategory.Item)
    {
      item_buy_list_obj_.grid_.Reposition();
      if(reset_pos)item_buy_list_obj_.scroll_view_.ResetPosition();

      item_buy_list_obj_.list_base_trans_.gameObject.SetActive(false);
      item_buy_list_obj_.list_base_trans_.gameObject.SetActive(true);
    }
    else
    {
      coordinate_buy_list_obj_.grid_.Reposition();
      if(reset_pos)coordinate_buy_list_obj_.scroll_view_.ResetPosition();

      coordinate_buy_list_obj_.list_base_trans_.gameObject.SetActive(false);
      coordinate_buy_list_obj_.list_base_trans_.gameObject.SetActive(true);
    }
  }

  private void CategorySpriteSet()
  {
    // Sets the header icon for costume categories only; hair, item and max leave the sprite
    // unchanged.
    switch(select_category_)
    {
    case EquipCategory.cane:
      coordinate_buy_list_obj_.select_type_sprite_.spriteName = "wearicon_00";
      break;
    case EquipCategory.hat:
      coordinate_buy_list_obj_.select_type_sprite_.spriteName = "wearicon_01";
      break;
    case EquipCategory.cloak:
      coordinate_buy_list_obj_.select_type_sprite_.spriteName = "wearicon_02";
      break;
    case EquipCategory.cloth:
      coordinate_buy_list_obj_.select_type_sprite_.spriteName = "wearicon_03";
      break;
    case EquipCategory.Shoes:
      coordinate_buy_list_obj_.select_type_sprite_.spriteName = "wearicon_04";
      break;
    case EquipCategory.accessory:
      coordinate_buy_list_obj_.select_type_sprite_.spriteName = "wearicon_05";
      break;
    }
  }

  private void CategorySelectButton(int flag)
  {
    // Maps a tab index to a category: 0 cane, 1 cloak, 2 cloth, 3 Shoes, 4 accessory. No tab maps
    // to hat, and any other index leaves EquipCategory.max. The index also becomes select_tag_ in
    // CoordinateBuyListView.
    EquipCategory check_category = EquipCategory.max;

    switch(flag)
    {
    case 0: check_category = EquipCategory.cane;break;
    case 1: check_category = EquipCategory.cloak;break;
    case 2: check_category = EquipCategory.cloth;break;
    case 3: check_category = EquipCategory.Shoes;break;
    case 4: check_category = EquipCategory.accessory;break;
    }

    CoordinateBuyListView(check_category, flag);
  }

  //選択したアイテムが装備しているアイテムか？
  private void SetCurrentItemName()
  {
    // Compares the selected row against the item the user wears in this category. That item is
    // found in AppGameData.temporary.equipment_data_list by category, id and color; with no match,
    // a new EquipmentData with default stats is compared instead.
    AvatarData avater = GameSystem.user.avatar.avatars[(int)select_category_];

    EquipmentData equipment_data = cureent_equipment_data_list_[temporary_select_num_];

    EquipmentData current_data;
    List<EquipmentData> list = AppGameData.temporary.equipment_data_list.Where(d => d.category == avater.avatar_category_id).Where(d => d.id == avater.avatar_id).Where(d => d.color == avater.avatar_color_id).ToList();
    if(list.Count > 0) {
      current_data = list[0];
    } else {
      current_data = new EquipmentData();
    }

    List<ParameterTextData> param_text_data_list_ = new List<ParameterTextData>();
    // The order here sets the row order in the popup: MP, speed, prophecy, protection. The third
    // argument selects the same stat inside GetParameterText.
    param_text_data_list_.Add(GetParameterText(current_data.mp, equipment_data.mp, 0));
    param_text_data_list_.Add(GetParameterText(current_data.agi, equipment_data.agi, 1));
    param_text_data_list_.Add(GetParameterText(current_data.propecy, equipment_data.propecy, 2));
    param_text_data_list_.Add(GetParameterText(current_data.protection, equipment_data.protection, 3));

    for(int i = 0; i < select_product_data_obj_.product_param_text_.Count; i++)
    {
      select_product_data_obj_.product_param_text_[i].name.text = param_text_data_list_[i].name;
      select_product_data_obj_.product_param_text_[i].before.text = param_text_data_list_[i].before;
      select_product_data_obj_.product_param_text_[i].after.text = param_text_data_list_[i].after;

      // A positive line_pt outlines the after-value with Outline8 at that distance in both axes;
      // 0, an unchanged stat, removes the effect.
      if(param_text_data_list_[i].line_pt > 0)
      {
        select_product_data_obj_.product_param_text_[i].after.effectStyle = UILabel.Effect.Outline8;
        select_product_data_obj_.product_param_text_[i].after.effectDistance = new Vector2(
          (float)param_text_data_list_[i].line_pt, (float)param_text_data_list_[i].line_pt);
        select_product_data_obj_.product_param_text_[i].after.effectColor =
          param_text_data_list_[i].line_color;
      }
      else
      {
        select_product_data_obj_.product_param_text_[i].after.effectStyle = UILabel.Effect.None;
      }
    }
  }

  private void SelectCoordinateDataSet(int select_num)
  {
    // Fills the costume popup for one row and starts its try-on through SetID at the end.
    zoom_avater_.gameObject.SetActive(true);
    avater_zoom_button_.gameObject.SetActive(true);
    avater_zoom_button_.SetDelegate(AvaterZoomButton);

    temporary_select_num_ = select_num;

    SetCurrentItemName();

    select_product_data_obj_.product_item_name_.text = cureent_equipment_data_list_[select_num].name;
    select_product_data_obj_.product_description_.text = cureent_equipment_data_list_[select_num].description;
    select_product_data_obj_.product_gold_label_.text = cureent_equipment_data_list_[select_num].gold_buy.ToString("#,0") + "G";
    select_product_data_obj_.product_amethyst_label_.text = cureent_equipment_data_list_[select_num].amethyst_buy.ToString("#,0") + "こ";

    select_product_data_obj_.product_amethyst_sprite_.spriteName = "shop_buybtn_01";

    select_product_data_obj_.product_amethyst_button_.collider.enabled = true;

    // Without enough amethyst the button leads to the shortage flow instead of the confirmation;
    // the button stays clickable either way.
    if(GameSystem.user.item_data.amethyst < cureent_equipment_data_list_[select_num].amethyst_buy)
    {
      select_product_data_obj_.product_amethyst_button_.SetDelegate(NonAmethystNumButton);
    }
    else
    {
      select_product_data_obj_.product_amethyst_button_.SetDelegate(CoordinateAmethyseButton);
    }

    // A price of -1 or less means that currency isn't offered, so its block is hidden.
    if(cureent_equipment_data_list_[select_num].gold_buy <= -1)
    {
      select_product_data_obj_.gold_base_obj_.SetActive(false);
    }
    else
    {
      select_product_data_obj_.gold_base_obj_.SetActive(true);
    }

    if(cureent_equipment_data_list_[select_num].amethyst_buy <= -1)
    {
      select_product_data_obj_.amethyst_base_obj_.SetActive(false);
    }
    else
    {
      select_product_data_obj_.amethyst_base_obj_.SetActive(true);
    }

    // With both blocks visible, gold takes y 0 and amethyst y -180. A single visible block moves
    // to y 0, and with none visible no positions change.
    Vector3 first_pos = new Vector3(-160, 0, 0);
    Vector3 second_pos = new Vector3(-160, -180, 0);

    if(
      select_product_data_obj_.gold_base_obj_.activeSelf &&
      select_product_data_obj_.amethyst_base_obj_.activeSelf)
    {
      select_product_data_obj_.gold_base_obj_.transform.localPosition = first_pos;
      select_product_data_obj_.amethyst_base_obj_.transform.localPosition = second_pos;
    }
    else if(
      !select_product_data_obj_.gold_base_obj_.activeSelf &&
      select_product_data_obj_.amethyst_base_obj_.activeSelf)
    {
      select_product_data_obj_.amethyst_base_obj_.transform.localPosition = first_pos;
    }
    else if(
      select_product_data_obj_.gold_base_obj_.activeSelf &&
      !select_product_data_obj_.amethyst_base_obj_.activeSelf)
    {
      select_product_data_obj_.gold_base_obj_.transform.localPosition = first_pos;
    }

    // return_flag carries the row index into the buy handlers, which store it as check_save_num_
    // for the confirmation.
    select_product_data_obj_.product_gold_button_.return_flag = select_num;
    select_product_data_obj_.product_gold_button_.SetDelegate(CoordinateGoldBuyButton);

    select_product_data_obj_.product_amethyst_button_.return_flag = select_num;

    // Without enough gold the gold button is put out of layer and gets the sprite set here; gold
    // has no shortage flow. A hidden -1 price never counts as too expensive.
    if(GameSystem.user.item_data.money < cureent_equipment_data_list_[select_num].gold_buy)
    {
      select_product_data_obj_.product_gold_sprite_.spriteName = "shop_buybtn_04";
      select_product_data_obj_.product_gold_button_.OutLayer();
    }
    else
    {
      select_product_data_obj_.product_gold_sprite_.spriteName = "shop_buybtn_02";
      select_product_data_obj_.product_gold_button_.ResetLayer();
    }

    SetID(select_num);
  }

  private void SelectHairDataSet(int select_num)
  {
    // Same flow as SelectCoordinateDataSet, but with no stat rows and price slots at y 50 and y
    // -140.
    zoom_avater_.gameObject.SetActive(true);
    avater_zoom_button_.gameObject.SetActive(true);
    avater_zoom_button_.SetDelegate(AvaterZoomButton);

    temporary_select_num_ = select_num;

    select_product_data_obj_.hair_name_label_.text = cureent_equipment_data_list_[select_num].name;
    select_product_data_obj_.hair_description_.text = cureent_equipment_data_list_[select_num].description;
    select_product_data_obj_.hair_amethyst_label_.text = cureent_equipment_data_list_[select_num].amethyst_buy.ToString("#,0") + "こ";
    select_product_data_obj_.hair_amethyst_button_.return_flag = select_num;

    select_product_data_obj_.hair_gold_label_.text = cureent_equipment_data_list_[select_num].gold_buy.ToString("#,0") + "G";
    select_product_data_obj_.hair_gold_button_.SetDelegate(HairGoldButton);
    select_product_data_obj_.hair_gold_button_.return_flag = select_num;

    //ひとまずログインボーナスで入る髪型はMPでは買えないようにさせる
    if(
      cureent_equipment_data_list_[select_num].gold_buy == 0 &&
      cureent_equipment_data_list_[select_num].amethyst_buy == 0) {
      cureent_equipment_data_list_[select_num].amethyst_buy = -1;
    }

    if(cureent_equipment_data_list_[select_num].gold_buy <= -1)
    {
      select_product_data_obj_.hair_gold_base_obj_.SetActive(false);
    }
    else
    {
      select_product_data_obj_.hair_gold_base_obj_.SetActive(true);
    }

    if(cureent_equipment_data_list_[select_num].amethyst_buy <= -1)
    {
      select_product_data_obj_.hair_amethyst_base_obj_.SetActive(false);
    }
    else
    {
      select_product_data_obj_.hair_amethyst_base_obj_.SetActive(true);
    }

    Vector3 first_pos = new Vector3(-160, 50, 0);
    Vector3 second_pos = new Vector3(-160, -140, 0);

    if(
      select_product_data_obj_.hair_gold_base_obj_.activeSelf &&
      select_product_data_obj_.hair_amethyst_base_obj_.activeSelf)
    {
      select_product_data_obj_.hair_gold_base_obj_.transform.localPosition = first_pos;
      select_product_data_obj_.hair_amethyst_base_obj_.transform.localPosition = second_pos;
    }
    else if(
      !select_product_data_obj_.hair_gold_base_obj_.activeSelf &&
      select_product_data_obj_.hair_amethyst_base_obj_.activeSelf)
    {
      select_product_data_obj_.hair_amethyst_base_obj_.transform.localPosition = first_pos;
    }
    else if(
      select_product_data_obj_.hair_gold_base_obj_.activeSelf &&
      !select_product_data_obj_.hair_amethyst_base_obj_.activeSelf)
    {
      select_product_data_obj_.hair_gold_base_obj_.transform.localPosition = first_pos;
    }

    // The amethyst check runs after the -1 rewrite, so a rewritten price always passes it.
    if(GameSystem.user.item_data.amethyst < cureent_equipment_data_list_[select_num].amethyst_buy)
    {
      select_product_data_obj_.hair_amethyst_button_.SetDelegate(NonAmethystNumButton);
    }
    else
    {
      select_product_data_obj_.hair_amethyst_button_.SetDelegate(HairAmethystButton);
    }

    if(GameSystem.user.item_data.money < cureent_equipment_data_list_[select_num].gold_buy)
    {
      select_product_data_obj_.hair_product_gold_sprite_.spriteName = "shop_buybtn_04";
      select_product_data_obj_.hair_gold_button_.OutLayer();
    }
    else
    {
      select_product_data_obj_.hair_product_gold_sprite_.spriteName = "shop_buybtn_02";
      select_product_data_obj_.hair_gold_button_.ResetLayer();
    }

    SetID(select_num);
  }

  int GetCanBuyNum(bool is_gold, int price)
  {
    // Uses the gold balance or the amethyst balance and caps the count at 99.
    var buyable_value = is_gold ? GameSystem.user.item_data.money : GameSystem.user.item_data.amethyst;
    return CalcCanBuyNum(buyable_value, price, 99);
  }

  int CalcCanBuyNum(int has_value, int price, int max_num)
  {
    // Integer division rounds down: a balance of 1,000 at price 300 gives 3, and at price 5 gives
    // 200, capped to 99. A price of 0 or less returns max_num, so the division never divides by
    // zero.
    if(price <= 0) {
      return max_num;
    }

    int can_buy_num = has_value / price;
    return Mathf.Min(can_buy_num, max_num);
  }

  private void SelectItemDataSet(int select_num, bool is_back=false)
  {
    // An item shows only one currency: gold when gold_buy is 0 or more, otherwise amethyst when
    // amethyst_buy is 0 or more. Gold 100 with amethyst 5 gives gold; gold -1 with amethyst 5
    // gives amethyst.
    var is_gold = false;
    var price = 0;

    zoom_avater_.gameObject.SetActive(false);
    avater_zoom_button_.gameObject.SetActive(false);

    temporary_select_num_ = select_num;

    manager_.shop_teacher.speech_balloon.Open(
      GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_09").text, 275, 150);

    select_product_data_obj_.item_name_label_.text = cureent_equipment_data_list_[select_num].name;
    select_product_data_obj_.item_description_.text = cureent_equipment_data_list_[select_num].description;
    select_product_data_obj_.item_possesion_number_.text = cureent_equipment_data_list_[select_num].quantity.ToString("#,0") + "こ";
    select_product_data_obj_.item_amethyst_label_.text = cureent_equipment_data_list_[select_num].amethyst_buy.ToString("#,0") + "こ";
    select_product_data_obj_.item_amethyst_button_.return_flag = select_num;

    select_product_data_obj_.item_gold_label_.text = cureent_equipment_data_list_[select_num].gold_buy.ToString("#,0") + "G";
    select_product_data_obj_.item_gold_button_.SetDelegate(ItemGoldButton);
    select_product_data_obj_.item_gold_button_.return_flag = select_num;

    if(cureent_equipment_data_list_[select_num].gold_buy <= -1)
    {
      select_product_data_obj_.item_gold_base_obj_.SetActive(false);
    }
    else
    {
      select_product_data_obj_.item_gold_base_obj_.SetActive(true);
      is_gold = true;
    }

    //ゴールドで購入する場合、アメジストは表示不要
    if(is_gold || cureent_equipment_data_list_[select_num].amethyst_buy <= -1)
    {
      select_product_data_obj_.item_amethyst_base_obj_.SetActive(false);
    } else {
      select_product_data_obj_.item_amethyst_base_obj_.SetActive(true);
      is_gold = false;
    }

    // When both prices are -1, both blocks are hidden and price is the amethyst -1, so
    // CalcCanBuyNum returns the 99 cap.
    price = is_gold ?
      cureent_equipment_data_list_[select_num].gold_buy :
      cureent_equipment_data_list_[select_num].amethyst_buy;

    // 既存の値を使い回す時に、戻ってきたときは＋－ボタンの数値を引き継がせる
    int default_value = 1;
    if (is_back) {
      default_value = select_product_data_obj_.item_drum_roll_.GetDrumNum();
    }

    // The largest count the balance allows, used as the drum roll's upper limit.
    var buycount = GetCanBuyNum(is_gold, price);

    // The drum roll gets the owned quantity, the start value, the maximum and a callback that
    // captures the currency and unit price for CheckDrumRoll.
    select_product_data_obj_.item_drum_roll_.Initialize(
      cureent_equipment_data_list_[select_num].quantity,
      default_value,
      buycount,
      ()=>CheckDrumRoll(is_gold, price)
    );

    // Both buttons are checked with the unit price and count -1, so only the balance decides here;
    // CheckDrumRoll re-checks them later with the total and the count.
    CheckCanBuyItemByAmethyst(cureent_equipment_data_list_[select_num].amethyst_buy);
    CheckCanBuyItemByGold(cureent_equipment_data_list_[select_num].gold_buy);
  }

  private void CheckCanBuyItemByAmethyst(int price, int count_num=-1)
  {
    // A count of 0 greys the button out and puts it out of layer; any other count, including -1,
    // restores it.
    if(count_num == 0)
    {
      select_product_data_obj_.item_amethyst_button_.ui_sprite.spriteName = "shop_buybtn_03";
      select_product_data_obj_.item_amethyst_button_.OutLayer();
    }
    else
    {
      select_product_data_obj_.item_amethyst_button_.ui_sprite.spriteName = "shop_buybtn_01";
      select_product_data_obj_.item_amethyst_button_.ResetLayer();
    }

    // With a total from CheckDrumRoll, 30 amethyst at unit price 10 and count 4 gives 40, which
    // exceeds the balance and leads to the shortage flow.
    if(GameSystem.user.item_data.amethyst < price)
    {
      select_product_data_obj_.item_amethyst_button_.SetDelegate(NonAmethystNumButton);
    } else {
      select_product_data_obj_.item_amethyst_button_.SetDelegate(ItemAmethystButton);
    }
  }

  private void CheckCanBuyItemByGold(int price, int count_num=-1)
  {
    // Disabled when the balance is below the price or the count is 0. Money 250 at unit 100 with
    // count 3 gives 300, so the button is disabled.
    if(GameSystem.user.item_data.money < price || count_num == 0)
    {
      select_product_data_obj_.item_product_gold_sprite_.spriteName = "shop_buybtn_04";
      select_product_data_obj_.item_gold_button_.OutLayer();
    } else {
      select_product_data_obj_.item_product_gold_sprite_.spriteName = "shop_buybtn_02";
      select_product_data_obj_.item_gold_button_.ResetLayer();
    }
  }

  //増加後ステータス計算
  private ParameterTextData GetParameterText(int current_value, int next_value, int type)
  {
    // The after-value is the user's total stat minus the worn item's stat plus the candidate's.
    // Total MP 120, worn 10 and candidate 25 give 135; the change of +15 picks the positive color
    // code and a 2-point outline.
    ParameterTextData create_data = new ParameterTextData();
    ParameterTextData color_data = new ParameterTextData();

    string name = string.Empty;
    int param = 0;

    // NGUI color tags wrap every value and are closed by [-]. The name and the before-value always
    // use this code.
    string name_code = "[000000]";
    string end_code = "[-]";

    // A type outside 0 to 3 leaves the name empty and the stat at 0.
    switch(type)
    {
    case 0:
      name = "最大MP";
      param = GameSystem.user.GetTotalMP();
      break;
    case 1:
      name = "素早さ";
      param = GameSystem.user.GetTotalSpeed();
      break;
    case 2:
      name = "予知力";
      param = GameSystem.user.GetTotalProphecy();
      break;
    case 3:
      name = "神加護";
      param = GameSystem.user.GetTotalProtection();
      break;
    }

    int next_num = param - current_value + next_value;
    string change_color = GetColorCode(next_value - current_value);
    color_data = GetColorData(next_value - current_value);

    create_data.name = string.Format("{0}{1}{2}", name_code, name, end_code);
    create_data.before = string.Format("{0}{1}{2}", name_code, param, end_code);
    create_data.after = string.Format("{0}{1}{2}", change_color, next_num, end_code);
    create_data.line_color = color_data.line_color;
    create_data.line_pt = color_data.line_pt;

    return(create_data);
  }

  //変化によるカラーコード
  private string GetColorCode(int value)
  {
    // The sign of the change picks the color tag; a change of 0 gets the same tag as the names.
    if(value > 0)
    {
      return("[00FFFF]");
    }
    else if(value < 0)
    {
      return("[a00000]");
    }
    return("[000000]");
  }

  //変化によるカラーデータ
  private ParameterTextData GetColorData(int value)
  {
    // A positive change gets a dark outline of 2 points, a negative one a lighter outline of 1
    // point, and no change gives line_pt 0, which means no outline.
    ParameterTextData color_data = new ParameterTextData();

    if(value > 0)
    {
      color_data.line_color = new Color(0.250f, 0.250f, 0.250f);
      color_data.line_pt = 2;
    }
    else if(value < 0)
    {
      color_data.line_color = new Color(0.749f, 0.705f, 0.705f);
      color_data.line_pt = 1;
    }
    else
    {
      color_data.line_color = new Color();
      color_data.line_pt = 0;
    }

    return(color_data);
  }

  //アバター決定
  private void AvaterEquipmentDataSet()
  {
    // Entry point for the Now button; all the work happens in DecisionAvater.
    StartCoroutine(DecisionAvater());
  }

  //髪型購入
  private IEnumerator HairBuyApi(int hair_id, int buy_type)
  {
    // Pushes a layer and stores the arguments for a retry before posting. Every result branch
    // below pops that layer exactly once.
    GameSystem.button_controller.NextLayer();

    save_hair_id_ = hair_id;
    save_hair_buy_type_ = buy_type;

    HairBuyAPI api = new HairBuyAPI(this);
    HairBuyAPI.PostParam post_param = new HairBuyAPI.PostParam();
    post_param.buyItemId = hair_id;
    post_param.buyType = (uint)buy_type;
    api.SetPostParam(post_param);
    yield return StartCoroutine(api.RequestToPost());

    int error_code = 0;

    if(api.data != null)
    {
      error_code = api.data.code;
    }
    else if(api.error_data != null)
    {
      error_code = api.error_data.code;
    }
    else
    {
      error_code = -1;
    }

    // On success the hair is applied at once: the try-on id and color go into avatar_list_ and the
    // user's avatars, and hair_id is set to the bought id. The shop list is then re-fetched.
    if(error_code == 0)
    {
      GameSystem.button_controller.BackLayer();

      select_product_data_obj_.base_object_.SetActive(false);
      select_product_data_obj_.hair_pop_object_.SetActive(false);
      cost_check_obj_.base_object_.SetActive(false);
      equipment_complete_obj_.base_object_.SetActive(true);

      android_back_key_.SetSendMessageObject(equipment_complete_obj_.ok_button_.gameObject, "OnClick");

      manager_.shop_teacher.speech_balloon.Open(
        GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_02").text, 500, 150);

      avatar_list_[(int)select_category_].avatar_id = reflection_id_;
      avatar_list_[(int)select_category_].avatar_color_id = reflection_color_;
      GameSystem.user.avatar.avatars = avatar_list_;
      GameSystem.user.parameter.hair_id = save_hair_id_;

      GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.HairBuy);

      //購入1コードリストを作成しなおす
      StartCoroutine(EquipmentDataApi());
    }
    else if(error_code == -1)
    {
      GameSystem.button_controller.BackLayer();

      // For -1 the retry callback sits in the second callback slot and re-sends the saved hair
      // purchase; other codes pass HairBuyErrorButton in the first slot.
      API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, HairBuyCodeErrorButton, 100);
    }
    else
    {
      GameSystem.button_controller.BackLayer();

      API.ErrorCodeList.ErrorCodePopup(error_code, 100, HairBuyErrorButton, null, 100);
    }
  }

  private void HairBuyCodeErrorButton(int flag)
  {
    // Replays the saved hair id and buy type.
    StartCoroutine(HairBuyApi(save_hair_id_, save_hair_buy_type_));
  }

  //髪型購入失敗ボタン
  private void HairBuyErrorButton(int flag)
  {

  }

  //アイテム（仮にスキル）購入
  private IEnumerator SkillBuyApi(int item_id, int buy_type, int count_num)
  {
    // count_num is the drum roll number at confirmation time. The arguments are saved for
    // SkillBuyCodeErrorButton before posting.
    GameSystem.button_controller.NextLayer();

    save_item_id_ = item_id;
    save_item_buy_type_ = buy_type;
    save_item_count_num_ = count_num;

    SkillBuyAPI api = new SkillBuyAPI(this);
    SkillBuyAPI.PostParam post_param = new SkillBuyAPI.PostParam();
    post_param.buyItemId = item_id;
    post_param.buyType = (uint)buy_type;
    post_param.value = count_num;
    api.SetPostParam(post_param);
    yield return StartCoroutine(api.RequestToPost());

    int error_code = 0;

    if(api.data != null)
    {
      error_code = api.data.code;
    }
    else if(api.error_data != null)
    {
      error_code = api.error_data.code;
    }
    else
    {
      error_code = -1;
    }

    if(error_code == 0)
    {
      CreateCoordinateBuyList(false);
      GameSystem.button_controller.BackLayer();

      select_product_data_obj_.base_object_.SetActive(false);
      select_product_data_obj_.item_pop_object_.SetActive(false);
      cost_check_obj_.base_object_.SetActive(false);
      equipment_complete_obj_.base_object_.SetActive(true);

      android_back_key_.SetSendMessageObject(equipment_complete_obj_.ok_button_.gameObject, "OnClick");

      // api.data.value becomes the owned quantity, added as a new entry or written into the
      // existing one. ApiEquipmentData then rebuilds the catalogues so quantity and the 99
      // sold-out rule use it; the server list is not re-fetched.
      var skill_item = GetUserSkillItem(item_id);
      if(skill_item == null)
      {
        AddUserSkillItem(item_id, api.data.value);
      }
      else
      {
        skill_item.quantity = api.data.value;
      }
      ApiEquipmentData();

      manager_.shop_teacher.speech_balloon.Open(
        GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_10").text, 500, 150);

      GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ItemBuy);
    }
    else if(error_code == -1)
    {
      GameSystem.button_controller.BackLayer();
      API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, SkillBuyCodeErrorButton, 100);
    }
    else
    {
      GameSystem.button_controller.BackLayer();
      API.ErrorCodeList.ErrorCodePopup(error_code, 100, SkillBuyErrorButton, null, 100);
    }
  }

  private void SkillBuyCodeErrorButton(int flag)
  {
    // Replays the saved item id, buy type and count.
    StartCoroutine(SkillBuyApi(save_item_id_, save_item_buy_type_, save_item_count_num_));
  }

  private void SkillBuyErrorButton(int flag)
  {
  }

  private IEnumerator DecisionAvater()
  {
    // Swaps the try-on into avatar_list_ before the request and keeps the old id and color, so
    // both failure branches can undo the swap.
    GameSystem.button_controller.NextLayer();

    save_api_data_.avatar_id_ = avatar_list_[(int)select_category_].avatar_id;
    save_api_data_.avatar_color_id_ = avatar_list_[(int)select_category_].avatar_color_id;
    avatar_list_[(int)select_category_].avatar_id = reflection_id_;
    avatar_list_[(int)select_category_].avatar_color_id = reflection_color_;

    // One equip_id is sent per category in this fixed order. Each comes from equipment_data_list_
    // matched by the user's sex, id, category converted by AvatarUtil.GetAvatarCategory, and
    // color, and 0 is sent when nothing matches.
    int[] category_ids = {
      (int)EquipCategory.hat,
      (int)EquipCategory.cane,
      (int)EquipCategory.cloak,
      (int)EquipCategory.cloth,
      (int)EquipCategory.accessory,
      (int)EquipCategory.Shoes,
      (int)EquipCategory.hair
    };
    UpdateTitleAPI update_api = new UpdateTitleAPI(this);
    TitleData update_api_data = new TitleData();
    List<int> updateDataCategories = new List<int>();
    foreach(var c in category_ids)
    {
      var eqList = this.equipment_data_list_
        .Where(da => da.sex == GameSystem.user.parameter.sex);
      var listByIndex = eqList
        .Where(da => da.id == avatar_list_[c].avatar_id);
      var listByCategory = listByIndex
        .Where(da => da.category == Academy.CharacterAvatar.AvatarUtil.GetAvatarCategory(avatar_list_[c].avatar_category_id));
      var list = listByCategory
        .Where(da => da.color == avatar_list_[c].avatar_color_id)
        .ToList();

      int eqip_id = 0;
      if(list.Count > 0) {
        eqip_id = list.First().equip_id;
      }

      updateDataCategories.Add(eqip_id);
    }

    update_api_data.equip = updateDataCategories;

    // The muffler state is sent as a byte flag: 1 when on, 0 when off.
    if(GameSystem.user.avatar.muffler)
    {
      update_api_data.mufflerFlag = (byte)1;
    }
    else
    {
      update_api_data.mufflerFlag = (byte)0;
    }

    update_api.SetPostParam(update_api_data);

    yield return StartCoroutine(update_api.RequestToPost());

    int error_code = 0;

    if(update_api != null)
    {
      if(update_api.data != null)
      {
        error_code = update_api.data.code;
      }
      else if(update_api.error_data != null)
      {
        error_code = update_api.error_data.code;
      }
      else
      {
        error_code = -1;
      }
    }

    // Success commits avatar_list_ to the user's avatars and shows the completion panel.
    if(error_code == 0)
    {
      GameSystem.button_controller.BackLayer();

      GameSystem.user.avatar.avatars = avatar_list_;

      equipment_select_obj_.base_object_.SetActive(false);
      equipment_complete_obj_.base_object_.SetActive(true);

      android_back_key_.SetSendMessageObject(equipment_complete_obj_.ok_button_.gameObject, "OnClick");

      manager_.shop_teacher.speech_balloon.Open(
        GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_03").text, 500, 150);
    }
    else if(error_code == -1)
    {
      // For -1 the swap is undone and the second callback slot retries through
      // DecisionAvaterError; other codes undo the swap and offer no callback.
      GameSystem.button_controller.BackLayer();
      avatar_list_[(int)select_category_].avatar_id = save_api_data_.avatar_id_;
      avatar_list_[(int)select_category_].avatar_color_id = save_api_data_.avatar_color_id_;
      ErrorCodeList.ErrorCodePopup(error_code, 100, null, DecisionAvaterError, 100);
    }
    else
    {
      GameSystem.button_controller.BackLayer();
      avatar_list_[(int)select_category_].avatar_id = save_api_data_.avatar_id_;
      avatar_list_[(int)select_category_].avatar_color_id = save_api_data_.avatar_color_id_;
      ErrorCodeList.ErrorCodePopup(error_code, 100, null, null, 100);
    }
  }

  private void DecisionAvaterError(int flag)
  {
    // Retrying re-runs the whole coroutine, so it reads the current ids again, saves them again
    // and swaps in the try-on again.
    StartCoroutine(DecisionAvater());
  }

  //足りないKeyの数だけポップ表示
  private void NonAmethystNumButton(int flag)
  {
    // Shortage flow: hides the open popup, pushes a layer and, after the teacher animation, opens
    // the shortage popup with ReturnAvaterStatus for cancel and SelectAmethystList to go buy
    // amethyst.
    select_product_data_obj_.base_object_.SetActive(false);
    if(select_category_ == EquipCategory.hair)
    {
      select_product_data_obj_.hair_pop_object_.SetActive(false);
    }
    else if(select_category_ == EquipCategory.Item)
    {
      select_product_data_obj_.item_pop_object_.SetActive(false);
    }
    else
    {
      select_product_data_obj_.product_pop_object_.SetActive(false);
    }

    GameSystem.button_controller.NextLayer();

    manager_.shop_teacher.StartAnimation(1,
      ()=>
      {
        manager_.non_amethyst_pop.ActivePopView(true, ReturnAvaterStatus, SelectAmethystList);

        // Header back also closes the store screens and the info view, then returns exactly as the
        // cancel path does.
        GameSystem.header.SetBackButton(
          (in_flag)=>
          {
            GameSystem.store_manager.InfometionClose();
            GameSystem.store_manager.Close();

            GameSystem.button_controller.ResetButtonFlagAll();

            ReturnAvaterStatus(0);
          }
        );
        android_back_key_.SetSendMessageObject(manager_.non_amethyst_pop.non_button_obj, "OnClick");
      }
    );

    GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 4, 0.7f);
  }

  private void SelectCoordinateTeacherLabel()
  {
    manager_.shop_teacher.speech_balloon.Open(
      GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_01").text, 500, 150);
  }

  private void ReturnAvaterStatus(int flag)
  {
    // Leaves the shortage flow: hides the main menu, drops the black backdrop, rebuilds the rows
    // and pops the layer pushed in NonAmethystNumButton.
    manager_.shop_main_menu.MenuBaseActive(false);
    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
    CreateCoordinateBuyList(true);

    GameSystem.button_controller.BackLayer();

    // The hair and costume panels reappear after a teacher animation; the item panel reappears at
    // once.
    if(select_category_ == EquipCategory.hair)
    {
      manager_.shop_teacher.StartAnimation(0,
        ()=>
        {
          hair_buy_list_obj_.base_object_.SetActive(true);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.HairBuy);
      });
    }
    else if(select_category_ == EquipCategory.Item)
    {
      item_buy_list_obj_.base_object_.SetActive(true);
      GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ItemBuy);
    }
    else
    {
      manager_.shop_teacher.StartAnimation(0,
        ()=>
        {
          coordinate_buy_list_obj_.base_object_.SetActive(true);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.CoordinateBuy);
      });
    }

    // Reopens the detail popup for the same row with is_back true, so the item drum roll keeps its
    // count.
    NonAmethystPopBackButton(temporary_select_num_);
  }

  private void NonAmethystPopBackButton(int num)
  {
    // Passes true so SelectItemDataSet reuses the drum roll's current number as its start value.
    SelectCoordinateDetailView(num, true);
  }

  private void SelectAmethystList(int flag)
  {
    // Hides the open list and sets the amethyst menu's back delegate. When the user leaves that
    // menu, the delegate restores the same list and popup as ReturnAvaterStatus does, but without
    // the teacher animation.
    GameSystem.button_controller.ResetButtonFlagAll();

    if(select_category_ == EquipCategory.hair)
    {
      hair_buy_list_obj_.base_object_.SetActive(false);
    }
    else if(select_category_ == EquipCategory.Item)
    {
      item_buy_list_obj_.base_object_.SetActive(false);
    }
    else
    {
      coordinate_buy_list_obj_.base_object_.SetActive(false);
    }

    GameSystem.header.BackButtonAnimation(false);
    manager_.amethyst_menu.SetBackButtonDelegate(
      (in_flag) => {
        manager_.shop_main_menu.MenuBaseActive(false);
        GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
        CreateCoordinateBuyList(true);

        GameSystem.button_controller.BackLayer();

        if(select_category_ == EquipCategory.hair)
        {
          hair_buy_list_obj_.base_object_.SetActive(true);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.HairBuy);
        }
        else if(select_category_ == EquipCategory.Item)
        {
          item_buy_list_obj_.base_object_.SetActive(true);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ItemBuy);
        }
        else
        {
          coordinate_buy_list_obj_.base_object_.SetActive(true);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.CoordinateBuy);
        }

        NonAmethystPopBackButton(temporary_select_num_);
      }
    );
  }

  private void CostCheckOkButton(int flag)
  {
    // Flag 11, for example, gives buy type 2 (gold) in the first switch and starts HairBuyApi with
    // the row's equip_id in the second. An unknown flag leaves buy_type -1 and starts nothing.
    int buy_type = -1;

    switch(flag)
    {
    case CostCheckFlagAmethystShop:
    case CostCheckFlagAmethystHair:
    case CostCheckFlagAmethystItem:
      buy_type = BuyTypeAmethyst;
      break;
    case CostCheckFlagGoldShop:
    case CostCheckFlagGoldHair:
    case CostCheckFlagGoldItem:
      buy_type = BuyTypeGold;
      break;
    }

    switch(flag)
    {
    case CostCheckFlagAmethystShop:
    case CostCheckFlagGoldShop:
      StartCoroutine(ShopBuyApi(cureent_equipment_data_list_[check_save_num_], buy_type));
      break;
    case CostCheckFlagAmethystHair:
    case CostCheckFlagGoldHair:
      StartCoroutine(HairBuyApi(cureent_equipment_data_list_[check_save_num_].equip_id, buy_type));
      break;
    case CostCheckFlagAmethystItem:
    case CostCheckFlagGoldItem:
      // Items send the drum number read at OK time, not the number shown when the confirmation
      // opened.
      StartCoroutine(SkillBuyApi(
        cureent_equipment_data_list_[check_save_num_].equip_id, buy_type,
        select_product_data_obj_.item_drum_roll_.GetDrumNum()));
      break;
    }
  }

  private void CostCheckNoButton(int flag)
  {
    // Reopens the popup that was hidden, without refilling it, so the values shown before remain.
    // Costume and hair reopen after a teacher animation; items reopen at once with the item speech
    // text.
    check_save_num_ = 0;

    switch(flag)
    {
    case CostCheckFlagAmethystShop:
    case CostCheckFlagGoldShop:
      manager_.shop_teacher.StartAnimation(0,
        ()=>
        {
          select_product_data_obj_.product_pop_object_.SetActive(true);
          select_product_data_obj_.base_object_.SetActive(true);
          cost_check_obj_.base_object_.SetActive(false);
        }
      );
      break;
    case CostCheckFlagAmethystHair:
    case CostCheckFlagGoldHair:
      manager_.shop_teacher.StartAnimation(0,
        ()=>
        {
          select_product_data_obj_.hair_pop_object_.SetActive(true);
          select_product_data_obj_.base_object_.SetActive(true);
          cost_check_obj_.base_object_.SetActive(false);
        }
      );
      break;
    case CostCheckFlagAmethystItem:
    case CostCheckFlagGoldItem:
      manager_.shop_teacher.speech_balloon.Open(
        GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_09").text, 275, 150);
      select_product_data_obj_.item_pop_object_.SetActive(true);
      select_product_data_obj_.base_object_.SetActive(true);
      cost_check_obj_.base_object_.SetActive(false);
      break;
    }
  }

  private void CoordinateBuyButton(int flag, int return_flag)
  {
    // flag is the row index and return_flag the cost-check flag. Both confirmation buttons get the
    // same flag, and the back key is routed to No.
    select_product_data_obj_.product_pop_object_.SetActive(false);
    select_product_data_obj_.base_object_.SetActive(false);
    cost_check_obj_.base_object_.SetActive(true);

    check_save_num_ = flag;

    cost_check_obj_.ok_button_.return_flag = return_flag;
    cost_check_obj_.ok_button_.SetDelegate(CostCheckOkButton);
    cost_check_obj_.no_button_.return_flag = return_flag;
    cost_check_obj_.no_button_.SetDelegate(CostCheckNoButton);

    android_back_key_.SetSendMessageObject(cost_check_obj_.no_button_.gameObject, "OnClick");
  }

  private void HairBuyButton(int flag, int return_flag)
  {
    // Same as CoordinateBuyButton, but hiding the hair popup.
    select_product_data_obj_.hair_pop_object_.SetActive(false);
    select_product_data_obj_.base_object_.SetActive(false);
    cost_check_obj_.base_object_.SetActive(true);

    check_save_num_ = flag;

    cost_check_obj_.ok_button_.return_flag = return_flag;
    cost_check_obj_.ok_button_.SetDelegate(CostCheckOkButton);
    cost_check_obj_.no_button_.return_flag = return_flag;
    cost_check_obj_.no_button_.SetDelegate(CostCheckNoButton);

    android_back_key_.SetSendMessageObject(cost_check_obj_.no_button_.gameObject, "OnClick");
  }

  private void ItemBuyButton(int flag, int return_flag)
  {
    // Same as CoordinateBuyButton, but hiding the item popup.
    select_product_data_obj_.item_pop_object_.SetActive(false);
    select_product_data_obj_.base_object_.SetActive(false);
    cost_check_obj_.base_object_.SetActive(true);

    check_save_num_ = flag;

    cost_check_obj_.ok_button_.return_flag = return_flag;
    cost_check_obj_.ok_button_.SetDelegate(CostCheckOkButton);
    cost_check_obj_.no_button_.return_flag = return_flag;
    cost_check_obj_.no_button_.SetDelegate(CostCheckNoButton);

    android_back_key_.SetSendMessageObject(cost_check_obj_.no_button_.gameObject, "OnClick");
  }

  private void CoordinateAmethyseButton(int flag)
  {
    // The speech text is formatted with the unit amethyst price once the teacher animation ends.
    CoordinateBuyButton(flag, CostCheckFlagAmethystShop);
    manager_.shop_teacher.StartAnimation(1,
      () => {
        string speakStr = string.Format(
          GameTextList.GetTable("Shop", "BUY_AMETHYST_COST_CHECK").text,
          cureent_equipment_data_list_[flag].amethyst_buy.ToString("#,0"));
        manager_.shop_teacher.speech_balloon.Open(
          speakStr, 500, 150);
      }
    );
  }

  private void HairAmethystButton(int flag)
  {
    HairBuyButton(flag, CostCheckFlagAmethystHair);
    manager_.shop_teacher.StartAnimation(1,
      () => {
        string speakStr = string.Format(
          GameTextList.GetTable("Shop", "BUY_AMETHYST_COST_CHECK").text,
          cureent_equipment_data_list_[flag].amethyst_buy.ToString("#,0"));
        manager_.shop_teacher.speech_balloon.Open(
          speakStr, 500, 150);
      }
    );
  }

  private void ItemAmethystButton(int flag)
  {
    ItemBuyButton(flag, CostCheckFlagAmethystItem);
    // Items quote the count and the total, for example count 3 at 40 each gives 120. The text
    // opens at once, without a teacher animation.
    int buyCount = select_product_data_obj_.item_drum_roll_.GetDrumNum();
    int total = GetTotalPrice(cureent_equipment_data_list_[flag].amethyst_buy);
    var speakStr = string.Format(
      GameTextList.GetTable("Shop", "BUY_AMETHYST_NUMBER_COST_CHECK").text,
      buyCount.ToString("#,0"),
      total.ToString("#,0")
    );
    manager_.shop_teacher.speech_balloon.Open(speakStr, 375, 150);
  }

  private void CoordinateGoldBuyButton(int flag)
  {
    // Same as the amethyst path, quoting the unit gold price.
    CoordinateBuyButton(flag, CostCheckFlagGoldShop);
    manager_.shop_teacher.StartAnimation(1,
      () => {
        string speakStr = string.Format(
          GameTextList.GetTable("Shop", "BUY_GOLD_COST_CHECK").text,
          cureent_equipment_data_list_[flag].gold_buy.ToString("#,0"));
        manager_.shop_teacher.speech_balloon.Open(
          speakStr, 500, 150);
      }
    );
  }

  private void HairGoldButton(int flag)
  {
    // Same as the costume gold path, but through HairBuyButton.
    HairBuyButton(flag, CostCheckFlagGoldHair);
    manager_.shop_teacher.StartAnimation(1,
      () => {
        string speakStr = string.Format(
          GameTextList.GetTable("Shop", "BUY_GOLD_COST_CHECK").text,
          cureent_equipment_data_list_[flag].gold_buy.ToString("#,0"));
        manager_.shop_teacher.speech_balloon.Open(
          speakStr, 500, 150);
      }
    );
  }

  private void ItemGoldButton(int flag)
  {
    // Gold version of ItemAmethystButton, quoting the count and the gold total.
    ItemBuyButton(flag, CostCheckFlagGoldItem);
    int buyCount = select_product_data_obj_.item_drum_roll_.GetDrumNum();
    int total = GetTotalPrice(cureent_equipment_data_list_[flag].gold_buy);
    var speakStr = string.Format(
      GameTextList.GetTable("Shop", "BUY_GOLD_NUMBER_COST_CHECK").text,
      buyCount.ToString("#,0"),
      total.ToString("#,0")
    );
    manager_.shop_teacher.speech_balloon.Open(speakStr, 500, 150);
  }

  private void NowCoordinateButton(int flag)
  {
    // Equips the purchase now through the update request in DecisionAvater.
    AvaterEquipmentDataSet();
  }

  private void LaterCoordinateButton(int flag)
  {
    // Skips equipping and returns to the costume list with flag 1, which keeps the current avatar
    // texture.
    equipment_select_obj_.base_object_.SetActive(false);

    manager_.shop_teacher.StartAnimation(0,
      () => SelectCoordinateBackButton(1));
  }

  private void CoordinateCompleteButton(int flag)
  {
    // Clears the back key target, then returns to the current category's list with flag 1 after
    // the teacher animation. DailyPrintUpdate starts at the same time.
    equipment_complete_obj_.base_object_.SetActive(false);
    android_back_key_.SetSendMessageObject(null, "OnClick");

    manager_.shop_teacher.StartAnimation(0,
      ()=>
      {
        if(select_category_ == EquipCategory.hair)
        {
          SelectHairBackButton(1);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.HairBuy);
        }
        else if(select_category_ == EquipCategory.Item)
        {
          SelectItemBackButton(1);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ItemBuy);
        }
        else
        {
          SelectCoordinateBackButton(1);
          GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.CoordinateBuy);
        }
      }
    );

    StartCoroutine(DailyPrintUpdate());
  }

  private IEnumerator DailyPrintUpdate()
  {
    // Waits each frame until daily_print reports is_end, then restores every button flag.
    GameSystem.daily_print.InScene();
    while(!GameSystem.daily_print.is_end) yield return null;

    GameSystem.button_controller.ResetButtonFlagAll();
  }

  private void ListBack(int in_flag)
  {
    // Goes back from a costume list to the costume submenu. The rows are despawned right away,
    // while BackLayer and the menu change wait for the teacher animation.
    GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);

    if(select_category_ == EquipCategory.hair)
    {
      hair_buy_list_obj_.base_object_.SetActive(false);
    }
    else if(select_category_ == EquipCategory.Item)
    {
      item_buy_list_obj_.base_object_.SetActive(false);
    }
    else
    {
      coordinate_buy_list_obj_.base_object_.SetActive(false);
    }

    manager_.shop_teacher.StartAnimation(1,
      ()=>
      {
        GameSystem.button_controller.BackLayer();

        GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Shop);
        android_back_key_.SetSendMessageObject(null, "OnClick");
        manager_.shop_teacher.speech_balloon.Open(
          GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_04").text, 255, 150);
        manager_.shop_main_menu.MenuBaseActive(true);
        manager_.shop_main_menu.CoordinateBuyMenuView();
        GameSystem.launcher.ActiveButton();
      }
    );

    BuyListDespown();
  }

  private void ListBackButton(int flag)
  {
    // Goes back from the hair or item list, or from a list reached through the back-texture paths,
    // to the main shop menu. BackLayer and the menu change happen at once, and the speech waits
    // for the animation.
    GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);

    GameSystem.button_controller.BackLayer();
    manager_.shop_main_menu.MenuBaseActive(true);
    manager_.shop_main_menu.MainMenuView();

    if(select_category_ == EquipCategory.hair)
    {
      hair_buy_list_obj_.base_object_.SetActive(false);
    }
    else if(select_category_ == EquipCategory.Item)
    {
      item_buy_list_obj_.base_object_.SetActive(false);
    }
    else
    {
      coordinate_buy_list_obj_.base_object_.SetActive(false);
    }

    manager_.shop_teacher.StartAnimation(1,
      ()=>
      {
        GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Shop);
        android_back_key_.SetSendMessageObject(null, "OnClick");
        GameSystem.launcher.ActiveButton();
        manager_.shop_teacher.speech_balloon.Open(
          GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_04").text, 255, 150);
    });

    BuyListDespown();
  }

  private void BackButtonAnimationEnd()
  {
    // Runs after the header's hide animation so the back button is reset only once it is out of
    // view.
    GameSystem.header.ResetBackButton();
  }

  private void SelectCoordinateBackButton(int flag)
  {
    // Flag 1 keeps the current avatar texture; any other flag rebuilds it. In the Item category
    // the rebuild waits for a teacher animation.
    android_back_key_.SetSendMessageObject(null, "OnClick");

    if(select_category_ == EquipCategory.Item)
    {
      manager_.shop_teacher.StartAnimation(0, ()=>
        StartCoroutine(EquipAvaterReserTexture(flag)));
    }
    else
    {
      StartCoroutine(EquipAvaterReserTexture(flag));
    }
  }

  private IEnumerator EquipAvaterReserTexture(int flag)
  {
    // Pops the popup's layer, reshows the costume list and rebuilds its rows. The popup is made
    // transparent and then hidden, and alpha is set back to 1 so the next open is visible.
    GameSystem.button_controller.BackLayer();

    coordinate_buy_list_obj_.base_object_.SetActive(true);
    EnableColliderCoordinateBuyListScrollBar();
    select_product_data_obj_.base_panel_.alpha = 0.0f;
    select_product_data_obj_.product_pop_object_.SetActive(false);
    SelectIconLineSet();
    CreateCoordinateBuyList(false);

    for(int i = 0; i < coordinate_buy_list_obj_.select_type_button_list_.Count; i++)
    {
      coordinate_buy_list_obj_.select_type_button_list_[i].ResetLayer();
    }

    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
    GameSystem.header.SetBackButton(ListBackButton);
    GameSystem.header.BackButtonAnimation(true);
    GameSystem.launcher.ActiveButton();

    coordinate_buy_list_obj_.page_num_list_.ArrorButtonLayer(true);

    // A cancelled try-on rebuilds the texture from the stored avatar data under an extra layer,
    // discarding the previewed item.
    if(flag != 1)
    {
      GameSystem.button_controller.NextLayer();

      select_product_data_obj_.character_coordinator_.CustomAvatar();
      yield return StartCoroutine(select_product_data_obj_.character_coordinator_.MakeTex());

      GameSystem.button_controller.BackLayer();
    }

    select_product_data_obj_.base_object_.SetActive(false);

    select_product_data_obj_.base_panel_.alpha = 1.0f;
  }

  private void SelectHairBackButton(int flag)
  {
    // Clears the back key target and returns to the hair list through HairAvaterReserTexture.
    android_back_key_.SetSendMessageObject(null, "OnClick");
    StartCoroutine(HairAvaterReserTexture(flag));
  }

  private void SelectItemBackButton(int flag)
  {
    android_back_key_.SetSendMessageObject(null, "OnClick");
    // Flag 1 comes from the completion panel and pops the layer at once. Cancel pushes a layer
    // first, and ItemBack pops one when the teacher animation ends.
    if(flag == 1) {
      ItemCompleteBack();
    } else {
      GameSystem.button_controller.NextLayer();
      ItemBack();
    }
  }

  private IEnumerator HairAvaterReserTexture(int flag)
  {
    // Hair version of EquipAvaterReserTexture, with no tab buttons to re-enable.
    GameSystem.button_controller.BackLayer();

    hair_buy_list_obj_.base_object_.SetActive(true);
    EnableColliderHairBuyListScrollBar();
    select_product_data_obj_.base_panel_.alpha = 0.0f;
    select_product_data_obj_.hair_pop_object_.SetActive(false);
    CreateCoordinateBuyList(false);
    GameSystem.launcher.ActiveButton();

    coordinate_buy_list_obj_.page_num_list_.ArrorButtonLayer(true);
    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
    GameSystem.header.SetBackButton(ListBackButton);
    GameSystem.header.BackButtonAnimation(true);

    if(flag != 1)
    {
      GameSystem.button_controller.NextLayer();

      select_product_data_obj_.character_coordinator_.CustomAvatar();
      yield return StartCoroutine(select_product_data_obj_.character_coordinator_.MakeTex());

      GameSystem.button_controller.BackLayer();
    }

    select_product_data_obj_.base_object_.SetActive(false);

    select_product_data_obj_.base_panel_.alpha = 1.0f;
  }

  private void ItemBack()
  {
    // After the teacher animation, reshows the item list, resets the drum roll to 1, rebuilds the
    // rows and hides the popup the same way as the costume path.
    manager_.shop_teacher.StartAnimation(0,
      () => {
        GameSystem.button_controller.BackLayer();

        item_buy_list_obj_.base_object_.SetActive(true);
        EnableColliderItemBuyListScrollBar();
        select_product_data_obj_.base_panel_.alpha = 0.0f;
        select_product_data_obj_.item_drum_roll_.ShopDrumRollReset();
        select_product_data_obj_.item_drum_roll_.SetDrumNum(1);
        select_product_data_obj_.item_pop_object_.SetActive(false);
        CreateCoordinateBuyList(false);
        GameSystem.launcher.ActiveButton();

        coordinate_buy_list_obj_.page_num_list_.ArrorButtonLayer(true);
        GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
        GameSystem.header.SetBackButton(ListBackButton);
        GameSystem.header.BackButtonAnimation(true);

        select_product_data_obj_.base_object_.SetActive(false);

        select_product_data_obj_.base_panel_.alpha = 1.0f;
      }
    );
  }

  private void ItemCompleteBack()
  {
    // Same steps as ItemBack, without the teacher animation.
    GameSystem.button_controller.BackLayer();

    item_buy_list_obj_.base_object_.SetActive(true);
    EnableColliderItemBuyListScrollBar();
    select_product_data_obj_.base_panel_.alpha = 0.0f;
    select_product_data_obj_.item_drum_roll_.ShopDrumRollReset();
    select_product_data_obj_.item_drum_roll_.SetDrumNum(1);
    select_product_data_obj_.item_pop_object_.SetActive(false);
    CreateCoordinateBuyList(false);
    GameSystem.launcher.ActiveButton();

    coordinate_buy_list_obj_.page_num_list_.ArrorButtonLayer(true);
    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
    GameSystem.header.SetBackButton(ListBackButton);
    GameSystem.header.BackButtonAnimation(true);

    select_product_data_obj_.base_object_.SetActive(false);

    select_product_data_obj_.base_panel_.alpha = 1.0f;
  }

  private void EnableColliderCoordinateBuyListScrollBar()
  {
    // Turning the scroll bar object off and on makes Unity run OnDisable and OnEnable on it.
    coordinate_buy_list_obj_.scroll_view_.verticalScrollBar.gameObject.SetActive(false);
    coordinate_buy_list_obj_.scroll_view_.verticalScrollBar.gameObject.SetActive(true);
  }

  private void EnableColliderHairBuyListScrollBar()
  {
    hair_buy_list_obj_.scroll_view_.verticalScrollBar.gameObject.SetActive(false);
    hair_buy_list_obj_.scroll_view_.verticalScrollBar.gameObject.SetActive(true);
  }

  private void EnableColliderItemBuyListScrollBar()
  {
    item_buy_list_obj_.scroll_view_.verticalScrollBar.gameObject.SetActive(false);
    item_buy_list_obj_.scroll_view_.verticalScrollBar.gameObject.SetActive(true);
  }

  private void PageAroowLeftButton(int flag)
  {
    // Moves one tab to the left and reopens it; from tab 2 this opens tab 1, cloak.
    select_tag_ -= 1;
    CategorySelectButton(select_tag_);
  }

  private void PageAroowRightButton(int flag)
  {
    // Moves one tab to the right and reopens it; from tab 2 this opens tab 3, Shoes.
    select_tag_ += 1;
    CategorySelectButton(select_tag_);
  }

  private void SelectCoordinateButton(int flag)
  {
    // Pushes a layer for the popup; the back and completion paths pop it again.
    GameSystem.button_controller.NextLayer();

    SelectCoordinateDetailView(flag);
  }

  private void SelectCoordinateDetailView(int index, bool is_back = false)
  {
    // Opens the popup for the current category. The item popup is filled only after a teacher
    // animation, and then gets is_back; the others are filled at once. Every path puts up the
    // black backdrop and hides the header back button.
    select_product_data_obj_.base_object_.SetActive(true);

    if(select_category_ == EquipCategory.hair)
    {
      select_product_data_obj_.hair_pop_object_.SetActive(true);
      select_product_data_obj_.hair_cancel_button_.SetDelegate(SelectHairBackButton);
      android_back_key_.SetSendMessageObject(select_product_data_obj_.hair_cancel_button_.gameObject, "OnClick");
      SelectHairDataSet(index);
    }
    else if(select_category_ == EquipCategory.Item)
    {
      avater_zoom_button_.gameObject.SetActive(false);
      manager_.shop_teacher.StartAnimation(1,
        () => {
          select_product_data_obj_.item_pop_object_.SetActive(true);
          select_product_data_obj_.item_cancel_button_.SetDelegate(SelectItemBackButton);
          android_back_key_.SetSendMessageObject(select_product_data_obj_.item_cancel_button_.gameObject, "OnClick");
          SelectItemDataSet(index, is_back);
        }
      );
    }
    else
    {
      select_product_data_obj_.product_pop_object_.SetActive(true);
      select_product_data_obj_.product_cancel_button_.SetDelegate(SelectCoordinateBackButton);
      android_back_key_.SetSendMessageObject(select_product_data_obj_.product_cancel_button_.gameObject, "OnClick");
      SelectCoordinateDataSet(index);
    }

    GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 4, 0.7f);
    GameSystem.header.BackButtonAnimation(false);
  }

  //リスト削除
  private void BuyListDespown()
  {
    // Moves each row under item_list_save_trans_ and activates it before returning it to the pool,
    // then clears the transform list.
    for(int i = 0; i < coordinate_buy_trans_list_.Count; i++)
    {
      coordinate_buy_trans_list_[i].parent = item_list_save_trans_;
      coordinate_buy_trans_list_[i].gameObject.SetActive(true);
      manager_.scene_controller_.PoolDespown(coordinate_buy_trans_list_[i]);
    }
    coordinate_buy_trans_list_.Clear();
  }

  //商品購入
  private IEnumerator ShopBuyApi(EquipmentData buy_data, int buy_type)
  {
    // Saves the arguments for CodeErrorPopButton, pushes a layer and posts the costume purchase.
    GameSystem.button_controller.NextLayer();

    save_buy_data_ = buy_data;
    save_buy_type_ = buy_type;

    ShopBuyAPI api = new ShopBuyAPI(this);
    ShopBuyAPI.PostParam post_param = new ShopBuyAPI.PostParam();
    post_param.buyItemId = (uint)buy_data.equip_id;
    post_param.buyType = (uint)buy_type;
    api.SetPostParam(post_param);
    yield return StartCoroutine(api.RequestToPost());

    int error_code = 0;

    if(api.data != null)
    {
      error_code = api.data.code;
    }
    else if(api.error_data != null)
    {
      error_code = api.error_data.code;
    }
    else
    {
      error_code = -1;
    }

    if(error_code == 0)
    {
      GameSystem.button_controller.BackLayer();

      //購入に成功したリストをローカル内のデータに入れておく
      List<EquipmentData> buy_equip_data_list = AppGameData.temporary.equipment_data_list.Where(da => da.equip_id == buy_data.equip_id).ToList();
      if(buy_equip_data_list.Count == 0)
      {
        AppGameData.temporary.equipment_data_list.Add(buy_data);
      }
      else
      {
        EquipmentData remove_data = AppGameData.temporary.equipment_data_list.Where(da => da.equip_id == buy_data.equip_id).ToList()[0];
        AppGameData.temporary.equipment_data_list.Remove(remove_data);

        EquipmentData add_data = new EquipmentData();
        add_data = buy_data;

        add_data.agi = (int)api.data.user_equip.agility;
        add_data.protection = (int)api.data.user_equip.godPower;
        add_data.growth_type = (int)api.data.user_equip.growthType;
        add_data.level = (int)api.data.user_equip.level;
        add_data.mp = (int)api.data.user_equip.mp;
        add_data.propecy = (int)api.data.user_equip.predictionPower;

        AppGameData.temporary.equipment_data_list.Add(add_data);
      }

      // With no old_equip the equip-now-or-later panel opens at once. Otherwise EquipMixid runs
      // first and EquipMixidEndDelegate opens the panel. Both paths re-fetch the shop list.
      if(api.data.old_equip == null)
      {
        select_product_data_obj_.base_object_.SetActive(false);
        select_product_data_obj_.product_pop_object_.SetActive(false);
        cost_check_obj_.base_object_.SetActive(false);
        equipment_select_obj_.base_object_.SetActive(true);
        android_back_key_.SetSendMessageObject(equipment_select_obj_.later_button_.gameObject, "OnClick");
        SelectCoordinateTeacherLabel();
        GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.CoordinateBuy);
        StartCoroutine(EquipmentDataApi());
      }
      else
      {
        equip_mixid_trans_ = manager_.scene_controller_.PoolObjectCreate(mixid_equip_trans_);
        mixid_ = equip_mixid_trans_.GetComponent<EquipMixid>();
        equip_mixid_trans_.localScale = Vector3.one;
        // Before EquipMixid starts, the bought name goes onto the old and user equipment, and the
        // user's gold goes into get_equip.totalGold.
        api.data.old_equip.name = buy_data.name;
        api.data.get_equip.totalGold = api.data.user_equip.gold;
        api.data.user_equip.name = buy_data.name;
        mixid_.EquipMixidStart(api.data.old_equip, api.data.get_equip, api.data.user_equip, 500, EquipMixidEndDelegate);
      }
    }
    else
    {
      // The layer is popped before the error popup; -1 offers a retry that re-sends the saved
      // purchase.
      GameSystem.button_controller.BackLayer();

      if(error_code == -1)
      {
        API.ErrorCodeList.ErrorCodePopup(error_code, 100, CodeErrorPopButton);
      }
      else
      {
        API.ErrorCodeList.ErrorCodePopup(error_code, 100, ErrorPopButton);
      }

      yield break;
    }
  }

  private void ErrorPopButton(int flag){
  }

  private void CodeErrorPopButton(int flag)
  {
    // Replays the saved item and buy type.
    StartCoroutine(ShopBuyApi(save_buy_data_, save_buy_type_));
  }

  private void EquipMixidEndDelegate(int flag)
  {
    // Returns the EquipMixid object to the pool and clears both references, then continues like
    // the no-old_equip path.
    manager_.scene_controller_.PoolDespown(equip_mixid_trans_);
    mixid_ = null;
    equip_mixid_trans_ = null;

    select_product_data_obj_.base_object_.SetActive(false);
    select_product_data_obj_.product_pop_object_.SetActive(false);
    cost_check_obj_.base_object_.SetActive(false);
    equipment_select_obj_.base_object_.SetActive(true);
    android_back_key_.SetSendMessageObject(equipment_select_obj_.later_button_.gameObject, "OnClick");
    SelectCoordinateTeacherLabel();
    GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.CoordinateBuy);
    StartCoroutine(EquipmentDataApi());
  }

  //ズームフレーム閲覧
  private void AvaterZoomButton(int flag)
  {
    // Shows the try-on texture enlarged; AvaterZoomEnd runs when it closes.
    zoom_avater_.ZoomAvaterActive(select_product_data_obj_.avater_tex_, AvaterZoomEnd);
  }

  private void AvaterZoomEnd(int flag)
  {
    // Puts the black backdrop back once the zoom view closes.
    GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 4, 0.7f);
  }

  private void RedisplayListArrow(UIScrollView scroll_view, GameObject up, GameObject down)
  {
    // Both arrows hide when the scroll bar is missing or its alpha is 0 or less. Otherwise up
    // shows when value is above 0 and down when below 1: 0.4 shows both, 0 only down, 1 only up.
    // SetActive is called only when a state changes.
    if(up == null || down == null)
    {
      return;
    }

    if(
      scroll_view == null ||
      scroll_view.verticalScrollBar == null ||
      scroll_view.verticalScrollBar.alpha <= 0.0f) {
      if(up.activeSelf) up.SetActive(false);
      if(down.activeSelf) down.SetActive(false);
      return;
    }

    if(scroll_view.verticalScrollBar.value <= 0.0f)
    {
      if(up.activeSelf)up.SetActive(false);
    }
    else
    {
      if(!up.activeSelf)up.SetActive(true);
    }

    if(scroll_view.verticalScrollBar.value >= 1.0f)
    {
      if(down.activeSelf)down.SetActive(false);
    }
    else
    {
      if(!down.activeSelf)down.SetActive(true);
    }
  }

  private void RedisplayListArrow()
  {
    // Checks the costume, hair and item panels in that order and updates only the first one active
    // in the hierarchy.
    if(
      coordinate_buy_list_obj_.base_object_ != null &&
      coordinate_buy_list_obj_.base_object_.activeInHierarchy
    ) {
      RedisplayListArrow(
          coordinate_buy_list_obj_.scroll_view_,
          coordinate_buy_list_obj_.arrow_up_,
          coordinate_buy_list_obj_.arrow_down_
      );
    } else if(
      hair_buy_list_obj_.base_object_ != null &&
      hair_buy_list_obj_.base_object_.activeInHierarchy
    ) {
      RedisplayListArrow(
          hair_buy_list_obj_.scroll_view_,
          hair_buy_list_obj_.arrow_up_,
          hair_buy_list_obj_.arrow_down_
      );
    } else if(
      item_buy_list_obj_.base_object_ != null &&
      item_buy_list_obj_.base_object_.activeInHierarchy
    ) {
      RedisplayListArrow(
          item_buy_list_obj_.scroll_view_,
          item_buy_list_obj_.arrow_up_,
          item_buy_list_obj_.arrow_down_
      );
    }
  }

  int GetTotalPrice(int price)
  {
    // Unit price times the drum number, for example 40 × 3 = 120; a -1 price gives a negative
    // total.
    return price * select_product_data_obj_.item_drum_roll_.GetDrumNum();
  }

  // ドラムロールで値が変わったタイミングで呼ばれるコールバック
  void CheckDrumRoll(bool is_gold, int price)
  {
    // このメソッドは不思議メソッドが存在して、
    // 店舗映画読み込み中で
    // 決済するとここまでコールして、
    // select_product_data_obj_.item_drum_roll_がnullのせいで落ちてた
    if (
      select_product_data_obj_ == null ||
      select_product_data_obj_.item_drum_roll_ == null ||
      !select_product_data_obj_.item_drum_roll_.IsActive()
    ) {
      return;
    }

    // Called when the drum count changes. It writes the total into the label of the captured
    // currency and re-checks that button with the total and the count, so a count of 0 greys it
    // out.
    int buyCount = select_product_data_obj_.item_drum_roll_.GetDrumNum();
    int total = GetTotalPrice(price);
    if (is_gold)
    {
      select_product_data_obj_.item_gold_label_.text = total.ToString("#,0") + "G";
      CheckCanBuyItemByGold(total, buyCount);
    }
    else
    {
      select_product_data_obj_.item_amethyst_label_.text = total.ToString("#,0") + "こ";
      CheckCanBuyItemByAmethyst(total, buyCount);
    }
  }

  private void Update()
  {
    // Arrow visibility is refreshed every frame from the scroll bar state.
    RedisplayListArrow();
    if (Input.GetKeyDown(KeyCode.G))
    {
      select_product_data_obj_.item_drum_roll_.SetDrumNum(0);
    }
  }

  private void OnDestroy()
  {
    // Disposes and destroys the coordinator, then clears the delegates on the buttons it held and
    // nulls its references and lists so no callback can reach this object after it is destroyed.
    if(select_product_data_obj_.character_coordinator_ != null)
    {
      select_product_data_obj_.character_coordinator_.Dispose();
      Destroy(select_product_data_obj_.character_coordinator_);
      select_product_data_obj_.character_coordinator_ = null;
    }

    coordinate_buy_list_obj_.base_object_ = null;
    coordinate_buy_list_obj_.list_base_trans_ = null;
    coordinate_buy_list_obj_.buy_list_trans_ = null;
    coordinate_buy_list_obj_.sort_button_.DelegateClear();
    coordinate_buy_list_obj_.sort_button_ = null;
    coordinate_buy_list_obj_.select_type_sprite_ = null;
    for(int i = 0; i < coordinate_buy_list_obj_.select_type_object_list_.Count; i++)
    {
      coordinate_buy_list_obj_.select_type_object_list_[i] = null;
    }
    coordinate_buy_list_obj_.select_type_object_list_.Clear();
    coordinate_buy_list_obj_.select_type_object_list_ = null;
    for(int i = 0; i < coordinate_buy_list_obj_.select_type_button_list_.Count; i++)
    {
      coordinate_buy_list_obj_.select_type_button_list_[i].DelegateClear();
      coordinate_buy_list_obj_.select_type_button_list_[i] = null;
    }
    coordinate_buy_list_obj_.select_type_button_list_.Clear();
    coordinate_buy_list_obj_.select_type_button_list_ = null;
    coordinate_buy_list_obj_.page_num_list_ = null;
    coordinate_buy_list_obj_.grid_ = null;
    coordinate_buy_list_obj_.scroll_view_ = null;
    coordinate_buy_list_obj_.non_item_label_ = null;
    coordinate_buy_list_obj_.arrow_up_ = null;
    coordinate_buy_list_obj_.arrow_down_ = null;

    hair_buy_list_obj_.base_object_ = null;
    hair_buy_list_obj_.list_base_trans_ = null;
    hair_buy_list_obj_.sort_button_.DelegateClear();
    hair_buy_list_obj_.sort_button_ = null;
    hair_buy_list_obj_.grid_ = null;
    hair_buy_list_obj_.scroll_view_ = null;
    hair_buy_list_obj_.non_item_label_ = null;
    hair_buy_list_obj_.arrow_up_ = null;
    hair_buy_list_obj_.arrow_down_ = null;

    item_buy_list_obj_.base_object_ = null;
    item_buy_list_obj_.list_base_trans_ = null;
    item_buy_list_obj_.sort_button_.DelegateClear();
    item_buy_list_obj_.sort_button_ = null;
    item_buy_list_obj_.grid_ = null;
    item_buy_list_obj_.scroll_view_ = null;
    item_buy_list_obj_.arrow_up_ = null;
    item_buy_list_obj_.arrow_down_ = null;

    select_product_data_obj_.base_object_ = null;
    select_product_data_obj_.avater_object_ = null;
    select_product_data_obj_.avater_tex_ = null;
    select_product_data_obj_.character_coordinator_ = null;
    select_product_data_obj_.curtain_pos_ = null;
    select_product_data_obj_.product_pop_object_ = null;
    select_product_data_obj_.gold_base_obj_ = null;
    select_product_data_obj_.amethyst_base_obj_ = null;
    for(int i = 0; i < select_product_data_obj_.product_param_text_.Count; i++)
    {
      select_product_data_obj_.product_param_text_[i] = null;
    }
    select_product_data_obj_.product_param_text_.Clear();
    select_product_data_obj_.product_param_text_ = null;
    select_product_data_obj_.product_item_name_ = null;
    select_product_data_obj_.product_description_ = null;
    select_product_data_obj_.product_gold_label_ = null;
    select_product_data_obj_.product_amethyst_label_ = null;
    select_product_data_obj_.product_cancel_button_.DelegateClear();
    select_product_data_obj_.product_gold_button_.DelegateClear();
    select_product_data_obj_.product_amethyst_button_.DelegateClear();
    select_product_data_obj_.product_cancel_button_ = null;
    select_product_data_obj_.product_gold_button_ = null;
    select_product_data_obj_.product_amethyst_button_ = null;
    select_product_data_obj_.product_gold_sprite_ = null;
    select_product_data_obj_.product_amethyst_sprite_ = null;

    select_product_data_obj_.hair_pop_object_ = null;
    select_product_data_obj_.hair_gold_base_obj_ = null;
    select_product_data_obj_.hair_amethyst_base_obj_ = null;
    select_product_data_obj_.hair_name_label_ = null;
    select_product_data_obj_.hair_description_ = null;
    select_product_data_obj_.hair_amethyst_label_ = null;
    select_product_data_obj_.hair_gold_label_ = null;
    select_product_data_obj_.hair_cancel_button_.DelegateClear();
    select_product_data_obj_.hair_amethyst_button_.DelegateClear();
    select_product_data_obj_.hair_gold_button_.DelegateClear();
    select_product_data_obj_.hair_cancel_button_ = null;
    select_product_data_obj_.hair_amethyst_button_ = null;
    select_product_data_obj_.hair_gold_button_ = null;
    select_product_data_obj_.hair_product_gold_sprite_ = null;


    select_product_data_obj_.item_pop_object_ = null;
    select_product_data_obj_.item_gold_base_obj_ = null;
    select_product_data_obj_.item_amethyst_base_obj_ = null;
    select_product_data_obj_.item_name_label_ = null;
    select_product_data_obj_.item_description_ = null;
    select_product_data_obj_.item_possesion_number_ = null;
    select_product_data_obj_.item_amethyst_label_ = null;
    select_product_data_obj_.item_gold_label_ = null;
    select_product_data_obj_.item_cancel_button_.DelegateClear();
    select_product_data_obj_.item_amethyst_button_.DelegateClear();
    select_product_data_obj_.item_gold_button_.DelegateClear();
    select_product_data_obj_.item_cancel_button_ = null;
    select_product_data_obj_.item_amethyst_button_ = null;
    select_product_data_obj_.item_gold_button_ = null;
    select_product_data_obj_.item_product_gold_sprite_ = null;
    select_product_data_obj_.item_drum_roll_ = null;

    equipment_select_obj_.base_object_ = null;
    equipment_select_obj_.now_button_.DelegateClear();
    equipment_select_obj_.now_button_ = null;
    equipment_select_obj_.later_button_.DelegateClear();
    equipment_select_obj_.later_button_ = null;
    equipment_complete_obj_.base_object_ = null;
    equipment_complete_obj_.ok_button_.DelegateClear();
    equipment_complete_obj_.ok_button_ = null;
    cost_check_obj_.base_object_ = null;
    cost_check_obj_.ok_button_.DelegateClear();
    cost_check_obj_.ok_button_ = null;
    cost_check_obj_.no_button_.DelegateClear();
    cost_check_obj_.no_button_ = null;
    zoom_avater_ = null;
    avater_zoom_button_ = null;
    curtain_trans_ = null;
    mixid_equip_trans_ = null;
    android_back_key_ = null;
    item_list_save_trans_ = null;

    quick_maik = null;
    manager_ = null;
    for(int i = 0; i < coordinate_buy_list_.Count; i++)
    {
      coordinate_buy_list_[i] = null;
    }
    coordinate_buy_list_.Clear();
    coordinate_buy_list_ = null;
    for(int i = 0; i < coordinate_buy_trans_list_.Count; i++)
    {
      coordinate_buy_trans_list_[i] = null;
    }
    coordinate_buy_trans_list_.Clear();
    coordinate_buy_trans_list_ = null;
    for(int i = 0; i < equipment_data_list_.Count; i++)
    {
      equipment_data_list_[i] = null;
    }
    equipment_data_list_.Clear();
    equipment_data_list_ = null;
    for(int i = 0; i < cureent_equipment_data_list_.Count; i++)
    {
      cureent_equipment_data_list_[i] = null;
    }
    cureent_equipment_data_list_.Clear();
    cureent_equipment_data_list_ = null;
    for(int i = 0; i < equipment_hair_data_list_.Count; i++)
    {
      equipment_hair_data_list_[i] = null;
    }
    equipment_hair_data_list_.Clear();
    equipment_hair_data_list_ = null;
    for(int i = 0; i < equipment_item_data_list_.Count; i++)
    {
      equipment_item_data_list_[i] = null;
    }
    equipment_item_data_list_.Clear();
    equipment_item_data_list_ = null;
    save_api_data_ = null;
    equip_mixid_trans_ = null;
    curtain_ = null;
    save_buy_data_ = null;
    mixid_ = null;
    for(int i = 0; i < item_button_list_.Count; i++)
    {
      item_button_list_[i].DelegateClear();
      item_button_list_[i] = null;
    }
    item_button_list_.Clear();
    item_button_list_ = null;
  }

  #endregion
}

}
