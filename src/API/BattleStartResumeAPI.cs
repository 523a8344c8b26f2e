/*
 * Sends a battle resume request to battle/resume and stores the result code in the shared arcana
 * manager. GetRequestData builds a JSON object from the post data. It adds each field only when
 * that field passes its own threshold, then places the object in AES's callback as p["data"]. Both
 * the error path and the completion path write a code into
 * Academy.GameSystem.arcana_manager.error_code, so other code can read the outcome there. A
 * completion code of 30014 also clears the manager's enemy-data-loading flag.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using API;
using Live2D;

namespace API
{
	public class BattleStartResumeAPI : APIBase<API.BattleStartPost, API.BattleStartResumeResponse>
	{
		public const string	RequestPoint = "battle/resume";
		
		public BattleStartResumeAPI( MonoBehaviour in_mono )
		: base( in_mono )
		{
			SetAPIPath( RequestPoint );
			
			error 		= OnError;
			complete	= OnComplete;
		}
		
		protected override byte[] GetRequestData()
		{
			this.AES((p)=>{
				JsonData json = new JsonData();
				json.SetJsonType(JsonType.Object);
				
				// Fields go in only when set. predictId, storyId and battleId need 0 or more,
				// escape needs 1 or more, and savedBattleId and the bigArcana fields need more
				// than 0. For example, storyId 0 is sent but savedBattleId 0 is left out, and a
				// negative value for any field drops its key.
				if (this.post_data.predictId >= 0) {
					json["predictId"] = this.post_data.predictId;
				}
				if (this.post_data.storyId >= 0) {
					json["storyId"] = this.post_data.storyId;
				}
				if (this.post_data.battleId >= 0) {
					json["battleId"] = this.post_data.battleId;
				}
				if (this.post_data.escape >= 1) {
					json["escape"] = this.post_data.escape;
				}
				if (this.post_data.savedBattleId > 0) {
					json["savedBattleId"] = this.post_data.savedBattleId;
				}
				if (this.post_data.bigArcanaFindFlag > 0) {
					json["bigArcanaFindFlag"] = this.post_data.bigArcanaFindFlag;
				}
				if (this.post_data.bigArcanaResetFlag > 0) {
					json["bigArcanaResetFlag"] = this.post_data.bigArcanaResetFlag;
				}
				if (this.post_data.bigArcanaId > 0) {
					json["bigArcanaId"] = this.post_data.bigArcanaId;
				}
				if (this.post_data.bigArcanaEscapeFlag > 0) {
					json["bigArcanaEscapeFlag"] = this.post_data.bigArcanaEscapeFlag;
				}
				if (this.post_data.bigArcanaBattleId > 0) {
					json["bigArcanaBattleId"] = this.post_data.bigArcanaBattleId;
				}
				p["data"] = json;
			});
			
			return this.form.data;
		}
		
		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
			
			// Reads this.error_data rather than the in_error_data argument, so the stored code is
			// whatever error_data holds after the base handler runs.
			Academy.GameSystem.arcana_manager.error_code = this.error_data.code;
		}
		
		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);
			
			Academy.GameSystem.arcana_manager.error_code = this.data.code;
			
			// Only 30014 changes the loading flag. Code 0 and every other code leave
			// is_enemy_data_loading as it was, though error_code has already been updated above.
			if(data.code == 30014)
			{
				Academy.GameSystem.arcana_manager.is_enemy_data_loading = false;
			}
			else if(data.code == 0)
			{
				return;
			}
		}
	}

	public class BattleStartResumeResponse : BaseAPIResponse
	{
		public string apiName;
		/// <summary>
		/// The battle payload sits under response, next to apiName, rather than at the top level of
		/// the reply.
		/// </summary>
		public BattleStarResumetData response;
	}

	// ResumeAPIデータ
	public class BattleStarResumetData
	{
		public API.EnemyArcana arcana;
		public UserInfoPpData user_info;
		public string message;                  // エラー時のメッセージ
		public Barrier barrier;
		public int majorTurn;                   // 残りターン
		public string token;                    // セーブトークン
		public List<UserSkill> playerSkills;    // プレイヤースキル
		public int discovery;
	};
}
