/*
 * Fetches the my-room summary from "/myroom/info" and copies the reply into
 * GameSystem.user.user_info: badges, banner, counters, rankings, genre values, the weekly record,
 * big arcana state and information. It also keeps an encrypted file named "MajorPop" under
 * CRI.BindModule.installTargetPath. That file holds a MajorPopView with the last live big arcana
 * hp and two pop flags. A reply that carries a bigArcana loads this state, updates it and writes
 * it back. Reads and writes take the key from characters 0–15 of GameConfig.ResourceKey and the IV
 * from characters 16–31, so that string needs at least 32 characters.
 */
using UnityEngine;
using LitJson;
using Academy;
using static Academy.GameSystem;


namespace API
{
	public class UserInfoAPI : APIBase<UserInfoAPI.PostParam, UserInfoDataList> 
	{
		/// <summary>
		/// リクエストポイント
		/// </summary>
		public const string RequestPoint = "/myroom/info";

		/// <summary>
		/// Initializes a new instance of the <see cref="API.UserInfoAPI"/> class.
		/// </summary>
		/// <param name="_MonoBehaviour"> MonoBehaviour. </ param>
		public UserInfoAPI( MonoBehaviour _MonoBehaviour ) : base(_MonoBehaviour)
		{
			SetAPIPath(RequestPoint );

			complete = OnComplete;
			error = OnError;
		}

		/// <summary>
		/// GetRequestData.
		/// </summary>
		/// <returns> byte[] data. </ returns>
		protected override byte[] GetRequestData()
		{
			AES();
			return form.data;
		}

