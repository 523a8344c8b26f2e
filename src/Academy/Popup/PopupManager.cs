/*
 * Spawns and tracks pooled popups of several kinds. Each Set method pushes a button layer, marks a
 * popup active, spawns the prefab at its index and passes the arguments to that popup's setup.
 * Popups close themselves through Despawn. Despawn pops the layer, returns the instance to the
 * pool, clears the matching reference and fires any pending close callback with the code stored by
 * SetCode. Release closes whatever is still open and resets all tracking state.
 */
using UnityEngine;
using Academy;
using PathologicalGames;
using System.Collections.Generic;

namespace Academy.Popup
{
    public class PopupManager : MonoBehaviour
    {

        /// <summary>
        /// Each value's position matches the prefab order in spawn_obj_, and Despawn uses it to
        /// decide which reference to clear.
        /// </summary>
        public enum PopupID
        {
            Default,//【0】
            Jan,//【1】
            PpPopup,//【2】
            TitlePopup,//【3】
            ListPopup,//【4】

        }
        [SerializeField]
        SpawnPool pool_ = null;
        private const float width_size_ = 600f;

        //ポップアップを閉じた時のコールバック
        Academy.UI.ButtonTemplate.DelegateFlag close_method_;

        //ポップアップがアクティブかを判定
        private bool active_popup_ = false;

        //ポップアップの状態を管理
        int response_code_ = 0;


        //[0]Popup [1]CaraPopup [2]PpPopup [3]TitlePopup [4]ListPopup
        [SerializeField]
        private List<Transform> spawn_obj_ = new List<Transform>();


        public SpawnPool spawn_pool
        {
            get
            {
                return pool_;
            }

        }

        public float width_size
        {
            get {
                return width_size_;
            }
        }
        
        /// <summary>
        /// The live instance of each kind, used by Release and cleared one at a time by Despawn.
        /// </summary>
        CaraPopup cara_popup_;
        Popup popup_;
        PpPopup pp_popup_;
        ListPopup list_popup_;
        TitlePopup title_popup_;
        /// <summary>
        /// カラーポップアップ表示
        /// </summary>
        /// <param name="text"></param>
        /// <param name="method"></param>
        /// <param name="panel_depth"></param>
        /// <param name="scene_camera"></param>
        /// <returns></returns>
        public Transform SetCaraPopup(string text, Academy.UI.ButtonTemplate.DelegateFlag method, int panel_depth,Camera scene_camera)
        {
            // Pushes both a button layer and a collider layer. The text is passed as the url for
            // the balloon's web view, the character is fixed by tag, and close_method_ is left as
            // it was.
            GameSystem.button_controller.NextLayer();
            GameSystem.collider_controller.NextLayer();

            active_popup_ = true;
            var go = Create(1);
            cara_popup_ = go.GetComponent<CaraPopup>();
            cara_popup_.SetData(text, method, panel_depth,scene_camera , "TEACHER_JEAN");
            return go;
        }

        /// <summary>
        /// ポップアップの描写開始
        /// Option
        /// text:テキスト
        /// ok_method:Ok_Button処理デリゲード
        /// cancel_method:Cancel_Button処理デリゲード
        /// prefab_obj:Prefab
        /// OkButtonText:Okボタンのスプライを変更
        /// panel_depth:ポップアップのデフォ深度
        /// </summary>
        public Transform SetPopup(int popup_id,Vector2 window_size,bool use_ok, bool use_cancel, string text = null, Academy.UI.ButtonTemplate.DelegateFlag ok_method = null, Academy.UI.ButtonTemplate.DelegateFlag cancel_method = null, UnityEngine.Object prefab = null  , bool ok_button_text = false, int panel_depth = 100, Academy.UI.ButtonTemplate.DelegateFlag close_method = null, Color font_color = new Color(),Vector3 in_position = new Vector3())
        {
            GameSystem.button_controller.NextLayer();
            active_popup_ = true;
            // Replaces any pending close callback, and a null argument clears it.
            close_method_ = close_method;

            var go = Create(0);
            popup_ = go.GetComponent<Popup>();
            popup_.SetData(window_size,use_ok, use_cancel, text, ok_method, cancel_method, prefab , ok_button_text, panel_depth , font_color,in_position);

            return go;
        }

        public Transform SetPpPopup(Vector2 window_size, bool use_ok, bool use_cancel,  bool ok_button_text , bool pp_excess, string text = null, Academy.UI.ButtonTemplate.DelegateFlag ok_method = null, Academy.UI.ButtonTemplate.DelegateFlag cancel_method = null, UnityEngine.Object prefab = null ,int penel_depth = 300 , string outline_text = null )
        {
            GameSystem.button_controller.NextLayer();

            active_popup_ = true;
            var go = Create(2);
            pp_popup_ = go.GetComponent<PpPopup>();
            pp_popup_.SetData(window_size, use_ok, use_cancel, ok_button_text, pp_excess, text, ok_method, cancel_method, prefab , penel_depth , outline_text);
            return go;
        }

