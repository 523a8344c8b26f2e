using API;
using Academy;
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;


namespace API
{
    /// <summary>
    /// フレンド情報取得
    /// </summary>
    [Serializable]
    public class FriendInformationData : BaseAPIResponse
    {
        /// <summary> フレンドリスト </summary>
        public List<FriendListData> friendList;

        /// <summary> フレンド申請中リスト </summary>
        public List<FriendListData> requestList;

        /// <summary> 申請に対する回答待ちのリスト </summary>
        public List<FriendListData> approvalWaitList;

        /// <summary> フレンド人数 </summary>
        public uint friendCnt;
   
        /// <summary> 最大フレンド人数 </summary>
        public uint maxFriendCnt;

        /// <summary> フレンドのリスト </summary>
        public class FriendListData
        {
            /// <summary> 名前 </summary>
            public string name;

            /// <summary> レベル </summary>
            public uint level;

            /// <summary> 最終ログイン日時 </summary>
            public uint lastLoginDate;

            /// <summary> フレンド登録日時 </summary>
            public uint friendRegistDate;

            /// <summary> フレンドID </summary>
            public string friendId;  // なぜかstringなのでstring

            /// <summary> フレンド情報ユーザー情報 </summary>
            public FriendInfoDate friendInfo;

            /// <summary> キャラ作成データ </summary>
            public CharacterMakeData charaMakeData;

            /// <summary> 装備データ </summary>
            public EquipmentData equipment;

            /// <summary> フレンド情報ユーザー情報 </summary>
            public class FriendInfoDate
            {
                /// <summary> ユーザーID </summary>
                public uint userId                = 0;
                /// <summary> 称号名 </summary>             
                public string degreeName;
                /// <summary> 貢献度 </summary>             
                public uint contribution          = 0;
                /// <summary> 獲得P </summary>              
                public uint point                 = 0;
                /// <summary> 的中回数 </summary>
                public uint hittimes              = 0;
                /// <summary> トータル予言読んだ回数 </summary>
                public uint totalPrediction       = 0;
            }

            /// <summary> 装備データ </summary>
            public class EquipmentData
            {
                /// <summary> 杖 </summary>
                public uint caneId = 0;
                /// <summary> ハット </summary>
                public uint hatId = 0;
                /// <summary> 服 </summary>
                public uint clothesId = 0;
                /// <summary> ケープ </summary>
                public uint cloakId = 0;
                /// <summary> 靴 </summary>
                public uint shoesId = 0;
                /// <summary> アクセサリー </summary>
                public uint accessoryId = 0;
            }
        }
    }

    /// <summary>
    /// フレンド検索
    /// </summary>
    [Serializable]
    public class FriendSearchData : BaseAPIResponse
    {
        /// <summary> ユーザー名 </summary>
        public string name;

        /// <summary> レベル </summary>
        public uint level                          = 0;

        /// <summary> 最終ログイン日時 </summary>
        public string lastLoginDate;

        /// <summary> フレンドID </summary>
        public string friendId;

        /// <summary> ユーザー情報 </summary>
        public FriendInfoData friendInfo;

        /// <summary> キャラ作成データ </summary>
        public CharacterMakeData charaMakeData;

        /// <summary> ユーザーデータ </summary>
        public class FriendInfoData
        {
            /// <summary> ユーザーID </summary>
            public uint userId                    = 0;
            /// <summary> 自己紹介 </summary>
            public string introduction;
            /// <summary> PP </summary>
            public uint pp                        = 0;
            /// <summary> 称号名 </summary>
            public string degreeName;
            /// <summary> 的中回数 </summary>
            public uint hittimes              = 0;
            /// <summary> total予言を読んだ回数（全体の予言読んだ回数）  /// </summary>
            public uint totalPrediction       = 0;
            /// <summary> 星座　ID</summary>
            public uint constellationId;
        }
    }

