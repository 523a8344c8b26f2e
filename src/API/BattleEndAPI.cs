/*
 * Reports the end of a battle. GetRequestData replaces the envelope's data with a hand-built
 * object that includes only fields in range, and rewrites some battle types to Tutorial.
 * OnComplete, on a success code, copies event battles, presents, results and gold into the shared
 * arcana battle container.
 */
using UnityEngine;

using System;

using LitJson;

using Academy;
using Academy.GameData;


using API;

namespace API
{
	public class SkillItemData : BaseAPIRequest
	{
		public int	id;
		public int	use;
	}

	public class BattleEndRequest : BaseAPIRequest
	{
		public int id;
		public int type;
		public int arcanaId;
		public int damage;
		public int winFlag;
		public int escapedFlag;
		public int endFlag;
		public int predictId;
		public int bigArcanaBattleId;
		public string token;

		public System.Collections.Generic.List<SkillItemData>	skillItemData = new System.Collections.Generic.List<SkillItemData>();
	}

	public class BattleEndAPI : APIBase<BattleEndRequest,BattleEnd>
	{
		public const string RequestPoint="battle/end";
		public BattleEndAPI(UnityEngine.MonoBehaviour in_mono):base(in_mono)
		{
			//APIパスを指定
			SetAPIPath(RequestPoint);

			//エラー通知指定
			error = OnError;

			//完了通知指定
			complete = OnComplete;
		}
		
		protected override byte[] GetRequestData()
		{
			// The mapping callback runs inside AES before encryption, so the object it builds is
			// what gets encrypted and sent.
			AES(
				p => {
					var tmpJson = new JsonData();
					tmpJson.SetJsonType( LitJson.JsonType.Object );

					// Example: type Free with predictId 0 is sent as Tutorial, and ArcanaDeck
					// always becomes Tutorial. post_data.type itself is changed, so the rewritten
					// value stays after the call.
					if(post_data.type >= 0)
					{
						Debug.Log((Academy.GameData.BattleType)post_data.type );
						if (post_data.type == (int)Academy.GameData.BattleType.ArcanaDeck) {
							post_data.type = (int)Academy.GameData.BattleType.Tutorial;
						}
						if(post_data.type == (int)Academy.GameData.BattleType.Free)
						{
							if(post_data.predictId == 0)
							{
								post_data.type = (int)Academy.GameData.BattleType.Tutorial;
							}
						}
						tmpJson["type"] = post_data.type;
						Debug.Log((Academy.GameData.BattleType)post_data.type );
					}
					// Fields set to -1 are left out. escapedFlag, predictId and bigArcanaBattleId
					// are sent only when above 0, and token only when non-empty; with every int at
					// 0, the object carries type, arcanaId, damage, id, winFlag and endFlag as 0.
					if(post_data.arcanaId >= 0){	tmpJson["arcanaId"] = post_data.arcanaId;}
					if(post_data.damage >= 0){	tmpJson["damage"] = post_data.damage;}
					if(post_data.id >= 0){	tmpJson["id"] = post_data.id;	}
					if(post_data.winFlag >= 0){	tmpJson["winFlag"] = post_data.winFlag;	}
					if(post_data.escapedFlag > 0){	tmpJson["escapedFlag"] = post_data.escapedFlag;	}
					if(post_data.endFlag >= 0){	tmpJson["endFlag"] = post_data.endFlag;	}
					if(post_data.predictId > 0){	tmpJson["predictId"] = post_data.predictId;	}
					if(post_data.bigArcanaBattleId > 0){	tmpJson["bigArcanaBattleId"] = post_data.bigArcanaBattleId;	}
					if(!String.IsNullOrEmpty(post_data.token)){	tmpJson["token"] = post_data.token;	}
					if(post_data.skillItemData != null) {
						string json = Academy.Common.JsonControl.ToJson (post_data.skillItemData);
						tmpJson["skillItemData"] = JsonMapper.ToObject(json);
					}
					// Replaces the serialized post_data under data with the filtered object.
					p["data"].SetJsonType( JsonType.Object );
					p["data"] = tmpJson;
				}
			);

			return form.data;
		}
		
		protected override void OnError( ErrorData in_error_data )
		{
			//エラー通知処理
			base.OnError( in_error_data );
		}

		protected override void OnComplete( byte[] in_response )
		{
			//エラーチェック+バージョンチェック+デシリアライズ
			base.OnComplete( in_response );

			var instance_battle	= AppGameData.temporary.arcana_battle_container;

			//オンラインの場合にデータを格納する
			{
				// A code the base OnComplete changed to IN_MAINTENANCE also fails this test, so
				// nothing is stored.
				if( data.code == (int)AcademyDefine.ERROR_CODE.SUCCESS )
				{
					//データ受信が可能になった
					instance_battle.battle_environment.is_get_result	= true;

					Academy.ArcanaBattle.ArcanaBattleController		controller	= (Academy.ArcanaBattle.ArcanaBattleController)GameSystem.scene_controller;
					if( data.giveaway != null )
					{
						if( !instance_battle.battle_environment.is_get_result )
						{
						}
					}
					if(data.eventBattle != null)
					{
						Debug.Log("decided successive battles!");
						instance_battle.event_battle	= data.eventBattle;
					}
					if(data.presentList != null)
					{
						Debug.Log("exist presentList!");
						instance_battle.event_present_list	= data.presentList;
					}


					//そしてAPIから帰ってきたときに情報が上書きされないようにする
					if(post_data.endFlag > 0)
					{
						// Only when endFlag > 0 is the result list cleared and refilled in reply
						// order, and the gold fields overwritten; for other replies the stored
						// results stay as they were.
						instance_battle.battle_environment.battle_end_data_list_.Clear();
						if( data.battleResult != null )
						{
							for(int index = 0; index < data.battleResult.Count; index++)
							{
								instance_battle.battle_environment.battle_end_data_list_.Add( data.battleResult[index] );
							}
						}

						instance_battle.battle_environment.return_gold	= data.returnGold;
						instance_battle.battle_environment.gold			= data.gold;
					}
				}
			}
		}
	}
}
