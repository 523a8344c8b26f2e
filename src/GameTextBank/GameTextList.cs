/*
 * Holds game text entries loaded from a JSON array, grouped by scene in file order, and looks them
 * up by scene and tag.
 */
namespace GameTextBank
{
    using System.Collections.Generic;

    using LitJson;


    public static class GameTextList
    {
        public static Dictionary<string, List<TextTable>> text_bank { get { return text_bank_; } }
        private static Dictionary<string, List<TextTable>> text_bank_ = new Dictionary<string, List<TextTable>>();

        public static void Load(string json)
        {
            // Cleared before parsing and without a catch, so JSON that fails to parse throws and
            // leaves the bank empty.
            text_bank_.Clear();
            var tbl = JsonMapper.ToObject<TextTable[]>(json);
            for (int i = 0; i < tbl.Length; ++i)
            {
                if (!text_bank_.ContainsKey(tbl[i].scene))
                    text_bank_.Add(tbl[i].scene, new List<TextTable>());
                text_bank_[tbl[i].scene].Add(tbl[i]);
            }
        }

        public static List<TextTable> GetTableList(string in_scene)
        {
            // An unknown scene throws KeyNotFoundException.
            return text_bank_[in_scene];
        }

        public static TextTable GetTable(string in_scene, string in_tag)
        {
            // Returns the first entry with the tag. With no match, Find returns
            // default(TextTable), whose fields are all null.
            return text_bank_[in_scene].Find((TextTable obj) => { if (obj.tag == in_tag) return true; else return false; });
        }

        public static string ItemName(int item_id)
        {
            // The tag pads the id to at least three digits: 7 gives ITEMTYPE_007, and 1234 gives
            // ITEMTYPE_1234.
            var text = GetTable("ItemType", string.Format("ITEMTYPE_{0:000}", item_id));
            return text.text;
        }
    }

    public struct TextTable
    {
        public string scene { get; private set; }
        public string tag { get; private set; }
        public string text { get; private set; }

        public TextTable(string in_scene, string in_tag, string in_text)
        {
            scene = in_scene;
            tag = in_tag;
            text = in_text;
        }
    }
}
