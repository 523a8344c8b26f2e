/*
 * Drives one story character: it loads the character's sprite prefab from an asset bundle, places
 * it under sprite_parent_, and then fades, moves, shakes, orders and poses it. Loading is
 * asynchronous, so members that touch sprite_ or panel_ need the sprite to have finished
 * initializing, which exist_sprite reports. Fade and Move run iTween tweens on the character's
 * GameObject and clear is_fading_ or is_moving_ in their callbacks; together with the shake
 * object, these make up busy. Each frame, Update may flip the pose between two patterns while this
 * is the attention character and no screen fade is running.
 */
using System.Collections;
using UnityEngine;

namespace Academy.Story
{
	public class AdvCharacter : MonoBehaviour
	{
		[SerializeField] private Transform						sprite_parent_				= null;
		[SerializeField] private StoryShakeObject				shake_						= null;
		[SerializeField] private BaseClass.StorySceneControllerBase	scene_controller_			= null;
		[SerializeField] private int												id_								= -1;


		private UI.FadeController fade_controller_				= null;
		private AdvCharacterSprite2 sprite_						= null;
		private UIPanel panel_									= null;
		private GameObject game_object_							= null;
		private AdvCharacterSprite2.PoseData.PosePattern auto_from_;
		private AdvCharacterSprite2.PoseData.PosePattern auto_to_;
		private int default_panel_depth_						= 0;
		private float auto_change_time_							= 0.0f;
		private float auto_time_counter_						= 0.0f;
		private bool resume_auto_pose_change_					= false;
		private bool is_moving_									= false;
		private bool is_fading_									= false;

		/// <summary>
		/// busy is true while any move, shake or fade is still running.
		/// </summary>
		public bool busy										{ get { return is_moving_ || shake_.is_shake || is_fading_; } }
		public BoxCollider collider							{ get { return sprite_.collider; } }
		public bool visible										{ get { return sprite_.visible; } set { sprite_.visible = value; } }
		public string character_name							{ get { return sprite_.name; } }
		public int character_id									{ get { return sprite_.character_id; } }
		public int id											{ get { return id_; } set{id_ = value;} }
		public BaseClass.StorySceneControllerBase scene_controller     { get {return scene_controller_;} set{scene_controller_ = value;}}
		public bool exist_sprite								{ get { return sprite_ != null && !sprite_.is_loading_sprite; } }
		public Color sprite_color								{ get { return exist_sprite ? sprite_.color : Color.clear; } }
		public float sprite_alpha								{ get { return exist_sprite ? sprite_.color.a : 0.0f; } }
		/// <summary>
		/// Unlike GetPriority, this returns the raw panel depth with the default offset included.
		/// </summary>
		public int sprite_priority								{ get { return exist_sprite ? panel_.depth : 0; } }

		public void LoadSprite(string prefab_name, int priority, bool init_visible)
		{
			if (sprite_ == null)
			{
				StartCoroutine(LoadSpriteCoroutine(prefab_name, priority, init_visible));
			}
			else
			{
				throw new System.Exception("[Academy.Story.AdvCharacter] Is exist sprite! : " + name);
			}
		}

		private IEnumerator LoadSpriteCoroutine(string prefab_name, int priority, bool init_visible)
		{
			string cpk_name = string.Empty;
			cpk_name = "StoryChara_Android.cpk";
			
			// The package is bound first. The bundle path is then built from the lowercased prefab
			// name, so Ab01 loads Ab01.prefab from chara/ab01, and the callback hands the loaded
			// object to OnLoadSprite.
			yield return StartCoroutine(scene_controller.manager.BindDataCoroutine(string.Empty, cpk_name));
			
			Academy.Story.BaseClass.StoryManagerBase.OnLoadAssetBundleDataCallback callback = delegate(string path, string asset_name, UnityEngine.Object asset)
			{
				var obj = asset as GameObject;
				this.StartCoroutine(OnLoadSprite(obj, prefab_name, priority, init_visible));
				return ;
			};

			yield return StartCoroutine(scene_controller.manager.LoadAssetBundleDataCoroutine("chara/" + prefab_name.ToLower(), prefab_name + ".prefab", callback));
		}

