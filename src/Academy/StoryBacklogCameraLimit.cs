/*
 * Clamps the x of a camera's local position into [limit_min_x, limit_max_x] on every LateUpdate,
 * after the backlog has adjusted those limits, and leaves y and z unchanged.
 */
using UnityEngine;

namespace Academy
{
		namespace Story
		{
				public class StoryBacklogCameraLimit : MonoBehaviour
				{
						public float	limit_min_x;//!< カメラ移動の制限 最低
						public float	limit_max_x;//!< カメラ移動の制限 最大
						[SerializeField]
						Transform		camera_;//!< ログを動かすためのカメラ
				
						/** カメラの限界設定を行う */
						void LateUpdate ()
						{
								if( camera_ != null )
								{
										Vector3 pos = camera_.localPosition;
										pos.x = Mathf.Max ( pos.x, limit_min_x );
										pos.x = Mathf.Min ( pos.x, limit_max_x );
										camera_.localPosition = pos;
								}
						}
				}
		}
}