		/// <summary>
		/// Act when Complete.
		/// </summary>
		/// <returns>  </ returns>
		/// <param name="_response"> _response. </ param>
		protected override void OnComplete(byte[] _response)
		{
			base.OnComplete(_response);

			GameSystem.user.user_info.battleBadge		 = data.battleBadge;
			GameSystem.user.user_info.friendBadge		 = data.friendBadge;
			GameSystem.user.user_info.storyBadge		 = data.storyBadge;
			GameSystem.user.user_info.newPredictionBadge = data.newPredictionBadge;
			GameSystem.user.user_info.answerWaitBadge	 = data.answerWaitBadge;
			GameSystem.user.user_info.presentBadge		 = data.presentBadge;
			GameSystem.user.user_info.classBadge		 = data.classBadge;
			GameSystem.user.user_info.bannerSec			 = data.bannerSec;
			GameSystem.user.user_info.BannerUrl			 = data.BannerUrl;
			GameSystem.user.user_info.loginCnt			 = data.loginCnt;
			GameSystem.user.user_info.totalPrediction	 = data.totalPrediction;
			GameSystem.user.user_info.hittimes			 = data.hittimes;
			GameSystem.user.user_info.hitrate			 = data.hitrate;
			GameSystem.user.user_info.successtimes		 = data.successtimes;
			GameSystem.user.user_info.totalBattle		 = data.totalBattle;
			GameSystem.user.user_info.arcanaCaptureCnt	 = data.arcanaCaptureCnt;
			GameSystem.user.user_info.subdualtimes		 = data.subdualtimes;
			GameSystem.user.user_info.classMaxRanking	 = data.classMaxRanking;
			GameSystem.user.user_info.maxRanking		 = data.maxRanking;
			GameSystem.user.user_info.rareGachaCnt		 = data.rareGachaCnt;
			GameSystem.user.user_info.bestHitMagnification = data.bestHitMagnification;
			GameSystem.user.user_info.bestRecordRanking  = data.bestRecordRanking;
			GameSystem.user.user_info.privatePoint       = data.privatePoint;
			GameSystem.user.user_info.privateRanking     = data.privateRanking;
			GameSystem.user.user_info.classPoint         = data.classPoint;
			GameSystem.user.user_info.classRanking       = data.classRanking;
			GameSystem.user.user_info.successHitRate     = data.successHitRate;
			GameSystem.user.user_info.currentEvents      = data.currentEvents;
			GameSystem.user.user_info.politics           = data.politics;
			GameSystem.user.user_info.gourmet            = data.gourmet;
			GameSystem.user.user_info.hobby              = data.hobby;
			GameSystem.user.user_info.non                = data.non;
			GameSystem.user.user_info.sport              = data.sport;
			GameSystem.user.user_info.Entertainment      = data.Entertainment;
			GameSystem.user.user_info.anime              = data.anime;
			
			// The weekly fields are copied into the existing weekly_info object only when the
			// reply has one; without it the previous week's values stay.
			if (data.weekly_info != null)
			{
				GameSystem.user.user_info.weekly_info.endDate     = data.weekly_info.endDate;
				GameSystem.user.user_info.weekly_info.hitrate     = data.weekly_info.hitrate;
				GameSystem.user.user_info.weekly_info.nowRecord   = data.weekly_info.nowRecord;
				GameSystem.user.user_info.weekly_info.startDate   = data.weekly_info.startDate;
				GameSystem.user.user_info.weekly_info.successtimes = data.weekly_info.successtimes;
			}
			
			GameSystem.user.user_info.bigArcanaFound     = data.bigArcanaFound;
			// With no big arcana, hp is set to -1 and id to 0 as markers, and the name and end
			// time are cleared.
			if (data.bigArcana == null)
			{
				GameSystem.user.user_info.bigArcana		 = null;
				GameSystem.user.user_info.bigArcanaHp	 = -1;
				GameSystem.user.user_info.bigArcanaId	 = 0;
				GameSystem.user.user_info.bigArcana_appearTimeEnd = null;
			}
			else
			{
				// hp 0 clears the name and end time, but hp and id are still taken from the reply
				// below.
				if (data.bigArcana.hp == 0)
				{
					GameSystem.user.user_info.bigArcana  = null;
					GameSystem.user.user_info.bigArcana_appearTimeEnd = null;
				}
				else
				{
					// とりあえずアルカナ名格納
					GameSystem.user.user_info.bigArcana  = "name";
					// The end time is kept only while the arcana has hp left.
					GameSystem.user.user_info.bigArcana_appearTimeEnd = data.bigArcana.appearTimeEnd;
				}
				
				// After a defeat, user_info.bigArcanaHp reads 0 rather than the -1 used when there
				// is no arcana at all.
				GameSystem.user.user_info.bigArcanaHp    = data.bigArcana.hp;
				GameSystem.user.user_info.bigArcanaId    = data.bigArcana.id;
			}
			// This is called with a null bigArcana too; it then loads the file but returns before
			// saving anything.
			SaveMajorArcanaPop(data.bigArcana);

			GameSystem.user.user_info.information        = data.information;

			// Runs last, so it sees the values this reply just stored.
			GPGSPerformanceCheck.GPGSPerformanceClearCheck();
		}

