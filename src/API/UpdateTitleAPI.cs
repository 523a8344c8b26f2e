/*
 * Sends the player's title slots, equipped titles and mufflerFlag to "/user/updateTitle". The JSON
 * body is built by hand from post_data, a TitleData, inside the callback passed to AES, and is
 * placed under the "data" key. The reply is a plain BaseAPIResponse, and the completion and error
 * handlers only defer to the base class.
 */
using UnityEngine;
using Academy;
using LitJson;

namespace API
{
    /// <summary>
    /// title変更:マイルーム>称号設定
    /// </summary>
    public class UpdateTitleAPI : APIBase<TitleData, BaseAPIResponse>
    {
        /// <summary>
        /// REQUESTPOINT.
        /// </summary>
        public const string RequestPoint = "/user/updateTitle";

        /// <summary>
        /// Initializes a new instance of the <see cref="API.UpdateTitleAPI"/> class.
        /// </summary>
        /// <param name="_MonoBehaviour"> MonoBehaviour. </ param>
        public UpdateTitleAPI(MonoBehaviour _MonoBehaviour) : base(_MonoBehaviour)
        {
            SetAPIPath(RequestPoint);

            complete = OnComplete;
            error = OnError;
            
        }

        /// <summary>
        /// GetRequestData.
        /// </summary>
        /// <returns> byte[] data. </ returns>
        protected override byte[] GetRequestData()
        {
            // The callback gets p, the object whose "data" key receives the body built here.
            AES((p) =>
            {
                var data = new JsonData();
                data.SetJsonType(JsonType.Object);
                // An empty title list leaves the "title" key out entirely instead of sending an
                // empty array.
                if (post_data.title.Count > 0)
                {
                    var json_title = new JsonData();
                    json_title.SetJsonType(JsonType.Array);
                    for (int i = 0; i < post_data.title.Count; i++)
                    {
                        // -1 marks an empty slot and is sent as 0, so [12, -1, 5, -1] goes out as
                        // [12, 0, 5, 0].
                        if (post_data.title[i] == -1)
                        {   // タイトルを付けていないスロットは0を設定 //
                            json_title.Add(0);
                        }
                        else
                        {
                            json_title.Add(post_data.title[i]);
                        }
                    }
                    data["title"] = json_title;
                }
                // Equipped ids are sent unchanged, and an empty list likewise omits the "equip"
                // key.
                if (post_data.equip.Count > 0)
                {
                    var json_equip = new JsonData();
                    json_equip.SetJsonType(JsonType.Array);
                    for (int i = 0; i < post_data.equip.Count; i++)
                    {
                        json_equip.Add(post_data.equip[i]);
                    }
                    data["equip"] = json_equip;
                }
                // mufflerFlag is always sent, including the -1 that TitleData starts with.
                data["mufflerFlag"] = post_data.mufflerFlag;
                p["data"] = data;
            });
            // form.data is read only after AES has run with the callback above.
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
    }
}
