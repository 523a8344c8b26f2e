/*
 * Requests the logged-in user's data from the login/user endpoint. On a zero result code, it
 * spreads the response across global game state: login flags and saved config, user parameters and
 * items, PP and its recovery rate, arcana, degrees, the daily fortune, the equipment cache and the
 * avatar slots. The constructor sets the path and hooks this class's handlers into the base
 * callbacks, and GetRequestData builds the body with the native session id. OnComplete depends on
 * base.OnComplete having filled data first. SetEquipmentsData and SetEquipmentPartData are public
 * statics so the new-user flow can reuse the same avatar decoding.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System;
using UnityEngine;
using Academy;
using Academy.Equipment;
using Academy.CharacterAvatar;

#pragma warning disable 0414
#pragma warning disable 0219
#pragma warning disable 0169
#pragma warning disable 0108
namespace API
{
    /// <summary>
    /// ログインユーザーデータ取得用クラス
    /// </summary>
    public class LoginUserDataAPI : APIBase<LoginUserDataAPI.PostParam, LoginUserData>
    {
        /// <summary>
        /// Relative endpoint path handed to SetAPIPath in the constructor.
        /// </summary>
        public const string RequestPoint = "login/user";

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="in_mono">通信処理を行うためのMonoBehaviour</param>
        /// <returns>インスタンス</returns>
        public LoginUserDataAPI( MonoBehaviour in_mono ) : base( in_mono )
        {
            SetAPIPath( RequestPoint );

            // Points the base class's complete and error callbacks at the overrides in this class.
            complete = OnComplete;
            error = OnError;
        }

        public class PostParam : BaseAPIRequest
        {
        }

        protected override byte[] GetRequestData()
        {
            // The callback given to AES writes GameConfig.NativeSessionId into the parameter
            // object p under nativeSessionId. The body returned is whatever form.data holds once
            // AES has run.
            AES( ( p ) =>
                {
                    p[ "nativeSessionId" ] = ( JsonData ) GameConfig.NativeSessionId;
                } );
            return form.data;
        }

        protected override void OnComplete( byte[] in_response )
        {
            // base.OnComplete parses the reply into data. Any non-zero code returns here before a
            // single piece of game state is changed.
            base.OnComplete( in_response );
            if( data.code != 0 )
            {
                return;
            }

            // Marks the session as logged in and persists the user id and friend code to the saved
            // config before the in-memory user is filled.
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
            GameSystem.user.parameter.max_pp = ( int ) data.user_info.maxPp;
            GameSystem.user.parameter.friendId = data.user_info.friendId;
            GameSystem.user.item_data.amethyst = ( int ) data.user_info.amethyst;
            GameSystem.user.item_data.money = ( int ) data.user_info.gold;
            // Items are looked up by itemId in myItemList. Ids 1 and 2 are read from their first
            // match directly. Ids 3 to 5 are guarded, so their current values stay untouched when
            // the server sends no matching entry.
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
            myitem = data.user_info.myItemList.Where( da => da.itemId == 5 ).ToList();
            if( myitem.Count != 0 )
            {
                GameSystem.user.item_data.event_queen_contest_ticket = ( int ) myitem[ 0 ].quantity;
            }
            // exp is converted by GetTotalExp using both the raw exp and the level, while next_exp
            // is derived from the level alone.
            GameSystem.user.parameter.exp = UserDataManager.GetTotalExp((int)data.user_info.exp, (int)data.user_info.level);
            GameSystem.user.parameter.next_exp = UserDataManager.GetNextExp((int)data.user_info.level);
            // Hands the current PP and both recovery timers to the header.
            GameSystem.header.ApiPpDataSet( ( int ) data.user_info.pp, ( int ) data.user_info.ppRecoveryTime, ( int ) data.user_info.onePpRecoveryTime );
            // Cleared to -1 here; the degree loop further down sets it again only when a degree
            // occupies slot id 1.
            GameSystem.user.parameter.main_degree = -1;
            GameSystem.user.parameter.hair_id = data.user_info.hairId;
            GameSystem.user.parameter.face_id = data.user_info.faceId;
            AppGameData.temporary.ranking_log_data = data.user_ranking_log;
            AppGameData.temporary.login_date_ = data.date;
            GameSystem.user.personal_info = data.personal_info;
            GameSystem.user.banner_info = data.banner_info;
            GameSystem.user.launcher_info = data.launcher_info;

            // Called once the basic parameter and item fields above have been filled.
            UserDataManager.ParameterUpdate();

            AppGameData.temporary.pp_recovery = data.user_info.ppRecovery;

            // ppRecoveryRate arrives as a decimal string and is parsed by hand: the integer part
            // is stored first and the fraction is added below.
            string[] pp_recovery_cut = data.user_info.ppRecoveryRate.Split( '.' );
            AppGameData.temporary.pp_recovery_rate = int.Parse( pp_recovery_cut[ 0 ] );
            
            GameSystem.user.is_first_login = data.firstLoginFlag;
            // Leading zeros of the fraction are stripped and counted in get_keta, always leaving
            // at least one digit for int.Parse. The remaining digits are scaled below 1 and then
            // divided by ten once per stripped zero. For "1.05", "05" becomes "5" with get_keta 1,
            // and 5 scales to 0.5 then 0.05, giving 1.05. For "1.25", 25 becomes 0.25. For "1.00",
            // "0" remains and adds nothing.
            if( 1 < pp_recovery_cut.Length )
            {
                bool zero_flag = true;
                int get_keta = 0;
                do
                {
                    zero_flag = 1 < pp_recovery_cut[ 1 ].Length && pp_recovery_cut[ 1 ][ 0 ] == '0';
                    if( zero_flag == true )
                    {
                        pp_recovery_cut[ 1 ] = pp_recovery_cut[ 1 ].Substring( 1 );
                        ++get_keta;
                    }
                } while( zero_flag );
                float decimals_point_value = int.Parse( pp_recovery_cut[ 1 ] );
                while( 1.0f <= decimals_point_value )
                {
                    decimals_point_value /= 10.0f;
                }
                while( 0 < get_keta )
                {
                    decimals_point_value /= 10.0f;
                    --get_keta;
                }
                AppGameData.temporary.pp_recovery_rate += decimals_point_value;
            }

            Debug.Log( "pp recovery rate: " + AppGameData.temporary.pp_recovery_rate );

            // user_arcana
            foreach (var userArcana in data.user_arcana)
            {
                // Registers each owned arcana with the arcana manager, including its new and
                // evolve flags and both display ranks.
                GameSystem.arcana_manager.SetUserArcanaData((int)userArcana.arcanaId,
                    (int)userArcana.exp, (int)userArcana.evp, userArcana.isNew, userArcana.isEvolve,
                    userArcana.dispRank, userArcana.allDispRank
                );
            }

            {
                // Rebuilt as 22 placeholder entries with arcanaId -1 and isNew 0, then
                // SetMajoArcanaData is given each server entry in turn. A null user_big_arcana
                // leaves all 22 as placeholders.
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
                    for( int ii = 0; ii < data.user_big_arcana.Count; ++ii )
                    {
                        GameSystem.arcana_manager.SetMajoArcanaData( data.user_big_arcana[ ii ] );
                    }
                }
            }

            // Reset to 22 entries of -1; nothing in this response fills them.
            AppGameData.temporary.sp_major_arcana_list.Clear();
            for (int i = 0; i < 22; i++)
            {
                AppGameData.temporary.sp_major_arcana_list.Add(-1);
            }

            {
                // Rebuilds the degree catalogue. page and sort arrive 1-based and are stored
                // 0-based, so page 1 becomes consonant_id 0.
                AppGameData.temporary.degree_list.Clear();
                for( int i = 0; i < data.user_info.degreeList.Count; ++i )
                {
                    Academy.GameData.DegreeData tmpDegreeData = new Academy.GameData.DegreeData();
                    tmpDegreeData.id = ( int ) data.user_info.degreeList[ i ].degreeId;
                    tmpDegreeData.name = data.user_info.degreeList[ i ].degreeName;
                    tmpDegreeData.consonant_id = data.user_info.degreeList[ i ].page - 1;
                    tmpDegreeData.sort_id = data.user_info.degreeList[ i ].sort - 1;
                    tmpDegreeData.explanation = data.user_info.degreeList[ i ].explanation;
                    AppGameData.temporary.degree_list.Add( tmpDegreeData );
                }
            }

            // Every equipped degree slot is cleared to -1, then each server degree writes its
            // degreeId at index id - 1. A degree with id 3 lands in slot 2, and a degree with id 1
            // also becomes main_degree.
            for( int i = 0; i < GameSystem.user.parameter.degree_list.degree_id.Count; ++i )
                GameSystem.user.parameter.degree_list.degree_id[ i ] = -1;
            if( data.user_info.degree != null )
            {
                for( int i = 0; i < data.user_info.degree.Count; ++i )
                {
                    if( data.user_info.degree[ i ].id == 1 )
                    {
                        GameSystem.user.parameter.main_degree = ( int ) data.user_info.degree[ i ].degreeId;
                    }
                    GameSystem.user.parameter.degree_list.degree_id[ data.user_info.degree[ i ].id - 1 ] = ( int ) data.user_info.degree[ i ].degreeId;
                }
            }
            // Refreshes the header's degree display once the slots are settled.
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

                // Copies the fortune into a fresh DailyFortuneData. When today_fortune is null,
                // the previous daily_fortune is left as it was.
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
            AppGameData.temporary.equipment_data_list = new List<EquipmentData>();
            // Rebuilds the equipment cache from myEquipLists, skipping any equipId shorter than 8
            // digits. Digit 0 gives the sex, digits 1-2 the category, digits 3-5 the id and digits
            // 6-7 the color. For example, 12300104 gives sex 1, category 23, id 1 and color 4.
            foreach( EquipListsData da in data.user_info.myEquipLists )
            {
                string equip_id = da.equipId.ToString();
                if( equip_id.Length < 8 )
                {
                    continue;
                }
                EquipmentData equip_data = new EquipmentData();
                equip_data.name = da.name;
                equip_data.equip_id = da.equipId;
                equip_data.sex = int.Parse( equip_id[ 0 ].ToString() );
                equip_data.category = int.Parse( equip_id[ 1 ].ToString() + equip_id[ 2 ].ToString() );
                equip_data.id = int.Parse( equip_id[ 3 ].ToString() + equip_id[ 4 ].ToString() + equip_id[ 5 ].ToString() );
                equip_data.color = int.Parse( equip_id[ 6 ].ToString() + equip_id[ 7 ].ToString() );
                equip_data.agi = da.agility;
                equip_data.mp = da.mp;
                equip_data.growth_type = da.growthType;
                // The response fields barrierBreak, godPower and predictionPower map onto skill,
                // protection and propecy.
                equip_data.skill = da.barrierBreak;
                equip_data.description = da.description;
                equip_data.level = da.level;
                equip_data.protection = da.godPower;
                equip_data.propecy = da.predictionPower;
                AppGameData.temporary.equipment_data_list.Add( equip_data );
            }

            // Decodes the worn equipment into avatar slots after the cache is built.
            SetEquipmentsData(data);
            GameSystem.user.avatar.class_color = data.user_info.colorId;

            // Builds the launcher map from the same launcher_info stored on the user above.
            GameSystem.launcher.CreateLauncherInformationMap( data.launcher_info );

            GameSystem.user.user_info.eventSpRecovaryRest = data.eventPrintCount;
        }

        /// <summary>
        /// エラー の処理
        /// </summary>
        protected override void OnError( ErrorData in_error_data )
        {
            // Defers entirely to the base class error handling.
            base.OnError( in_error_data );
        }

        /// <summary>
        /// 装備データをセットする.
        /// </summary>
        /// <param name="data">ユーザーデータ情報.</param>
        public static void SetEquipmentsData(LoginUserData data)
        {
            // A missing response or user_info leaves every avatar slot as it was.
            if (data == null ||
                data.user_info == null)
            {
                return;
            }

            // 一旦何も装備していない状態にする.
            int[] avatarCategorys = new int[] { 10, 5, 7, 6, 8, 11, 12, 13 };

            // Resets categories 10, 5, 7, 6, 8, 11, 12 and 13 to unequipped (avatar_id -1, color
            // 0), so a part absent from the response stays empty. Categories 9, 2 and 3 are not in
            // this list and keep earlier values unless the response sends those parts.
            foreach (int avatarCategory in avatarCategorys)
            {
                var avatar = Academy.GameSystem.user.avatar.avatars[avatarCategory];

                avatar.avatar_category_id = avatarCategory;
                avatar.avatar_color_id = 0;
                avatar.avatar_id = -1;
            }

            // 杖
            SetEquipmentPartData(data.user_info.equipment.wand, 10);

            // 帽子
            SetEquipmentPartData(data.user_info.equipment.hat, 9);
            
            // トップス
            SetEquipmentPartData(data.user_info.equipment.wear, 5);

            // 上着
            SetEquipmentPartData(data.user_info.equipment.overcoat, 6);

            // 靴
            SetEquipmentPartData(data.user_info.equipment.shoes, 8);

            // アクセサリ
            SetEquipmentPartData(data.user_info.equipment.accessory, 11);

            // 髪.
            SetEquipmentPartData(data.user_info.equipment.hair, 2);

            // 顔.
            SetEquipmentPartData(data.user_info.equipment.face, 3);

            // マスコット右.
            SetEquipmentPartData(data.user_info.equipment.mascotR, 12);

            // マスコット左.
            SetEquipmentPartData(data.user_info.equipment.mascotL, 13);

            // マフラーが有効.
            Academy.GameSystem.user.avatar.muffler = data.user_info.mufflerFlag == 1;

            // With the muffler flag set, slot 7 takes the class colorId as its avatar_id.
            // Otherwise slot 7 stays at the -1 left by the reset loop.
            if(Academy.GameSystem.user.avatar.muffler)
            {
                var muffler = Academy.GameSystem.user.avatar.avatars[7];

                muffler.avatar_category_id = 7;
                muffler.avatar_id = data.user_info.colorId;
                muffler.avatar_color_id = 0;
            }
        }

        /// <summary>
        /// Writes one equipped part into the avatar slot named by its category; a null part is
        /// ignored, and an equipId under 8 digits is logged and ignored. For a non-mascot part,
        /// 11200305 goes to slot 12 with avatar_id 3 and color 5. A mascot part goes to the slot
        /// passed in, whatever its digits say.
        /// </summary>
        public static void SetEquipmentPartData(UserInformation.EquipmentPartData part_data, int equip_category)
        {
            if (part_data == null)
            {
                return;
            }
            
            string tmpE = part_data.equipId.ToString();
            if (tmpE.Length < 8)
            {
                Debug.LogWarning(string.Format("Invalid equip id({0}).", tmpE));
                return;
            }

            // 入手先の値とは異なるカテゴリーIDが渡される可能性があるので先に取得しておく.
            int tmpCategory = AvatarUtil.IsMascotCategory(equip_category)
                ? equip_category // マスコットは入手先の値を優先.
                : int.Parse(tmpE[1].ToString() + tmpE[2].ToString()); // マスコット以外は装備IDから取得.

            var tmpA = Academy.GameSystem.user.avatar.avatars[tmpCategory];
            tmpA.avatar_category_id = tmpCategory;
            tmpA.avatar_id = int.Parse(tmpE[3].ToString() + tmpE[4].ToString() + tmpE[5].ToString());
            tmpA.avatar_color_id = int.Parse(tmpE[6].ToString() + tmpE[7].ToString());
        }
    }
}
