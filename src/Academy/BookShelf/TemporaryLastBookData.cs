/*
 * Read-only pair of a display chapter and adv_id for the last chosen book, written before a scene
 * change and read by InitScrollPosition.
 */
using UnityEngine;
using System;

using Academy.Story;

namespace Academy.BookShelf
{
	[Serializable]
	public class TemporaryLastBookData
	{
		private int chapter_ = -1;
		public int chapter { get { return chapter_; } }

		private int adv_id_ = -1;
		public int adv_id { get { return adv_id_; } }

		public TemporaryLastBookData(int in_chapter, int in_adv_id)
		{
            chapter_ = in_chapter;
            adv_id_ = in_adv_id;
		}
	}
}