		/// <summary>
		/// Big arcana pop.
		/// </summary>
		void SaveMajorArcanaPop(UserInfoDataList.BigArcanaData data)
		{
			// When loading yields null, a fresh MajorPopView with all fields 0 is used.
			MajorPopView active_pop = LoadMajorArcanaPop();
			if (active_pop == null)
			{
				active_pop = new MajorPopView();
			}

			// Without arcana data the file is left exactly as it was.
			if (data == null)
				return;


			// A live arcana remembers its hp and rearms both flags to 0.
			if (data.hp > 0)
			{  // Arcana exists. Reset flag.
				active_pop.active_pop_ = 0;
				active_pop.jack_active_pop_ = 0;
				active_pop.arcana_hp_ = data.hp;
			}
			else if (data.hp == 0)
			{  // Arcana did not exist. Turn on if active_pop_ == 0 and arcana_hp > 0.
				// Each flag turns to 1 once a previously seen live arcana reports hp 0. For
				// example, a saved {0,0,120} becomes {1,1,120} and stays that way on later hp-0
				// replies until an hp above 0 resets it. A negative hp matches neither branch, so
				// the file is rewritten unchanged.
				if (active_pop.active_pop_ == 0 && active_pop.arcana_hp_ > 0)
				{
					active_pop.active_pop_ = 1;
				}

				if(active_pop.jack_active_pop_ == 0 && active_pop.arcana_hp_ > 0)
				{
					active_pop.jack_active_pop_ = 1;
				}


			}


			// The name and path must match LoadMajorArcanaPop, or the saved state is never read
			// back.
			string file_name = "MajorPop";
			string file_path = CRI.BindModule.installTargetPath;
			// The install directory may not exist yet, and the save needs it.
			if ( !System.IO.Directory.Exists(file_path) ) 
			 	System.IO.Directory.CreateDirectory(file_path);
			
			using (Encryption.SecureFile _save_data = new Encryption.SecureFile())
			{
				// The same key and IV split is used in LoadSaveData, so the file written here can
				// be decrypted there.
				string l_aesKey = GameConfig.ResourceKey.Substring(0, 16);
				string l_iv = GameConfig.ResourceKey.Substring(16, 16);
				
				Encryption.AES l_aes = new Encryption.AES();
				l_aes.SetAesKey(l_aesKey, l_iv);
				_save_data.SetJson(active_pop);
				_save_data.Save( file_path + "/" + file_name, l_aes, false );
			}
		}
		
		/// <summary>
		/// Load the major arcana pop.
		/// </summary>
		MajorPopView LoadMajorArcanaPop()
		{
			// Reads the same "MajorPop" file that SaveMajorArcanaPop writes.
			string file_name = "MajorPop";
			string file_path = CRI.BindModule.installTargetPath;
			MajorPopView load_data = LoadSaveData(file_name, file_path);
			return load_data;
		}
		
		/// <summary>
		/// Loads the save data.
		/// </summary>
		/// <returns>The save data.</returns>
		/// <param name="file_name">File name.</param>
		MajorPopView LoadSaveData(string file_name, string file_path)
		{
			using (Encryption.SecureFile _save_data = new Encryption.SecureFile())
			{
				string l_aesKey = GameConfig.ResourceKey.Substring(0, 16);
				string l_iv = GameConfig.ResourceKey.Substring(16, 16);
				
				Encryption.AES l_aes = new Encryption.AES();
				l_aes.SetAesKey(l_aesKey, l_iv);
				byte[] in_out_data;
				// Load fills in_out_data, and a null result is returned as null so the caller
				// starts from a fresh MajorPopView.
				_save_data.Load(file_path + "/" + file_name, l_aes, out in_out_data);
				if (in_out_data == null)
					return null;
				
				// The loaded bytes are turned back into the MajorPopView that SaveMajorArcanaPop
				// stored with SetJson.
				return _save_data.GetJson<MajorPopView>();
			}
		}
		
		/// <summary>
		/// Act on Error.
		/// </summary>
		/// <returns>  </ returns>
		/// <param name="_ErrorData"> _ErrorData. </ param>
		protected override void OnError(ErrorData _error_data)
		{
			base.OnError(_error_data);
		}
		
		/// <summary>
		/// Post data.
		/// </summary>
		public class PostParam : BaseAPIRequest
		{
		}
	}

	/// <summary>
	/// Major arcana pop state.
	/// </summary>
	public class MajorPopView
	{
		/// <summary>
		/// The flag is 0 while armed and 1 once set after an arcana's hp dropped to 0;
		/// jack_active_pop_ follows the same rule.
		/// </summary>
		public int active_pop_;
		public int jack_active_pop_;
		/// <summary>
		/// The last hp above 0 seen in a reply; the flags only turn to 1 while this is positive.
		/// </summary>
		public int arcana_hp_;
	}
}
