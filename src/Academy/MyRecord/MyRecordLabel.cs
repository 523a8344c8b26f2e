/*
 * Spawns pooled copies of this label object and fills their number_label. ObjectPlusLabel places a
 * number to the right of a heading object and reformats ranking values, while CreateFraction
 * writes a clamped "a/b" fraction. Each call creates a pool on the target object and spawns a new
 * copy. label_obj_ and fraction_ hold only the most recent copy.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.MyRecord
{
    /// <summary>
    /// My record label.
    /// </summary>
    public class MyRecordLabel : PoolControllerBace
    {
        /// <summary>
        /// Label_obj.
        /// </summary>
        private MyRecordLabel label_obj_;
        private MyRecordLabel label_
        {
            get { return label_obj_; }
        }

        /// <summary>
        /// Number_label.
        /// </summary>
        [SerializeField]
        private UILabel number_label;

        /// <summary>
        /// Objects the plus label.
        /// </summary>
        /// <returns>The plus label.</returns>
        /// <param name="head">Head.</param>
        /// <param name="num">Number.</param>
        /// <param name="size">Size.</param>
        /// <param name="num_x">Number x.</param>
        public void ObjectPlusLabel(GameObject head, string num, int size, float num_x, bool head_move = false, Vector3 pos = new Vector3())
        {
            // The pool is named after head and created on it, so each heading gets its own pool.
            PoolCreate(head.name + "_number", head, false);
            PrefabPoolCreate(new PathologicalGames.PrefabPool(this.gameObject.transform));
            label_obj_ = PoolObjectCreate(this.gameObject.transform).GetComponent<MyRecordLabel>();
            // For these two headings the text may contain group commas, so they are stripped
            // before parsing: "1,234" becomes 1234 and is written back as "1,234", while "0" shows
            // "-". int.Parse throws on any other non-numeric text.
            if (head.name == "class_lank" || head.name == "personal_lank")
            {
                string number_change = num.Replace(",", string.Empty);
                int check = int.Parse(number_change);
                if (check == 0)
                {
                    label_obj_.number_label.text = "-";
                }
                else
                {
                    label_obj_.number_label.text = check.ToString("#,0");
                }
            }
            else
            {
                label_obj_.number_label.text = num;
            }
            label_obj_.number_label.fontSize = size;
            // The label GameObject is renamed after its heading.
            label_obj_.number_label.name = head.name + "_label";
            label_obj_.number_label.depth = 3;
            label_obj_.transform.localScale = Vector3.one;
            // num_x is the only offset; y and z stay zero.
            label_obj_.transform.localPosition = new Vector3(num_x, 0, 0);
            if (head_move)
            {
                head.transform.localPosition = pos;
            }

        }

        /// <summary>
        /// 分数を作る.
        /// </summary>
        /// <param name="pool_obj">Pool_GameObj.</param>
        /// <param name="font_size">Font size.</param>
        /// <param name="nume_num">分子.</param>
        /// <param name="denu_num">分母.</param>
        /// <param name="pos">位置.</param>
        public void CreateFraction(GameObject pool_obj, int font_size, int nume_num, int denu_num, Vector3 pos)
        {
            PoolCreate(pool_obj.name + "pool", pool_obj, false);
            PrefabPoolCreate(new PathologicalGames.PrefabPool(this.gameObject.transform));
            fraction_ = PoolObjectCreate(this.gameObject.transform).GetComponent<MyRecordLabel>();
            fraction_.number_label.pivot = UIWidget.Pivot.Center;
            // Both numbers are capped at 9999, so 12000 and 15000 display as "9999/9999".
            if (nume_num > 9999)
            {
                nume_num = 9999;
            }
            if (denu_num > 9999)
            {
                denu_num = 9999;
            }
            fraction_.number_label.text = nume_num.ToString() + "/" + denu_num.ToString();
            fraction_.number_label.fontSize = font_size;
            fraction_.transform.localPosition = pos;
            fraction_.transform.localScale = Vector3.one;
        }
        /// <summary>
        /// The fraction_.
        /// </summary>
        private MyRecordLabel fraction_;
    }
}