    /// <summary> キャラ作成データ </summary>
    public class CharacterMakeData
    {
        /// <summary> 性別 </summary>
        public uint sex                    = 0;
        /// <summary> 頭 </summary>
        public uint headId                 = 0;
        /// <summary> 髪 </summary>
        public uint hairId                 = 0;
        /// <summary> 髪色 </summary>
        public uint hairColorId            = 0;
        /// <summary> 顔 </summary>
        public uint faceId                 = 0;
        /// <summary> 目 </summary>
        public uint eyeId                  = 0;
    }

/// <summary>
/// ランキング情報取得
/// </summary>
[Serializable]
public class RecodeRankingData : BaseAPIResponse
{
    /// <summary> 情報更新時間 </summary>
    public string    summaryTime;
    /// <summary> ランキング情報 </summary>
    public List<RecodeData> ranks;

    /// <summary> ランキングの情報 </summary>
    public class RecodeData
    {
        /// <summary> ユーザーのID </summary>
        public int      userId;
        /// <summary> ランキングへのID </summary>
        public int      id;
        /// <summary> ユーザー名 </summary>
        public string   userName;
        /// <summary> レベル </summary>
        public int      level;
        /// <summary> ランキング </summary>
        public int      ranking;
        /// <summary> ランキングのIndex </summary>
        public int      rankingIndex;
        /// <summary> 平均 </summary>
        public double      hitaverage;
        /// <summary> ヒット回数 </summary>
        public int      hitCount;
        /// <summary> 自信の結果数 </summary>
        public int      confidenceHitCount;
        /// <summary> 自分は </summary>
        public bool     isMy;
        /// <summary> 友達は </summary>
        public bool     isFriend;
    }

}
/// <summary>
/// 自分のランキング情報取得
/// </summary>
[Serializable]
public class MyRecodeData : BaseAPIResponse
{
    /// <summary> ランキングのID </summary>
    public int      id;
    /// <summary> ユーザーのID </summary>
    public int      userId;
    /// <summary> ランキング </summary>
    public int      ranking;
    /// <summary> ランキングのインデックス </summary>
    public int      rankingIndex;
    /// <summary> 上位の位置とパーセント </summary>
    public double    upperPositionPercent;
    /// <summary> ヒットの数 </summary>
    public int      hitCount;
    /// <summary> 自信の結果数 </summary>
    public int      confidenceHitCount;
    /// <summary> 返答数 </summary>
    public int      answerCount;
    /// <summary> ユーザーのトータル </summary>
    public int      userTotal;
}
/// <summary>
/// ユーザーのアルカナデータ
/// </summary>
[Serializable]
public class ArcanaData
{
    /// <summary> アルカナのID </summary>
    public uint arcanaId = 0;
    /// <summary> アルカナ階層ID </summary>
    public uint rank = 0;
    /// <summary> レベル </summary>
    public uint level = 0;
    /// <summary> 経験値 </summary>
    public uint exp = 0;
    /// <summary> エクストラポイント </summary>
    public uint evp = 0;
    /// <summary> スートID </summary>
    public uint suitId = 0;
    /// <summary> 番号 </summary>
    public uint number = 0;
    /// <summary> 新着フラグ </summary>
    public uint newFlag = 0;
    /// <summary> 新規かの判定 </summary>
    public int isNew = 0;
    /// <summary> 進化可能かの判定 </summary>
    public int isEvolve = 0;
    /// <summary> 表示ランク </summary>
    public int dispRank = 0;
    /// <summary> 全ての表示ランク </summary>
    public string allDispRank;
}

/// <summary>
/// アルカナの能力を保存
/// </summary>
[Serializable]
public class UserArcanaData : ArcanaData
{
    /// <summary> 合成回数 </summary>
    public uint mixedCnt = 0;
    /// <summary> 進化フラグ </summary>
    public uint evolutionFlag = 0;
}

/// <summary>
/// 対戦アルカナの能力を保存
/// </summary>
[Serializable]
public class BattleArcana : ArcanaData
{
    /// <summary> 体力 </summary>
    public uint hp          = 0;
    /// <summary> 攻撃 </summary>
    public uint pow         = 0;
    /// <summary> 守備 </summary>
    public uint def         = 0;
    /// <summary> 容姿 </summary>
    public uint beauty      = 0;
    /// <summary> 素早さ </summary>
    public uint speed       = 0;