		private IEnumerator OnLoadSprite(GameObject obj, string prefab_name, int priority, bool init_visible)
		{			
			// localScale is saved before reparenting and written back afterwards, so the prefab
			// keeps its own local scale under sprite_parent_ instead of one adjusted for the new
			// parent.
			Vector3 scale		= obj.transform.localScale;
			Transform trans		= obj.transform;
			trans.parent		= sprite_parent_;
			trans.localPosition	= Vector3.zero;
			trans.localRotation	= Quaternion.identity;
			trans.localScale	= scale;
			obj.SetActive(true);

			// Waits one frame after activation before the sprite component is initialized.
			yield return 0;

			var sprite = obj.GetComponent<AdvCharacterSprite2>();
			yield return StartCoroutine(sprite.Initialize(prefab_name, this));

			sprite.visible	= init_visible;
			// sprite_ is assigned only after Initialize finishes, so exist_sprite stays false
			// until the sprite is ready.
			sprite_			= sprite;
			panel_			= sprite_.GetComponent<UIPanel>();

			// The prefab's own depth becomes the base, so priorities are offsets: base 10 with
			// priority 3 gives depth 13, and GetPriority then returns 3.
			default_panel_depth_	= panel_.depth;
			SetPriority(priority);
		}

		public void SetPoseData(string pose_pattern)
		{
			SetPoseData(pose_pattern, -1, -1, -1, -1);
		}

		public void SetPoseData(string pose_pattern_base, int hair_id, int eye_id, int eye_color_id, int mouth_id)
		{
			var pose_data = new AdvCharacterSprite2.PoseData();
			pose_data.pose_.pattern		= pose_pattern_base;
			pose_data.hair_id_			= hair_id;
			pose_data.eye_id_			= eye_id;
			pose_data.eye_color_id_		= eye_color_id;
			pose_data.mouth_id_			= mouth_id;

			sprite_.SetPoseData(pose_data);
			// An explicit pose pauses the automatic change and zeroes its interval.
			// UpdateAutoPoseChange relies on this each time it sets a new pose.
			SetPauseAutoChangePose(true);
			auto_change_time_ = 0.0f;
		}

		public void SetAutoPoseData(string from_pattern, string to_pattern, float time)
		{
			// Automatic changes resume only when both patterns are two characters long; otherwise
			// the interval and counter are set to 0, which keeps UpdateAutoPoseChange idle. Start
			// calls this with empty patterns, so a character begins paused.
			SetPauseAutoChangePose(from_pattern.Length != 2 || to_pattern.Length != 2);

			auto_from_.pattern	= from_pattern;
			auto_to_.pattern	= to_pattern;

			auto_change_time_	= resume_auto_pose_change_ ? time : 0.0f;
			auto_time_counter_	= resume_auto_pose_change_ ? time : 0.0f;
		}

		public void SetColor(Color color)
		{
			sprite_.SetColor(color);
		}

		public void SetAlpha(float alpha)
		{
			sprite_.SetAlpha(alpha);
		}

		public void SetPriority(int priority)
		{
			panel_.depth = default_panel_depth_ + priority;
		}

		public int GetPriority()
		{
			return panel_.depth - default_panel_depth_;
		}

		public void Fade(float from_alpha, float to_alpha, float fade_time)
		{
			if (scene_controller_.manager.is_continue_skipping == false)
			{
				is_fading_		= true;
				// panel_.alpha is set to from_alpha first. If a tween is still running on the
				// object, however, the new tween starts from the sprite's current alpha instead.
				// Only value tweens are stopped, so a running Move keeps going.
				panel_.alpha	= from_alpha;

				from_alpha = iTween.Count(game_object_) > 0 ? sprite_.color.a : from_alpha;
				iTween.Stop(game_object_, "value");

				var ht = new Hashtable ();
				ht.Add ("from",			from_alpha);
				ht.Add ("to",			to_alpha);
				ht.Add ("time",			fade_time);
				ht.Add ("onupdate",		"OnFade");
				ht.Add ("oncomplete",	"OnCompleteFade");

				iTween.ValueTo (game_object_, ht);
			}
			else
			{
				OnFade(to_alpha);
				OnCompleteFade();
			}
		}


