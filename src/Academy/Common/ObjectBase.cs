/*
 * Base for UI screens that hide and show themselves by toggling child panels and buttons and
 * moving the object 10 world units up or down. Preparation caches every UIPanel and ButtonTemplate
 * beneath the object, its own included. Hide, SetPanelDepth and ActiveAllButton act only on those
 * cached arrays, so before Preparation they skip the panel and button work. hide_status_ records
 * the last requested state so the vertical shift happens once per change rather than once per
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.Common
{
    [RequireComponent(typeof( UIPanel ) )]
	[AddComponentMenu("Common/ObjectBase")]
    public class ObjectBase : MonoBehaviour
    {
        public enum HideStates
        {
            Default,      // 初期値。
            Display,      // 表示状態。
            Hide,         // 非表示状態。
        }

        protected HideStates                                            hide_status_                                            = HideStates.Default;
        public delegate void PushBackDelegate<T>( T data );
        public delegate void PushDelegate();

        protected UIPanel[]                                             ui_panels_;
        protected Academy.UI.ButtonTemplate[]                           buttons_;

        protected List<PushDelegate>                                    delegates_                                              = new List<PushDelegate>();

		public virtual void Preparation()
		{
			ui_panels_                                                  = gameObject.GetComponentsInChildren<UIPanel>();//同階層のパネルが取れないバグ回避
			buttons_                                                    = gameObject.GetComponentsInChildren<Academy.UI.ButtonTemplate>();
		}

        public virtual void Close()
	    {
            // Destroys the whole GameObject, children included.
            Destroy( this.gameObject );
	    }

        /// <summary>
        /// button制御。
        /// </summary>
        public virtual void ActiveAllButton( bool active )
        {
            if( buttons_ != null )
            {
                // true restores each cached button's layer and false moves each out of it; nothing
                // happens before Preparation.
                if( active == true )
                {
                    for( int i = 0; i < buttons_.Length; ++i )
                    {
                        buttons_[i].ResetLayer();
                    }
                }
                else
                {
                    for( int i = 0; i < buttons_.Length; ++i )
                    {
                        buttons_[i].OutLayer();
                    }
                }
            }
	    }

        /// <summary>
        /// delegate全削除。
        /// </summary>
        public virtual void AllDelegateClear()
        {
            // Entries are set to null rather than removed, so delegates_.Count stays the same.
            for( int i = 0; i < delegates_.Count; ++i )
            {
                if( delegates_[i] != null )
                {
                    delegates_[i] = null;
                }
            }
        }

        /// <summary>
        /// panel深度値設定。
        /// </summary>
        /// <param name="depth"> 深度の基準値。</param>
        public virtual void SetPanelDepth( int depth )
        {
            if( ui_panels_ == null ){ return; }

            //panelごとに深度を1ずつ上げる。
            for( int i = 0; i < ui_panels_.Length; ++i )
            {
                // Example: base 5 with three cached panels gives depths 5, 6 and 7, in the order
                // GetComponentsInChildren returned them.
                ui_panels_[i].depth = depth;

                ++depth;
            }
        }

        /// <summary>
        /// ObjectBase非表示処理。
        /// </summary>
        /// <param name="hide_status">表示状態。</param>
        public virtual void Hide( HideStates hide_status )
        {
            switch( hide_status )
            {
                case HideStates.Display:
                    if( ui_panels_ != null )
                    {
                        for( int i = 0; i < ui_panels_.Length; ++i )
                        {
                            ui_panels_[i].enabled = true;
                        }
                    }
                    if( buttons_ != null )
                    {
                        for( int i = 0; i < buttons_.Length; ++i )
                        {
                            buttons_[i].ResetLayer();
                        }
                    }
                    // Only a return from Hide moves back down, so Display from Default or from
                    // Display leaves the position alone.
                    if( hide_status_ == HideStates.Hide )
                    {
                        //表示位置にもどす。
                        Vector3 copy_po = this.transform.position;
                        copy_po.y -= 10.0f;
                        this.transform.position = copy_po;
                    }
                    break;

                case HideStates.Hide:
                    if( ui_panels_ != null )
                    {
                        for( int i = 0; i < ui_panels_.Length; ++i )
                        {
                            ui_panels_[i].enabled = false;
                        }
                    }
                    if( buttons_ != null )
                    {
                        for( int i = 0; i < buttons_.Length; ++i )
                        {
                            buttons_[i].OutLayer();
                        }
                    }
                    // Example: Hide, Hide, Display moves up 10 once and down 10 once, leaving the
                    // object where it began.
                    if( hide_status_ != HideStates.Hide )
                    {
                        //画面外へ押し出す。
                        Vector3 copy_po = this.transform.position;
                        copy_po.y += 10.0f;
                        this.transform.position = copy_po;
                    }
                    break;
            }
            // Default matches no case, so it only records the state; recording it after Hide means
            // a later Display will not move the object back down.
            hide_status_ = hide_status;
        }
    }
}
