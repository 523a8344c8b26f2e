/*
 * Tells the "story/readEnd" endpoint that an episode was read and, when the reply has code 0 while
 * the Story scene is current, stages follow-up data in AppGameData.temporary: ids of characters to
 * introduce and, in some cases, a chapter Reward. The chapter and episode are looked up in
 * story_chapter_info_list_ by StoryManager.chapter_number and part_number. StoryInfoAPI fills that
 * list from its reply, so it must be loaded before this reply arrives.
 */
using UnityEngine;
using LitJson;
using Academy;
using Academy.Story;

namespace API
{
	public class StoreReadCompleteAPI : APIBase<StoreReadCompleteAPI.PostData, StoryReadResponce> 
	{
		/// <summary>
		/// リクエストポイント
		/// </summary>
		public const string RequestPoint = "story/readEnd";

		/// <summary>
		/// Create POST parameters.
		/// </summary>
		/// <returns>byte [] data </ returns>
		protected override byte[] GetRequestData()
		{
			AES();
			return form.data;
		}

		
		/// <summary>
		/// constructor.
		/// </summary>
		/// <param name = "_MonoBehaviour"> _MonoBehaviour. </ param>
		public StoreReadCompleteAPI( MonoBehaviour _MonoBehaviour ) : base(_MonoBehaviour) 
		{
			SetAPIPath(RequestPoint);

			error	 = OnError;
			complete = OnComplete;
		}
		
		
		/// <summary>
		/// Create OnComplet.
		/// </summary>
		/// <returns> Create OnComplet from byte [] data.  </ returns>
		/// <param name = "_response"> _response. </ param>
		protected override void OnComplete( byte[] _response )
		{
			base.OnComplete(_response);

			if ( data.code != 0 )
				return ;

			if ( GameSystem.scene_manager.current_scene_id != (int)Academy.Common.SceneName.Story )
				return ;
			
			var chapters = AppGameData.temporary.story_chapter_info_list_;
			// Chapters are matched on chapterDisp, not on their position in the list.
			Chapter story_chapter_info = chapters.Find(p => p.chapterDisp == StoryManager.chapter_number);
			
			Episode story_data = null;
			
			story_data = story_chapter_info.storys.Find(p => p.id == StoryManager.part_number);
			
			if (!string.IsNullOrEmpty(story_data.openCharacter))
			{
				// openCharacter is a comma-separated id list, so "3,7" adds 3 and then 7, and each
				// entry must parse as an int.
				string[] o_character = story_data.openCharacter.Split(',');
				foreach (var open_character in o_character)
				{
					AppGameData.temporary.open_character_introduce_temp_list_.Add(int.Parse(open_character));
				}
			}

			
				Reward story_reward = new Reward();
			// A repeat clear earns a Reward only for the chapter's last episode, which is then
			// flagged recompleted.
			if ( data.response != null )		// 初回クリアでない場合
			{
				// For example, with five episodes index 4 goes on to the reward, while index 2
				// returns with only the character ids staged.
				int next_lock_no = story_chapter_info.storys.FindIndex(p => p.id == story_data.id) ;
				if ( next_lock_no != story_chapter_info.storys.Count-1 )  // クリアした話数が最終話でない場合
				{
					return;
				}
				story_reward.recompleted = true;
			}
			
				story_reward.chapter      = story_chapter_info.chapterDisp ;
				story_reward.rewardType   = data.rewardType;
				story_reward.rewardQuantity=data.rewardQuantity;
				story_reward.rewardId = data.rewardId;
				story_reward.rewardName = data.rewardName;

				// Nothing is staged for chapter 0.
				if ( story_reward.chapter == 0 )
					return;
				
				// A first clear with an empty rewardName stages nothing, but a recompleted reward
				// is kept even without a name.
				if ( string.IsNullOrEmpty(story_reward.rewardName) && !story_reward.recompleted )
					return;	

				AppGameData.temporary.story_chapter_reward_temp_list_.Add(story_reward);
		}
		
		
		/// <summary>
		/// OnError要求クラス.
		/// </summary>
		/// <param name = "_ErrorData"> _ErrorData. </ param>
		protected override void OnError(ErrorData _error_data)
		{
			base.OnError(_error_data);
		}
	
		public class PostData : BaseAPIRequest
		{	// POST必須データ //
			public int chapter;
			public int story;
		}
	}
	
	
	
	public class StoryReadResponce : BaseAPIResponse
	{		
		public int rewardType;
		public int rewardId;
		public int rewardQuantity;
		public string rewardName;
	}
	
}
