/*
 * Story-side front for the sound manager. Each play, stop and pause wrapper does nothing and
 * returns null while the story manager is in continuous skip, and otherwise forwards to the
 * inherited call and returns its coroutine.
 */
namespace Academy.Story
{
	using Academy.Common;
	using Academy.Story.BaseClass;
	using UnityEngine;

	public class StorySoundManager : CRISoundManager
	{
		[SerializeField]
		private StoryManagerBase	manager_		= null;

		// --=========--

		public Coroutine PlayStoryBGM(string cue_name, int fadein_time, int fadeout_time, float volume)
		{
			// A null result means nothing was started, and a Unity coroutine that yields it waits
			// only one frame.
			if(manager_.is_continue_skipping == true)
			{
				return null;
			}
			// Starting BGM also calls loading_animation.Visible with this object and false; the ME
			// wrapper does the same, but the SE, stop and pause wrappers do not.
			manager_.loading_animation.Visible(this, false);
			return PlayBGM(cue_name, fadein_time, fadeout_time, volume);
		}

		public Coroutine PlayStoryME(string cue_name, int fadein_time, int fadeout_time, float volume)
		{
			if(manager_.is_continue_skipping == true)
			{
				return null;
			}
			manager_.loading_animation.Visible(this, false);
			return PlayME(cue_name, fadein_time, fadeout_time, volume);
		}

		public Coroutine PlayStorySE(string cue_name, int count, float volume)
		{
			if(manager_.is_continue_skipping == true)
			{
				return null;
			}
			return PlaySE(cue_name, count, volume);
		}

		public Coroutine StopStoryBGM(int fade_time)
		{
			if(manager_.is_continue_skipping == true)
			{
				return null;
			}
			return StopBGM(fade_time);
		}

		public Coroutine StopStoryME(int fade_time)
		{
			if(manager_.is_continue_skipping == true)
			{
				return null;
			}
			return StopME(fade_time);
		}

		public Coroutine PauseStoryBGM(bool pause, int fade_time)
		{
			if(manager_.is_continue_skipping == true)
			{
				return null;
			}
			return PauseBGM(pause, fade_time);
		}

		public void SetSoundVolume(float volume)
		{
		}

		// --=========--

		void OnDestroy()
		{
			manager_		= null;
		}
	}
}