		private void OnFade(float value)
		{
			panel_.alpha = value;
		}
		
		private void OnCompleteFade()
		{
			is_fading_ = false;
		}

		public void Move(Vector2 to_position, float move_time)
		{
			if (scene_controller_.manager.is_continue_skipping == false)
			{
				is_moving_ = true;
				// Only the move tween is stopped, leaving a running fade untouched.
				iTween.Stop(game_object_, "move");
				
				var ht = new Hashtable ();
				ht.Add ("x",			to_position.x);
				ht.Add ("y",			to_position.y);
				ht.Add ("time",			move_time);
				ht.Add ("islocal",		true);
				ht.Add ("oncomplete",	"OnEndMove");
				ht.Add ("easetype",		iTween.EaseType.easeOutQuad);
				
				iTween.MoveTo (game_object_, ht);
			}
			else
			{
				// When skipping, the target position is applied directly and OnEndMove is called,
				// so busy clears at once.
				var p			= transform.localPosition;
				p.x				= to_position.x;
				p.y				= to_position.y;
				transform.localPosition	= p;

				OnEndMove();
			}
		}

		public void Shake(int shake_type, float shake_power, float shake_time)
		{
			if (scene_controller_.manager.is_continue_skipping == false)
			{
				// While skipping, no shake starts, so busy does not wait on one.
				shake_.ShakeStart((StoryShakeObject.ShakeType)shake_type, shake_power, shake_time);
			}
		}

		public void SetPauseAutoChangePose(bool pause)
		{
			resume_auto_pose_change_ = !pause;
		}

		private bool IsActiveAutoPose()
		{
			if (exist_sprite)
			{
				// Auto posing runs when there is no scene controller or when this character's id
				// is the controller's attention character, and never during a screen fade.
				if (scene_controller_ == null || scene_controller_.attention_character_id == id)
				{
					if (!fade_controller_.IsFade())
					{
						return true;
					}
				}
			}

			return false;
		}

		private void OnEndMove()
		{
			is_moving_ = false;
		}

		private void Start()
		{
			game_object_ = gameObject;
			fade_controller_ = GameSystem.fade_controller;
			SetAutoPoseData(string.Empty, string.Empty, 0.0f);
		}

		private void Update()
		{
			UpdateAutoPoseChange();
		}
		
		private void UpdateAutoPoseChange()
		{
			if (IsActiveAutoPose() && resume_auto_pose_change_ && auto_change_time_ > 0.0f)
			{
				var to_pose		= string.Empty;
				var from_pose	= string.Empty;
				// Worked case: from 01, to 02, time 1.5. After 1.5 seconds the sprite shows 01, so
				// 02 is set and the auto pair becomes 02 to 01. After another 1.5 seconds the
				// sprite shows 02, which now equals the from pattern, so it goes back to 01.
				auto_time_counter_ -= Time.deltaTime;
				if (auto_time_counter_ <= 0.0f)
				{
					auto_time_counter_ = auto_change_time_;

					var pose_data = sprite_.pose_data;
					if (pose_data.pose_.pattern == auto_from_.pattern)
					{
						to_pose		= auto_to_.pattern;
						from_pose	= auto_from_.pattern;
					}
					else
					{
						to_pose		= auto_from_.pattern;
						from_pose	= auto_to_.pattern;
					}
				}

				if (!string.IsNullOrEmpty(to_pose))
				{
					// The interval is copied first because SetPoseData zeroes auto_change_time_.
					// SetAutoPoseData then restores it and resumes with the swapped pair.
					var auto_change_time	= auto_change_time_;
					SetPoseData(to_pose);
					SetAutoPoseData(to_pose, from_pose, auto_change_time);
				}
			}
		}

		void OnDisable()
		{
			// Disabling stops every tween on the object, drops the references, and destroys the
			// loaded sprite object along with its data.
			if (game_object_ != null)
            {
                iTween.Stop(game_object_);
            }

			sprite_parent_		= null;
			scene_controller_	= null;
			fade_controller_	= null;
			game_object_		= null;

			if (sprite_ != null)
			{
				sprite_.DestroyData();
				GameObject.Destroy(sprite_.gameObject);
			}
			sprite_				= null;
		}
	}
}