    /// <summary> 評価ポイント </summary>
    public uint evalPoint   = 0;
    /// <summary> 残り時間 </summary>
    public uint restTime    = 0;
    /// <summary> 休息フラグ </summary>
    public uint restFlag    = 0;
    /// <summary> 休息回復したか時間 </summary>
    public uint restRecoverTime = 0;

    /// <summary>
    /// This has no description here. The default of 0 applies when the reply lacks the key.
    /// </summary>
    public uint totalEval = 0;
    /// <summary>
    /// Like the other flags here, it is an unsigned int defaulting to 0, not a bool.
    /// </summary>
    public uint weekFlag = 0;
}

/// <summary>
/// メジャー対戦結果
/// </summary>
[Serializable]
public class MajorResultData
{
    /// <summary> 実際に加算された紫水晶 </summary>
    public uint amethyst = 0;
    /// <summary> 撃破した大アルカナHP値 </summary>
    public uint totalDamage = 0;
    /// <summary> 撃破に貢献した割合 </summary>
    public uint contributionRate = 0;
    /// <summary> 発見ポイント </summary>
    public uint discoveryPoint = 0;
    /// <summary> 撃破ポイント </summary>
    public uint subjugationPoint = 0;
    /// <summary> アクティブ対戦獲得ボーナス </summary>
    public uint activebattleBonus = 0;
}

/// <summary>
/// フレンド情報（対決システム選択フレンド側のリスト）
/// </summary>
public class BattleFriendData
{
    /// <summary> フレンドID </summary>
    public string friendId;
    /// <summary> フレンド名 </summary>
    public string name;
    /// <summary> 称号名 </summary>
    public string degree;
    /// <summary> レベル </summary>
    public int level            = 0;
    /// <summary> フレンドか </summary>
    public int connection       = 0;
    /// <summary> 性別 </summary>
    public int sex              = 0;
    /// <summary> iconURL </summary>
    public string iconSrc;
    
}
/// <summary>
/// ユーザー情報取得
/// </summary>
[Serializable]
public class UserInfoDataList : BaseAPIResponse
{
    /// <summary> アクティブバッジ </summary>
    public int battleBadge;
    /// <summary> フレンドバッジ </summary>
    public int friendBadge;
    /// <summary> ストーリーバッジ </summary>
    public int storyBadge;
    /// <summary> 新規占いメールバッジ </summary>
    public int newPredictionBadge;
    /// <summary> 結果照会バッジ </summary>
    public int answerWaitBadge;
    /// <summary> プレゼントボックスバッジ </summary>
    public int presentBadge;
    /// <summary> クラスバッジ </summary>
    public bool classBadge;
    /// <summary> banner更新時間 </summary>
    public int bannerSec;
    /// <summary> バナーのURL </summary>
    public List<string> BannerUrl;
    /// <summary> Entertainment </summary>
    public List<int> Entertainment;
    /// <summary> anime </summary>
    public List<int> anime;
    /// <summary> currentEvents </summary>
    public List<int> currentEvents;
    /// <summary> Hobby </summary>
    public List<int> hobby;
    /// <summary> Gourmet </summary>
    public List<int> gourmet;
    /// <summary> News </summary>
    public List<int> news;
    /// <summary> Non </summary>
    public List<int> non;
    /// <summary> Politics </summary>
    public List<int> politics;
    /// <summary> Sports </summary>
    public List<int> sport;
    /// <summary> 予言メールのトータル数 </summary>
    public int totalPrediction;
    /// <summary> 的中率 </summary>
    public double hitrate;
    /// <summary> 的中回数 </summary>
    public int hittimes;
    /// <summary> 連勝数 </summary>
    public int continuation;
    /// <summary> 討伐数 </summary>
    public int subdualtimes;
    /// <summary> 成功数 </summary>
    public int successtimes;
    /// <summary> 成功率 </summary>
    public double successHitRate;
    /// <summary> 全体の予言対戦数 </summary>
    public int totalBattle;
    /// <summary> 大アルカナゲット数 </summary>
    public int arcanaCaptureCnt;
    /// <summary> クラス順位 </summary>
    public int classRanking;
    /// <summary> 個人順位 </summary>
    public int privateRanking;
    /// <summary> クラスポイント </summary>
    public int classPoint;
    /// <summary> 個人ポイント </summary>
    public int privatePoint;
    /// <summary> クラス 最高順位 </summary>
    public int classMaxRanking;
    /// <summary> 個人 最高順位 </summary>
    public int maxRanking;
    /// <summary> 最高記録更新時の順位 </summary>
    public int bestRecordRanking;
    /// <summary> 最大倍率 </summary>
    public double bestHitMagnification;
    /// <summary> ログイン回数 </summary>
    public int loginCnt;
    /// <summary> Weekly情報 </summary>
    public WeeklyInfo weekly_info;
    /// <summary> 大アルカナ </summary>
    public BigArcanaData bigArcana;
    /// <summary> 大アルカナ見つかったフラグ </summary>
    public bool bigArcanaFound;
    /// <summary> 運営情報欄の内容 </summary>
    public string information;
    /// <summary> 月の欠片ガチャのガチャ回数 </summary>
    public int moonFragmentArtemisGacha;
    /// <summary> 紫水晶レアガチャのガチャ回数 </summary>
    public int amethystRareGacha;
    /// <summary> 贈り物ガチャの初回無料フラグ </summary>
    public int ticketNormalGacha;
    /// <summary> ショップバッジ </summary>
    public bool shopBadge;
    /// <summary> レアガチャの回数が一定を経過したとき赤表示 </summary>
    public int rareGachaCnt;

