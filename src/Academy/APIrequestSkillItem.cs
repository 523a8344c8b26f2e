/*
 * Collects the skill items used in the current battle for the battle-end request and then clears
 * their use counters. The data comes from the skillItem list in
 * AppGameData.temporary.arcana_battle_container. SetPostSkillItem reports each item whose use
 * counter is positive. UsedItemCountReset zeroes those counters. In the escape flow shown, the
 * reset runs only after the server accepts the request, so a retried request still carries the
 * same counts.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.GameData;
using Academy.Skill;

namespace Academy
{
  namespace ArcanaBattle
  {
    /// <summary>
    /// リクエストに渡すアイテム情報をまとめる
    /// </summary>
    public class APIrequestSkillItem
    {
      public APIrequestSkillItem()
      { }

      /// <summary>
      /// APIリクエストに渡すアイテム情報の作成
      /// </summary>
      public List<API.SkillItemData> SetPostSkillItem(List<API.SkillItemData> skillItemData)
      {
        // A null skillItem list leaves the passed-in list untouched and returns it as is.
        if (AppGameData.temporary.arcana_battle_container.skillItem != null)
        {
          var count = AppGameData.temporary.arcana_battle_container.skillItem.Count;
          for (var i = 0; i < count; i++)
          {
            //使用していたら渡すリストに加える
            if (AppGameData.temporary.arcana_battle_container.skillItem[i].use > 0)
            {
              var request = new API.SkillItemData();
              request.id = AppGameData.temporary.arcana_battle_container.skillItem[i].itemId;
              request.use = AppGameData.temporary.arcana_battle_container.skillItem[i].use;
              // Entries are appended, not replaced, so the caller must clear the list first if it
              // may hold earlier entries; items with use 0 are left out, e.g. use counts 0, 2 and
              // 1 yield two request entries.
              skillItemData.Add(request);
            }
          }
        }
        return skillItemData;
      }

      /// <summary>
      /// 使用していたアイテムのカウントを0にリセットする
      /// </summary>
      public void UsedItemCountReset()
      {
        if (AppGameData.temporary.arcana_battle_container.skillItem != null)
        {
          var count = AppGameData.temporary.arcana_battle_container.skillItem.Count;
          for (var i = 0; i < count; i++)
          {
            // Only the use counter is reset; quantity, which SkillPanel lowers as items are spent,
            // keeps its value.
            AppGameData.temporary.arcana_battle_container.skillItem[i].use = 0;
          }
        }
      }
    }

  }// namespace ArcanaBattle
}// namespace Academy
