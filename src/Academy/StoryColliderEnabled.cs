/*
 * Takes a snapshot of the enabled state of a fixed list of colliders, forces them all to one
 * value, and later restores the snapshot. Both steps can also update the ButtonTemplate flag on
 * each collider's object. One snapshot is kept at a time: Load restores it once and then does
 * nothing until the next Save.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy
{
		namespace Story
		{
				public class StoryColliderEnabled : MonoBehaviour
				{
						[SerializeField]
						private List<Collider> colliders_;
						private List<bool> collider_enabled_list_;
						private bool saved;
						public void Save ( bool item_enabled )
						{
								Save ( item_enabled, true );
						}

						public void Save ( bool item_enabled, bool auto_flag_change )
						{
								// A new Save discards any snapshot that hasn't been loaded yet.
								if( collider_enabled_list_ == null )
										collider_enabled_list_ = new List<bool> ();
								else
										collider_enabled_list_.Clear ();

								for( int i = 0; i < colliders_.Count; i++ )
								{
										collider_enabled_list_.Add ( colliders_[i].enabled );
										colliders_[i].enabled = item_enabled;
										if( auto_flag_change )
										{
												Academy.UI.ButtonTemplate btn = colliders_[i].GetComponent<Academy.UI.ButtonTemplate> ();
												if( btn != null )
														btn.flag = item_enabled ? 1 : 0;
										}
								}
								saved = true;
						}

						public void Load ()
						{
								Load ( true );
						}

						public void Load ( bool auto_flag_change )
						{
								// Without a pending snapshot, Load does nothing.
								if( !saved )
										return;

								for( int i = 0; i < colliders_.Count; i++ )
								{
										// Restores by index, so colliders_ must have the same
										// order and count as when Save ran.
										bool item_enabled = collider_enabled_list_ [i];
										colliders_[i].enabled = item_enabled;
										if( auto_flag_change )
										{
												Academy.UI.ButtonTemplate btn = colliders_[i].GetComponent<Academy.UI.ButtonTemplate> ();
												if( btn != null )
														btn.flag = item_enabled ? 1 : 0;
										}
								}
								// Marks the snapshot as used, so a repeated Load changes nothing.
								saved = false;
						}

						void OnDestroy ()
						{
								colliders_.Clear ();
								if( collider_enabled_list_ != null )
										collider_enabled_list_.Clear ();
						}
				}
		}
}
