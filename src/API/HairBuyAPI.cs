/*
 * Buys a hairstyle through shop/hairBuy, sending the item id and purchase type. On a zero response
 * code it writes the new balances into GameSystem.user.header_data.user_item_ and then refreshes
 * the header. It writes the header data object rather than item_data, which GachaRareAPI and
 * GetUserInfoAPI update.
 */
using LitJson;
using UnityEngine;
using Academy;


namespace API
{
    /// <summary>
    /// 髪型購入API
    /// </summary>
    public class HairBuyAPI : APIBase<HairBuyAPI.PostParam, AmethystData>
    {
        //	リクエストポイント
        public const string RequestPoint = "shop/hairBuy";

        //	コンストラクタ
        public HairBuyAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
			
            //	デリゲートを登録
            complete = this.OnComplete;
            error = this.OnError;
        }

        //==============================================================================
        //	データ通信用の生データを返す
        //==============================================================================
        protected override byte[] GetRequestData()
        {
            AES();

            return form.data;
        }

        //==============================================================================
        //	通信完了時のコールバック
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
            
            // A non-zero code skips every balance update and the header refresh.
            if (data.code == 0)
            {
                // 金額
                if (data.amethyst >= 0 && data.freeAmethyst >= 0)
                {
                    // Stored as paid plus free amethyst, so 100 and 20 give 120; if either is
                    // negative, the old total is kept.
                    GameSystem.user.header_data.user_item_.amethyst = data.amethyst + data.freeAmethyst;
                }
                if (data.gold >= 0)
                {
                    // Updated whenever gold is non-negative, independently of the amethyst check.
                    GameSystem.user.header_data.user_item_.money = data.gold;
                }

                GameSystem.header.SetData(false);
            }
        }

        //==============================================================================
        //	通信エラー時のコールバック
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }

        public class PostParam : BaseAPIRequest
        {
            // アイテム ID
            public int buyItemId;
            /// <summary>
            /// Sent as a uint alongside buyItemId; its values are not checked here.
            /// </summary>
            public uint buyType;
        }
    }
}
