/*
 * Fills one row of the summon result list: DataSet shows the suit name looked up from the arcana's
 * suit and draws the card by arcana id. The card texture is destroyed whenever the row is
 * disabled, so a hidden pooled row holds no card texture.
 */
using UnityEngine;
using Academy.Arcana;

namespace Academy.Summon
{
  /// <summary>
  /// サモン取得演出の構成
  /// </summary>
  public class SummonArcanaList : MonoBehaviour
  {
    [SerializeField]
    private UILabel arcana_suit_label_;
    [SerializeField]
    private ArcanaCard arcana_card_;

    /// <summary>
    /// 一覧用の各アルカナのデータを挿入
    /// </summary>
    /// <param name="data"></param>
    public void DataSet(Academy.Arcana.ArcanaData data)
    {
      arcana_suit_label_.text = GameSystem.arcana_manager.GetSuitData(data.suit).name;
      arcana_card_.ViewArcanaCard(data.id);
    }

    /// <summary>
    /// テクスチャのリセット
    /// </summary>
    private void TextureReset()
    {
      arcana_card_.DestroyTexture();
    }

    /// <summary>
    /// 情報が非表示、またはゲーム終了で各アルカナのテクスチャ破棄
    /// </summary>
    private void OnDisable()
    {
      TextureReset();
    }

    void OnDestroy()
    {
      arcana_card_ = null;
    }
  }

}
