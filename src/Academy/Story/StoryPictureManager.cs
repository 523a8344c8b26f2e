/*
 * Spawns picture objects from a prefab under one parent transform and keeps each one in a list so
 * they can all be destroyed along with this manager. CreatePicture is the only way pictures enter
 * the list, and each picture receives this manager and the story manager through Initialize before
 * its texture load starts.
 */
namespace Academy.Story
{
	using System.Collections.Generic;
	using Academy.Story.BaseClass;
	using UnityEngine;

	public class StoryPictureManager : MonoBehaviour
	{
		[SerializeField]
		private StoryManagerBase			manager_			= null;
		[SerializeField]
		private Transform					picture_parent_		= null;
		[SerializeField]
		private AdvPictureObject			prefab_				= null;

		/// <summary>
		/// Only grows until OnDestroy, so a picture's position in the list matches its creation
		/// order.
		/// </summary>
		private List<AdvPictureObject>		picture_list_		= new List<AdvPictureObject>();

		public Transform picture_root
		{
			get
			{
				return picture_parent_;
			}
		}

		public AdvPictureObject CreatePicture(string target_effect_name)
		{
			AdvPictureObject picture = null;
			// The count before adding doubles as the picture's index: with three pictures already
			// made, the new one is named Picture003 and loads with index 3.
			int picture_count = picture_list_.Count;
			picture = Object.Instantiate(prefab_) as AdvPictureObject;

			picture.name = "Picture" + picture_count.ToString("000") + " : " + target_effect_name;
			Transform tr = picture.transform;
			// Assigning parent keeps the world position, so the local transform is reset
			// afterwards to sit exactly at the parent's origin.
			tr.parent = picture_parent_;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;

			picture.Initialize(this, manager_);
			picture.LoadTexture(target_effect_name, picture_count);

			picture_list_.Add(picture);

			return picture;
		}

		// --=========--

		void OnDestroy()
		{
			foreach (AdvPictureObject item in picture_list_) {
				if (item != null) {
					Destroy(item.gameObject);
				}
			}
			picture_list_.Clear();

			manager_			= null;
			picture_parent_		= null;
			prefab_				= null;
		}
	}
}
