/*
 * Fills one row of a ranking list from a ranking record. SetData stores the record, shows the rank
 * as a sprite or a label, picks the class colour frame and rank icon, and writes the point and
 * class name. Rows with a name label are handled as player rows and rows without one as class
 * rows, each with its own frame sprites.
 */
namespace Academy.ClassRoom
{
  using Academy;
  using Academy.GameData;
  using GameTextBank;
  using UI;
  using UnityEngine;

  [AddComponentMenu("ClassRoom/ClassRoomRankingObject")]
  public class ClassRoomRankingObject : MonoBehaviour
  {
    // ボタン
    [SerializeField]
    private ButtonTemplate button_ = null;
    // ベース
    [SerializeField]
    private UISprite base_sprite_ = null;
    // 順位表示
    [SerializeField]
    private UISprite ranking_sprite_ = null;
    //（4位以下の場合の順位表示用）
    [SerializeField]
    private UILabel ranking_label_ = null;
    // 獲得ポイント
    [SerializeField]
    private UILabel point_ = null;
    // クラス名
    [SerializeField]
    private UILabel class_name_ = null;
    // プレイヤー名
    [SerializeField]
    private UILabel name_ = null;
    // プレイヤーのレベル
    [SerializeField]
    private UILabel level_ = null;
    // クラス色右
    [SerializeField]
    private UISprite class_color_right_ = null;
    // クラス色左
    [SerializeField]
    private UISprite class_color_left_ = null;
    // クラスカラーベース
    [SerializeField]
    private UISprite class_color_base_ = null;
    // クラスカラーライト
    [SerializeField]
    private UISprite class_color_light_ = null;
    // クラスタイプ
    [SerializeField]
    private UISprite class_type_;

    // ランキングデータ
    private ClassRankingData ranking_data_;

    public ClassRankingData ranking_data
    {
      get { return ranking_data_; }
    }

    public int Index { get; set; }

    // データセット
    public void SetData(PersonRankingData ranking_data)
    {
      ranking_data_ = ranking_data;

      // ランキング（何位か）表示を設定する
      SetRankingDisplay();
      // クラスデータ表示を設定する
      SetClassDisplay();

      // お手軽実装
      point_.text = ranking_data.point.ToString();
      // The class id is written with a suffix text from the ClassRoom table.
      class_name_.text = ranking_data.classId + GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_03").text;

      // A name label marks the player row variant; only this variant can enable the detail button.
      if (name_ != null)
      {
        name_.text = ranking_data.name;
        level_.text = GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_02").text + "." + ranking_data.level;

        // ユーザー自身ならば違う色で表示し詳細ボタンを有効にする
        if (!ranking_data_.applicable)
        {
          // Frame sprite number: player rows use 00 for a non-applicable record and 01 for an
          // applicable one; rows without a name label use 03 and 04 and keep the button disabled.
          button_.enabled = false;
          base_sprite_.spriteName = "classroom_ranking_frame_0" + 0;
        }
        else
        {
          button_.enabled = true;
          base_sprite_.spriteName = "classroom_ranking_frame_0" + 1;
        }
      }
      else
      {
        button_.enabled = false;

        // ユーザー自身ならば違う色で表示し詳細ボタンを有効にする
        if (!ranking_data_.applicable)
        {
          base_sprite_.spriteName = "classroom_ranking_frame_0" + 3;
        }
        else
        {
          base_sprite_.spriteName = "classroom_ranking_frame_0" + 4;
        }
      }
    }

    /// <summary>
    /// ランキング（何位か）表示を設定する
    /// </summary>
    void SetRankingDisplay()
    {
      // Ranks 1 to 3 use a sprite numbered from 0, so rank 2 shows classroom_rankingBig_01; higher
      // ranks hide the sprite and show a label such as 7 plus the suffix text.
      if (ranking_data_.rank <= 3) // 1位～3位まで
      {
        ranking_sprite_.spriteName = "classroom_rankingBig_0" + (ranking_data_.rank - 1);
        ranking_sprite_.gameObject.SetActive(true);
        ranking_label_.gameObject.SetActive(false);
      }
      else // 4位～最大
      {
        ranking_label_.text = ranking_data_.rank + GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_05").text;
        ranking_sprite_.gameObject.SetActive(false);
        ranking_label_.gameObject.SetActive(true);
      }
    }

    /// <summary>
    /// クラスデータ表示を設定する
    /// </summary>
    private void SetClassDisplay()
    {
      // カラーframe表示
      class_color_base_.spriteName = "classroom_classcolor_frame_" + (ranking_data_.class_rank - 1).ToString("D2");
      // クラス数3以下の未表示対策
      if (class_type_ != null)
      {
        // class_rank is made zero based and padded to two digits, so class_rank 1 gives 00 and 12
        // gives 11; the colour frame above is named the same way.
        class_type_.spriteName = "classroom_rankIcon" + (ranking_data_.class_rank - 1).ToString("D2");
      }
    }
  }
}