        public Transform SetTitlePopup(Vector2 window_size, bool use_ok, bool use_cancel, string title_text = null,  string text = null, Academy.UI.ButtonTemplate.DelegateFlag ok_method = null, Academy.UI.ButtonTemplate.DelegateFlag cancel_method = null, UnityEngine.Object prefab = null, bool ok_button_text = false, int panel_depth = 100, Academy.UI.ButtonTemplate.DelegateFlag close_method = null)
        {
            GameSystem.button_controller.NextLayer();
            active_popup_ = true;
            close_method_ = close_method;

            var go = Create(3);
            title_popup_ = go.GetComponent<TitlePopup>();
            title_popup_.SetData(window_size, use_ok, use_cancel, title_text, text, ok_method, cancel_method, prefab, ok_button_text, panel_depth);

            return go;
        }

        public Transform ListPopup(string title_text = null,  string list_text = null,  string footer_text = null,  Academy.UI.ButtonTemplate.DelegateFlag ok_method = null, Academy.UI.ButtonTemplate.DelegateFlag close_method = null)
        {
            GameSystem.button_controller.NextLayer();
            active_popup_ = true;
            close_method_ = close_method;

            var go = Create(4);
            list_popup_ = go.GetComponent<ListPopup>();
            list_popup_.PopupSetData(title_text, list_text, footer_text, ok_method);

            return go;
        }

        /// <summary>
        /// ポップアップを削除する
        /// </summary>
        /// <param name="popup"></param>
        public void Despawn(Transform popup , PopupID pop_type)
        {
            // One button layer is popped for each despawn, and active_popup_ is set to false every
            // time.
            GameSystem.button_controller.BackLayer();
            pool_.Despawn(popup);

            active_popup_ = false;

            switch (pop_type)
            {
                case PopupID.Default:
                    popup_ = null;
                    break;
                case PopupID.Jan:
                    cara_popup_ = null;
                    break;
                case PopupID.ListPopup:
                    list_popup_ = null;
                    break;
                case PopupID.PpPopup:
                    pp_popup_ = null;
                    break;
                case PopupID.TitlePopup:
                    title_popup_ = null;
                    break;
            }
            if (close_method_ != null)
            {
                // The callback is copied and cleared before it is called, so a callback that opens
                // another popup with its own close method keeps that new callback.
                Academy.UI.ButtonTemplate.DelegateFlag send_method = close_method_;
                close_method_ = null;
                // response_code_ comes from the last SetCode call and is not reset here, so the
                // same value reaches later close callbacks until it is set again.
                send_method(response_code_);
            }
        }


        /// <summary>
        /// ポップアップの表示確認
        /// </summary>
        public bool PopupIsActive()
        {
            return active_popup_;
        }

        /// <summary>
        /// ポップアップを複製
        /// </summary>
        /// <param name="popup_type"></param>
        /// <returns></returns>
        private Transform Create(int popup_type)
        {
            // popup_type indexes spawn_obj_ and must be in range. The instance is parented under
            // the manager and given unit scale.
            Transform spawn = pool_.Spawn(spawn_obj_[popup_type]); 
            spawn.parent = this.transform;
            spawn.localScale = Vector3.one;
            return spawn;
        }

        /// <summary>
        /// ポップアップの戻り値をセットする
        /// </summary>
        /// <param name="in_code"></param>
        public void SetCode(int in_code)
        {
            // Must be called before the popup closes for Despawn to pass this code to the close
            // callback.
            response_code_ = in_code;
        }

        /// <summary>
        /// ポップアップを強制破棄します
        /// </summary>
        public void Release()
        {
            // Each Close shown here goes through Despawn, which may fire a pending close callback
            // during release. All references and the callback are cleared afterward in any case.
            if (cara_popup_ != null)
            {
                cara_popup_.Close();
            }

            if (popup_ != null)
            {
                popup_.Close();
            }


            if (pp_popup_ != null)
            {
                pp_popup_.Close();
            }

            if (list_popup_ != null)
            {
                list_popup_.Close();
            }

            if (title_popup_ != null)
            {
                title_popup_.Close();
            }
            cara_popup_ = null;
            popup_ = null;
            pp_popup_ = null;
            list_popup_ = null;
            title_popup_ = null;
            active_popup_ = false;
            close_method_ = null;
        }
    }
}
