/*
 * Creates a new user at user/create. On a zero result code, it fills global game state from the
 * returned LoginUserData much as the login request does: login flags, saved config, parameters,
 * items, PP and its rate, arcana, degrees, fortune, the equipment cache and the avatar slots. Sex
 * and birthday are held in fields set through SetUserSexAndBirthday and go into the request only
 * when set. Avatar decoding is shared through LoginUserDataAPI.SetEquipmentsData, and the UUID is
 * saved once everything else is in place.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System;
using UnityEngine;
using Academy;
using Academy.CharacterAvatar;

#pragma warning disable 0414
#pragma warning disable 0219
#pragma warning disable 0169
#pragma warning disable 0108
namespace API
{
    /// <summary>
    /// 新ユーザー登録用クラス
    /// </summary>
    public class NewUserCreateAPI : APIBase<NewUserCreateAPI.PostData, LoginUserData>
    {
        public const string RequestPoint = "user/create";

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="in_mono">通信処理を行うためのMonoBehaviour</param>
        /// <returns>インスタンス</returns>
        public NewUserCreateAPI( MonoBehaviour in_mono ) : base( in_mono )
        {
            userBirthday = string.Empty;
            SetAPIPath( RequestPoint );
            error = OnError;
            // OnError here is an empty override, so errors bypass the base class handling.
            complete = OnComplete;
        }

        public class PostData : BaseAPIRequest
        {
            public string name;
            public string charaMakeData;
        }

        /// <summary>
        /// A sex of 0 and an empty birthday both mean not supplied, and GetRequestData then leaves
        /// the matching key out.
        /// </summary>
        private int userSex = 0;
        private string userBirthday = string.Empty;

        /// <summary>
        /// Must be called before the request body is built for these values to be sent.
        /// </summary>
        public void SetUserSexAndBirthday(int in_sex, string in_birthday)
        {
            this.userSex = in_sex;
            this.userBirthday = in_birthday;
        }

        protected override byte[] GetRequestData()
        {
            // Always adds nativeSessionId, and adds userSex and userBirthday only when they differ
            // from their unset values. A sex of 2 with an empty birthday sends just userSex.
            AES( ( p ) =>
                {
                    p[ "nativeSessionId" ] = ( JsonData ) GameConfig.NativeSessionId;
                    if( userSex != 0 ) p[ "userSex" ] = ( JsonData ) userSex;
                    if( userBirthday != string.Empty ) p[ "userBirthday" ] = ( JsonData ) userBirthday;
                } );
            return form.data;
        }

        protected override void OnComplete( byte[] in_response )
        {
            base.OnComplete( in_response );
            // A non-zero code returns before the tracking event or any state change.
            if( data.code != 0 )
            {
                return;
            }

            // Reports a fixed event id through the tracking call, reached only after a successful
            // creation.
            Partytrack.sendEvent(44248);

            // Logs the session in and persists the user id and friend code, as after a normal
            // login.
            GameSystem.instance.is_login = true;
            GameConfig.SetUserID( data.user_info.userId.ToString() );
            GameConfig.SetFrendCode( data.user_info.friendId );
            GameConfig.SaveGameData();

            AppGameData.temporary.login_flag = true;

            // user_data
            GameSystem.user.parameter.user_name = data.user_info.name;
            GameSystem.user.fix_data.name = data.user_info.name;
            GameSystem.user.parameter.user_id = ( int ) data.user_info.userId;
            GameSystem.user.parameter.sex = data.user_info.sex;
            GameSystem.user.parameter.class_name = data.user_info.className;
            GameSystem.user.parameter.level = ( int ) data.user_info.level;
            GameSystem.user.parameter.pp = ( int ) data.user_info.pp;
            GameSystem.user.parameter.friendId = data.user_info.friendId;
            GameSystem.user.parameter.max_pp = ( int ) data.user_info.maxPp;
            GameSystem.user.item_data.amethyst = ( int ) data.user_info.amethyst;
            GameSystem.user.item_data.money = ( int ) data.user_info.gold;
            // Items with ids 1 and 2 are read from their first match. Ids 3 and 4 are written only
            // when present, and id 5 is not read by this handler.
            var myitem = data.user_info.myItemList.Where( da => da.itemId == 1 ).ToList();
            GameSystem.user.item_data.ticket = ( int ) myitem[ 0 ].quantity;
            myitem = data.user_info.myItemList.Where( da => da.itemId == 2 ).ToList();
            GameSystem.user.item_data.summon_ticket = ( int ) myitem[ 0 ].quantity;
            myitem = data.user_info.myItemList.Where( da => da.itemId == 3 ).ToList();
            if( myitem.Count != 0 )
            {
                GameSystem.user.item_data.moon_shard = ( int ) myitem[ 0 ].quantity;
            }
            myitem = data.user_info.myItemList.Where( da => da.itemId == 4 ).ToList();
            if( myitem.Count != 0 )
            {
                GameSystem.user.item_data.event_battle_ticket = ( int ) myitem[ 0 ].quantity;
            }
            // exp is converted with the level through GetTotalExp, and next_exp comes from the
            // level alone.
            GameSystem.user.parameter.exp = UserDataManager.GetTotalExp((int)data.user_info.exp, (int)data.user_info.level);
            GameSystem.user.parameter.next_exp = UserDataManager.GetNextExp((int)data.user_info.level);
            GameSystem.header.ApiPpDataSet( ( int ) data.user_info.pp, ( int ) data.user_info.ppRecoveryTime, ( int ) data.user_info.onePpRecoveryTime );
            GameSystem.user.parameter.hair_id = data.user_info.hairId;
            GameSystem.user.parameter.face_id = data.user_info.faceId;
            AppGameData.temporary.ranking_log_data = data.user_ranking_log;
            AppGameData.temporary.login_date_ = data.date;
            // Called once the parameter fields above have been filled.
            UserDataManager.ParameterUpdate();

            GameSystem.user.banner_info = data.banner_info;
            GameSystem.user.personal_info = data.personal_info;
            GameSystem.user.launcher_info = data.launcher_info;

            GameSystem.user.is_first_login = data.firstLoginFlag;

            // user_arcana
            foreach (var userArcana in data.user_arcana)
            {
                GameSystem.arcana_manager.SetUserArcanaData((int)userArcana.arcanaId,
                    (int)userArcana.exp, (int)userArcana.evp, userArcana.isNew, userArcana.isEvolve,
                    userArcana.dispRank, userArcana.allDispRank
                );
            }

            AppGameData.temporary.pp_recovery = data.user_info.ppRecovery;

            // Hand-parsed the same way as in the login handler. For "1.05", the integer part is 1,
            // one leading zero is stripped from "05", 5 scales to 0.5, and one more division for
            // the stripped zero gives 1.05.
            string[] pp_recovery_cut = data.user_info.ppRecoveryRate.Split('.');
            AppGameData.temporary.pp_recovery_rate = int.Parse(pp_recovery_cut[0]);
            if (1 < pp_recovery_cut.Length)
            {
                bool zero_flag = true;
                int get_keta = 0;
                do
                {
                    zero_flag = 1 < pp_recovery_cut[1].Length && pp_recovery_cut[1][0] == '0';
                    if (zero_flag == true)
                    {
                        pp_recovery_cut[1] = pp_recovery_cut[1].Substring(1);
                        ++get_keta;
                    }
                } while (zero_flag);
                float decimals_point_value = int.Parse(pp_recovery_cut[1]);
                while (1.0f <= decimals_point_value)
                {
                    decimals_point_value /= 10.0f;
                }
                while (0 < get_keta)
                {
                    decimals_point_value /= 10.0f;
                    --get_keta;
                }
                AppGameData.temporary.pp_recovery_rate += decimals_point_value;
            }

            // 大アルカナ
            {
                // Rebuilt as 22 placeholders with arcanaId -1 and isNew 0 before each server entry
                // is passed to SetMajoArcanaData; a null list leaves only placeholders.
                AppGameData.temporary.major_arcana_list.Clear();

                BigArcanaData tmpBigArcanaData = new BigArcanaData();
                tmpBigArcanaData.arcanaId = -1;
                tmpBigArcanaData.isNew = 0;
                for (int i = 0; i < 22; i++)
                {
                    AppGameData.temporary.major_arcana_list.Add(tmpBigArcanaData);
                }
                if (data.user_big_arcana != null)
                {
                    for (int ii = 0; ii < data.user_big_arcana.Count; ++ii)
                    {
                        GameSystem.arcana_manager.SetMajoArcanaData(data.user_big_arcana[ii]);
                    }
                }
            }

            // Reset to 22 entries of -1, none of which this response fills.
            AppGameData.temporary.sp_major_arcana_list.Clear();
            for (int i = 0; i < 22; i++)
            {
                AppGameData.temporary.sp_major_arcana_list.Add(-1);
            }

            // 学位
            {
                // page and sort arrive 1-based and are stored 0-based, so sort 1 becomes sort_id
                // 0.
                AppGameData.temporary.degree_list.Clear();
                for (int i = 0; i < data.user_info.degreeList.Count; ++i)
                {
                    Academy.GameData.DegreeData tmpDegreeData = new Academy.GameData.DegreeData();
                    tmpDegreeData.id = (int)data.user_info.degreeList[i].degreeId;
                    tmpDegreeData.name = data.user_info.degreeList[i].degreeName;
                    tmpDegreeData.consonant_id = data.user_info.degreeList[i].page - 1;
                    tmpDegreeData.sort_id = data.user_info.degreeList[i].sort - 1;
                    tmpDegreeData.explanation = data.user_info.degreeList[i].explanation;
                    AppGameData.temporary.degree_list.Add(tmpDegreeData);
                }
            }

            // main_degree is not cleared first in this handler, so it changes only when a degree
            // with slot id 1 arrives. Every slot is reset to -1, and each degree then writes to
            // index id - 1.
            for (int i = 0; i < GameSystem.user.parameter.degree_list.degree_id.Count; ++i)
                GameSystem.user.parameter.degree_list.degree_id[i] = -1;
            if (data.user_info.degree != null)
            {
                for (int i = 0; i < data.user_info.degree.Count; ++i)
                {
                    if (data.user_info.degree[i].id == 1)
                    {
                        GameSystem.user.parameter.main_degree = (int)data.user_info.degree[i].degreeId;
                    }
                    GameSystem.user.parameter.degree_list.degree_id[data.user_info.degree[i].id - 1] = (int)data.user_info.degree[i].degreeId;
                }
            }
            // Refreshes the header's degree display after the slots are set.
            GameSystem.header.SetDegree();

            // 今日の運勢
            if (data.today_fortune == null)
            {
                Debug.Log("not today_fortune data");
            }
            else
            {
                // 運勢データ
                Academy.GameData.DailyFortuneData tmpDailyFortuneData = new Academy.GameData.DailyFortuneData();

                // Fills a fresh DailyFortuneData; a null today_fortune keeps the previous value.
                tmpDailyFortuneData.id = (int)data.today_fortune.id;
                tmpDailyFortuneData.number = data.today_fortune.number;
                tmpDailyFortuneData.arcanaName = data.today_fortune.arcanaName;
                tmpDailyFortuneData.position = (int)data.today_fortune.position;
                tmpDailyFortuneData.keyword = data.today_fortune.keyword;
                tmpDailyFortuneData.detail = data.today_fortune.detail;
                tmpDailyFortuneData.rewardRank = (int)data.today_fortune.rewardRank;
                tmpDailyFortuneData.poComment = data.today_fortune.poComment;

                AppGameData.temporary.daily_fortune = tmpDailyFortuneData;
            }

            // リストにして装備キャッシュ
            AppGameData.temporary.equipment_data_list = new List<Academy.Equipment.EquipmentData>();
            // Ids shorter than 8 digits are skipped. The rest split into sex, category, id and
            // color digits, so 12300104 gives sex 1, category 23, id 1 and color 4.
            foreach (EquipListsData da in data.user_info.myEquipLists)
            {
                string equip_id = da.equipId.ToString();
                if (equip_id.Length < 8)
                {
                    continue;
                }
                Academy.Equipment.EquipmentData equip_data = new Academy.Equipment.EquipmentData();
                equip_data.name = da.name;
                equip_data.equip_id = da.equipId;
                equip_data.sex = int.Parse(equip_id[0].ToString());
                equip_data.category = int.Parse(equip_id[1].ToString() + equip_id[2].ToString());
                equip_data.id = int.Parse(equip_id[3].ToString() + equip_id[4].ToString() + equip_id[5].ToString());
                equip_data.color = int.Parse(equip_id[6].ToString() + equip_id[7].ToString());
                equip_data.agi = da.agility;
                equip_data.mp = da.mp;
                equip_data.growth_type = da.growthType;
                equip_data.skill = da.barrierBreak;
                equip_data.description = da.description;
                equip_data.level = da.level;
                equip_data.protection = da.godPower;
                equip_data.propecy = da.predictionPower;
                AppGameData.temporary.equipment_data_list.Add(equip_data);
            }

            // Reuses the login handler's avatar decoding so both flows fill the slots the same
            // way.
            LoginUserDataAPI.SetEquipmentsData(data);

            GameSystem.user.avatar.class_color = data.user_info.colorId;

            GameSystem.launcher.CreateLauncherInformationMap( data.launcher_info );

            // Saves the UUID after the user id and the rest of the state have been stored.
            GameConfig.SaveUUID();

            GameSystem.user.user_info.eventSpRecovaryRest = data.eventPrintCount;
        }

        /// <summary>
        /// エラー の処理
        /// </summary>
        protected override void OnError( ErrorData in_error_data )
        {
        }
    }
}
