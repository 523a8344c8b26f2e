/*
 * Holds the four arcana card lists and opens the one matching a selected arcana type. Opening a
 * list also runs a daily-print step. The button controller moves to a new layer first and goes
 * back only when the print's InScene callback fires. The lists are exposed as read-only
 * properties.
 */
using UnityEngine;

namespace Academy.ArcanaBook
{
    public class ArcanaCardList : MonoBehaviour
    {
        [SerializeField]
        private MinorArcanaList minor_arcana_list_;
        public MinorArcanaList minor_arcana_list { get { return minor_arcana_list_; } }

        [SerializeField]
        private SpMinorArcanaList sp_minor_arcana_list_;
        public SpMinorArcanaList sp_minor_arcana_list { get { return sp_minor_arcana_list_; } }

        [SerializeField]
        private MajorArcanaList major_arcana_list_;
        public MajorArcanaList major_arcana_list { get { return major_arcana_list_; } }

        [SerializeField]
        private SpMajorArcanaList sp_major_arcana_list_;
        public SpMajorArcanaList sp_major_arcana_list { get { return sp_major_arcana_list_; } }

        [SerializeField]
        private UITexture back_texture_;
        public UITexture back_texture { get { return back_texture_; } }

        // アルカナカードの一覧を表示する
        public void ArcanaCardListActive(ListSelect.SelectArcanaType type)
        {
            // The object is activated before the switch, so it becomes visible even for a type
            // that has no case.
            gameObject.SetActive(true);
            switch (type)
            {
                case ListSelect.SelectArcanaType.Minor:
                    // Only the minor list takes an argument; the other three use a parameterless
                    // CardListActive.
                    minor_arcana_list_.CardListActive ( true );
                    break;

                case ListSelect.SelectArcanaType.SpMinor:
                    sp_minor_arcana_list_.CardListActive();
                    break;

                case ListSelect.SelectArcanaType.Major:
                    major_arcana_list_.CardListActive();
                    break;

                case ListSelect.SelectArcanaType.SpMajor:
                    sp_major_arcana_list_.CardListActive();
                    break;
            }
            // The print coroutine starts on every call, whichever list was opened.
            StartCoroutine(PrintClearApi());
        }

        System.Collections.IEnumerator PrintClearApi()
        {
            // NextLayer is called before the clear request, and BackLayer is called only from
            // PrintCheckEnd. The two calls therefore bracket the whole request and its in-scene
            // display.
            GameSystem.button_controller.NextLayer();

            // The clear request finishes before InScene is called.
            yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(8));   // 今日の宝箱をクリアする

            GameSystem.daily_print.InScene(PrintCheckEnd);
        }

        /// <summary>
        /// This is the InScene callback, and it restores the button layer pushed in PrintClearApi.
        /// </summary>
        void PrintCheckEnd()
        {
            GameSystem.button_controller.BackLayer();
        }

        #region 「MonoBehaviour」の実装

        void OnDestroy()
        {
            minor_arcana_list_ = null;
            sp_minor_arcana_list_ = null;
            major_arcana_list_ = null;
            sp_major_arcana_list_ = null;
        }
        #endregion
    }
}