    /// <summary> weekly </summary>
    public class WeeklyInfo
    {
        /// <summary> 開始日 </summary>
        public string startDate;
        /// <summary> 終了日 </summary>
        public string endDate;
        /// <summary> hit </summary>
        public int hitrate;
        /// <summary> ヒット数 </summary>      
        public int successtimes;
        /// <summary> 記録 </summary>        
        public int nowRecord;
    }

    /// <summary> 大アルカナ </summary>
    public class BigArcanaData
    {
        /// <summary> 名前 </summary>
        public string name;
        /// <summary> ID </summary>
        public int id;
        /// <summary> HP </summary>
        public int hp;
        /// <summary> 討伐終了時間 </summary>
        public string appearTimeEnd;
    }
}

/// <summary>
/// パワージェム獲得
/// </summary>
[Serializable]
public class AddGoldData : BaseAPIResponse
{
    /// <summary> パワージェムこの時点のユーザーの保有量（クライアントへ加算数記録用） </summary>
    public int totalGold;
}

/// <summary>
/// 紫水晶獲得
/// </summary>
[Serializable]
public class AddAmethystData : BaseAPIResponse
{
    /// <summary> 紫水晶この時点のユーザーの保有量（クライアントへ加算数記録用） </summary>
    public int totalAmethyst;
}

/// <summary>
/// 紫水晶の取得数と詳細
/// </summary>
[Serializable]
public class GetAmethystData : BaseAPIResponse
{
    /// <summary> ユーザーの保有紫水晶量合計（無料＋有料分）</summary>
    public int hasAmethyst = 0;
    /// <summary> 有料アメジスト保有数 </summary>
    public int hasPaidAmethyst = 0;
    /// <summary> 無料アメジスト保有数 </summary>
    public int hasFreeAmethyst = 0;
    /// <summary> 紫水晶の詳細 </summary>
    public List<DepositData> deposit;

    /// <summary> 紫水晶の購入詳細 </summary>
    public class DepositData
    {
        /// <summary> 購入日 </summary>
        public DateTime date;
        /// <summary> 商品名 </summary>
        public string itemName;
        /// <summary> 値段 </summary>
        public uint yen                 = 0;
    }
}


/// <summary>
/// This uses the top-level FriendData, not the nested PredictionData.FriendData.
/// </summary>
[Serializable]
public class OldAnswerData : BaseAPIResponse
{
    /// <summary> 結果データ </summary>
    public List<OldAnswerDataList> prediction;
}

/// <summary>
/// answerId is a list of objects, each holding one id. It is not a plain int list.
/// </summary>
[Serializable]
public class OldAnswerDataList
{
    /// <summary> 回答データ </summary>
    public List<OldAnswerId> answerId;

    /// <summary> 回答リスト </summary>
    public List<OldAnswerList> answerList;

    /// <summary> フレンド情報 </summary>
    public List<FriendData> friend;

    /// <summary> アルカナ詳細文 </summary>
    public string detail;

    /// <summary> アルカナ名 </summary>
    public string head;

    /// <summary> ID </summary>
    public int id;

    /// <summary> JAN回答文 </summary>
    public string janAnswer;

    /// <summary> 未開封解答日付 </summary>
    public string openAnswerDate;

    /// <summary> 配信日 </summary>
    public int releaseDate;

    /// <summary> 予言種別 </summary>
    public int type;
    /// <summary> 回答完了フラグ </summary>
    public int userAnswerFlag;
    /// <summary> 予言の回答値 </summary>
    public int predictionPossibleCnt;
}

/// <summary>
/// Wrapper for a single id. It matches the reply's array of objects.
/// </summary>
[Serializable]
public class OldAnswerId
{
    /// <summary> ID </summary>
    public int id;
}

/// <summary>
/// ods and amountOds are doubles, so fractional odds survive parsing.
/// </summary>
[Serializable]
public class OldAnswerList
{
    /// <summary> 番号 </summary>
    public int id;

   /// <summary> 番号名 </summary>
    public string text;

    /// <summary> オッズ </summary>
    public double ods;

    /// <summary>パワージェム </summary>
    public int amount;

    /// <summary>パワージェムオッズ </summary>
    public double amountOds;
    /// <summary> 確信フラグ </summary>
    public int confidenceFlag;

    /// <summary> フリーライド番号 </summary>
    public int freeRideTo;
}

/// <summary>
/// 結果照会一覧
/// </summary>
[Serializable]
public class AnswerWaitData : BaseAPIResponse
{
    /// <summary> 占い配信リスト </summary>
    public List<AnswerWaitDataList> prediction;
}

/// <summary>
/// Parsed from the answerWaitList reply. The field names must match its keys, including
/// "answerlist".
/// </summary>
[Serializable]
public class AnswerWaitDataList
{
    /// <summary> 回答リスト </summary>
    public List<AnswerWait> answerlist;
    /// <summary> フレンドリスト </summary>
    public List<FriendData> friend;

    /// <summary> 敵データ </summary>
    public AnswerWaitEnemy enemy;

    /// <summary>
    /// Carries no description. It is left at 0 when the key is absent.
    /// </summary>
    public int arcanaId;
    /// <summary> アルカナ詳細文 </summary>
    public string detail;
    /// <summary> 解答締め切り日時 </summary>
    public string endDate;
    /// <summary> アルカナ名 </summary>
    public string head;
    /// <summary> ID </summary>
    public int id;
    /// <summary> JAN回答文 </summary>
    public string jan;
    /// <summary> 配信日 </summary>
    public int releaseDate;
    /// <summary> 予言回答フラグ 回答済みであれば1 </summary>
    public int predictFlag;
    /// <summary> アルカナ種別 </summary>
    public int type;
    /// <summary> 予言の回答値 </summary>
    public int predictionPossibleCnt;
}

/// <summary>
/// amount is an int while amountOds is a double, so the payout multiplier can be fractional.
/// </summary>
[Serializable]
public class AnswerWait
{
    /// <summary> ゴールド </summary>
    public int amount;
    /// <summary> ゴールドオッズ</summary>
    public double amountOds;
    /// <summary> 回答ID </summary>
    public int id;

    /// <summary>
    /// Carries no description. It defaults to 0 when missing.
    /// </summary>
    public int number;
    /// <summary> 回答名 </summary>
    public string text;
    /// <summary> 確信フラグ </summary>
    public int confidenceFlag;
    /// <summary> フリーライド番号 </summary>
    public int freeRideTo;
}

/// <summary>
/// This one type holds both the friend's summary fields and that friend's list of answers.
/// </summary>
[Serializable]
public class FriendData
{
    /// <summary> 友達の回答リスト </summary>
    public List<FriendAnswerData> friendAnswers;

    /// <summary> 友達が回答した比率 </summary>
    public double friendAllPercent;
    /// <summary> 編集部の予測比率 </summary>
    public double friendJanePercent;
    /// <summary> 回答数 </summary>
    public int friendAmount;
    /// <summary> 回答ID </summary>
    public int friendAnserId;
    /// <summary> 確信フラグ </summary>
    public int friendConfidentFlg;
    /// <summary> フレンドID </summary>
    public int friendId;
    /// <summary> フレンドレベル </summary>
    public int friendLevel;
    /// <summary> フレンド名 </summary>
    public string friendName;
    /// <summary> フレンドのアイコンのURL </summary>
    public string iconSrc;
}

/// <summary>
/// The field names keep the reply's own spelling, such as friendAnserId. Renaming them would stop
/// them from matching.
/// </summary>
[Serializable]
public class FriendAnswerData
{
    /// <summary> フリーライド番号 </summary>
    public int freeRideTo;
    /// <summary> 回答数 </summary>
    public int friendAmount;
    /// <summary> 回答ID </summary>
    public int friendAnserId;
    /// <summary> 確信フラグ </summary>
    public int friendConfidentFlg;
    /// <summary> フリーライド記録 </summary>
    public int friendFreeRidden;
}


/// <summary>
/// The enemy card is identified by suit, number and rank.
/// </summary>
[Serializable]
public class AnswerWaitEnemy
{
    /// <summary>
    /// Defaults to 0 if the key is missing.
    /// </summary>
    public int number;
    /// <summary> アルカナランク </summary>
    public int rank;
    /// <summary>
    /// Defaults to 0 if the key is missing.
    /// </summary>
    public int suit;
}
/// <summary>
/// プリント一覧／デイリー報酬獲得／未開封開放
/// </summary>
[Serializable]
public class DailyPrintDataList : BaseAPIResponse
{
    /// <summary> 日付 </summary>
    public string date;

    /// <summary> プリント一覧 </summary>
    public List<DailyPrintData> print;

    /// <summary> デイリー報酬獲得 </summary>
    public DailyRewardData reward;

    /// <summary> 未開封開放できるストーリー一覧 </summary>
    public List<DailyOpenStory> story;
}

/// <summary>
/// type separates daily (0), weekly (1) and medal (2) prints.
/// </summary>
[Serializable]
public class DailyPrintData
{
    /// <summary> プリントID </summary>
    public int id;

    /// <summary> チャレンジID </summary>
    public int challengeId;

    /// <summary> プリントの説明文 </summary>
    public string note;

    /// <summary> プリントの解説 </summary>
    public string detail;

    /// <summary> クリア条件量 </summary>
    public int achieved;

    /// <summary> 報酬の種類 </summary>
    public int rewardType;

    /// <summary> 報酬の数 </summary>
    public int rewardQuantity;

    /// <summary> プリント回収フラグ </summary>
    public int getRewardFlag;

    /// <summary> ストーリー開放フラグ </summary>
    public int openStoryFlag;

    /// <summary> メダルチャレンジリロールフラグ </summary>
    public int refillFlag;

    /// <summary> 0:デイリープリント, 1:ウィークリープリント, 2:メダルプリント </summary>
    public int type;

    /// <summary> 報酬追加値 </summary>
    public int rewardAddQuantity;

    /// <summary> 特別報酬配布日 </summary>
    public int specialPrintDay;
}

/// <summary>
/// These are totals after the reward was granted, not the amounts added.
/// </summary>
[Serializable]
public class DailyRewardData
{
    /// <summary> 紫水晶獲得数 </summary>
    public int totalAmethyst;

    /// <summary> パワージェム獲得数 </summary>
    public int totalGold;
}

/// <summary>
/// Pairs a chapter number with a story number.
/// </summary>
[Serializable]
public class DailyOpenStory
{
    /// <summary> ストーリの番号 </summary>
    public int chapter;

    /// <summary> プリントID </summary>
    public int story;
}


/// <summary>
/// プリント一括回収
/// </summary>
[Serializable]
public class PrintRecovery : BaseAPIResponse
{
    /// <summary> 保持紫水晶量合計 </summary>
    public int amethyst     = -1;

    /// <summary> 無料アメジスト保有数 </summary>
    public int freeAmethyst = -1;

    /// <summary> 回収したいプリント </summary>
    public List<DailyPrintData> print_info;
}

/// <summary>
/// ガチャ
/// </summary>
[Serializable]
public class AmethystData : BaseAPIResponse
{
    /// <summary> 紫水晶の量 </summary>
    public int amethyst       = -1;
    /// <summary> 無料アメジスト保有数 </summary>
    public int freeAmethyst = -1;
    /// <summary> パワージェムの量 </summary>
    public int gold          = -1;
}

/// <summary>
/// スキル購入の際の情報
/// </summary>
[Serializable]
public class SkillBuyData : BaseAPIResponse
{
    /// <summary> 紫水晶の量 </summary>
    public int amethyst       = -1;
    /// <summary> 無料アメジスト保有数 </summary>
    public int freeAmethyst = -1;
    /// <summary> パワージェムの量 </summary>
    public int gold          = -1;
    /// <summary> 値段 </summary>
    public int value = -1;

}

/// <summary>
/// ストーリー獲得報酬
/// </summary>
[Serializable]
public class Reward : ItemReward
{
    /// <summary> ストーリークリア報酬バッジ </summary>
    public int chapter;
    /// <summary> 報酬をもう一度受け取ったかフラグ </summary>
    public bool recompleted;
}


/// <summary>
/// 報酬
/// </summary>
[Serializable]
public class ItemReward
{
    /// <summary>ポイントの種類名 </summary>
    public int rewardType;
    /// <summary> 報酬タイプによって変わるIDが記載される </summary>
    public int rewardId;
    /// <summary>獲得できたポイント </summary>
    public int rewardQuantity;
    /// <summary>名前</summary>
    public string rewardName;

}
/// <summary>
/// ストーリー一覧
/// </summary>
[Serializable]
public class StoryList : BaseAPIResponse
{
    /// <summary> チャプター </summary>
    public List<Chapter> chapters;
}

/// <summary>
/// チャプターのデータ
/// </summary>
[Serializable]
public class Chapter : ItemReward
{

    /// <summary> ストーリーのID </summary>
    public int id;

    /// <summary> 章のフィクションネーム </summary>
    public int chapterDisp;

    /// <summary> 章のタイトル(サブタイトル) </summary>
    public string chapterTitle;

    /// <summary> チャプターの種類 </summary>
    public List<Episode> storys;
}

/// <summary>
/// dataUrl and storyId are used together to locate the story data.
/// </summary>
[Serializable]
/// <summary>
/// エピソードのデータ
/// </summary>
public class Episode
{
    /// <summary> エピソード名 </summary>
    public int id;

    /// <summary> ストーリー解放フラグ </summary>
    public int status;

    /// <summary> バトルフラグ </summary>
    public int battleFlag;

    /// <summary> 大アルカナID </summary>
    public int arcanaId;

    /// <summary> チュートリアルフラグ </summary>
    public int tutorialFlag;

    /// <summary> 説明フラグ </summary>
    public int introductionFlag;

    /// <summary> イベントファイル </summary>
    public int eventFlag;

    /// <summary> 登場キャラクターファイル </summary>
    public string openCharacter;

    /// <summary> ストーリのURL </summary>
    public string dataUrl;

    /// <summary> ストーリをダウンロードする時のジェイソンデータ </summary>
    public int storyId;

    /// <summary> status: 0 未開放, 1 開放済み(未読), 2 既読; 登場キャラクターは既読で開放 (kOpen) </summary>
    public enum OpenFlag
    {
        kOpen = 2,
    }

    /// <summary> 既読フラグ (status) </summary>
    public enum KidokuFlag
    {
        kNotRead = 1,
    }
}

/// <summary>
/// 保存されている対戦一覧
/// </summary>
[Serializable]
public class SavedBattle : BaseAPIResponse
{
    /// <summary> 保存されている対決リスト </summary>
    public List<SaveArcanaData> savedBattle;
}

/// <summary>
/// セーブ対戦の個別のデータ
/// </summary>
[Serializable]
public class SaveArcanaData
{
    /// <summary> アルカナID </summary>
    public int arcanaId;
    /// <summary> HP </summary>
    public int hp;
    /// <summary> ID </summary>
    public int id;
    /// <summary> number </summary>
    public int number;
    /// <summary> Rank </summary>
    public int rank;
    /// <summary> Suit </summary>
    public int suit;
    /// <summary> 捕獲率 </summary>
    public int captureRate;
    /// <summary> 保存時刻 </summary>
    public string savedDate;
    // 逆位置
    public int upsideDownFlag;
};


/// <summary>
/// 対戦終了時のデータ
/// </summary>
[Serializable]
public class BattleEnd : BaseAPIResponse
{
    /// <summary> 対戦終了時のデータ </summary>
    public List<BattleEndData> battleResult;
    /// <summary>
    /// No description. It defaults to 0 when not in the reply.
    /// </summary>
    public int returnGold;
    /// <summary>
    /// No description. It defaults to 0 when not in the reply.
    /// </summary>
    public int gold;
    /// <summary> アルカナのデータ </summary>
    public BattleArcana arcana;
    /// <summary> ダウングレード等、アルカナに変動があった場合 </summary>
    public List<string> newmember;
    /// <summary> メジャー特別結果のデータ </summary>
    public MajorResultData giveaway;
    /// <summary> messageAPIから取得 </summary>
    public string classmate;
    /// <summary> クラスメイトへのダメージ数 </summary>
    public int classmateDamage;
    /// <summary> 捕獲成功時に1 </summary>
    public int winFlag;
    /// <summary> アセットダウンロードの時使ってくる認証用の文字列 </summary>
    public string token;
    /// <summary>
    /// No description. It defaults to 0 when not in the reply.
    /// </summary>
    public int timeBonus;
    /// <summary> 個人ポイント </summary>
    public int personalPoint;
    /// <summary> 個人ポイントトータル </summary>
    public int personalPointTotal;
    /// <summary> クラスポイント </summary>
    public int classPoint;
    /// <summary> クラスポイントトータル </summary>
    public int classPointTotal;

    /// <summary> イベントバトルの対戦データ </summary>
    public BattleEndEventBattle eventBattle;

    /// <summary> 贈呈品がメールボックスに受信したことを示すリスト </summary>
    public List<SpecialBonusReward> presentList;

    /// <summary> アイテム獲得リスト </summary>
    public List<SkillItem> skillItem;

}

/// <summary>
/// 対戦終了時のデータ
/// </summary>
[Serializable]
public class BattleEndData
{
    /// <summary> アルカナのID </summary>
    public int                  arcanaId;
    /// <summary> 経験値 </summary>
    public int                  exp;
}

/// <summary>
/// 対戦終了時のデータ
/// </summary>
[Serializable]
public class BattleEndEventBattle
{
    /// <summary> 対戦後のアルカナ情報 </summary>
    public BattleEndEventArcana arcana;
    /// <summary> 対戦後のユーザー情報 </summary> 
    public BattleEndUserInfo    user_info;
}

/// <summary>
/// 対戦終了時のデータ
/// </summary>
[Serializable]
public class BattleEndUserInfo
{
    /// <summary> 現在PP </summary>
    public int                          pp;

    /// <summary> 最大PP </summary>
    public int                          maxPp;

    /// <summary> 次回PP回復時間 </summary>
    public int                          ppRecoveryTime;

    /// <summary>
    /// Parsed alongside ppRecoveryTime. It defaults to 0 when absent.
    /// </summary>
    public int onePpRecoveryTime;
}

/// <summary>
/// 取得したスキルアイテム
/// </summary>
[Serializable]
public class SkillItem
{
    /// <summary> アイテムID</summary>
    public int itemId;
    /// <summary> アイテム数</summary>
    public int quantity;
    /// <summary> スキルID</summary>
    public int skillId;

}

}
