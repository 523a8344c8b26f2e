using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// Reports a finished tutorial step to the server. Result code 20091 is treated as success.
    /// </summary>
    public class TutorialFinishAPI : APIBase<TutorialFinishAPI.PostParam, BaseAPIResponse>
    {
        /// <summary>
        /// REQUESTPOINT.
        /// </summary>
        public const string RequestPoint = "tutorial/finish";

        /// <summary>
        /// Initializes a new instance of the <see cref="API.TutorialFinishAPI"/> class.
        /// </summary>
        /// <param name="_MonoBehaviour"> MonoBehaviour. </ param>
        public TutorialFinishAPI(MonoBehaviour _MonoBehaviour) : base(_MonoBehaviour)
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
            int code = data.code;

            switch (code)
            {
                case ErrorCodeList.code0:
                    break;
                // 20091 is logged as a warning and rewritten to OK so that later code reading
                // data.code sees success.
                case 20091:
                    Debug.LogWarning(data.messages);
                    data.code = ErrorCodeList.code0;
                    break;
                default:
                    // Any other non-OK code is routed through OnError by hand, because the base
                    // OnComplete does not do so here.
                    OnError(new ErrorData()
                    {
                        code = data.code,
                        messages = data.messages
                    });
                    break;
            }
        }

        /// <summary>
        /// Act on Error.
        /// </summary>
        /// <returns>  </ returns>
        /// <param name="_ErrorData"> _ErrorData. </ param>
        protected override void OnError(ErrorData _error_data)
        {
            // This checks the stored response code, not the code in _error_data, so an error
            // raised after 20091 was seen is also swallowed.
            if (data.code == 20091)
            {
                data.code = ErrorCodeList.code0;
                return;
            }
            base.OnError(_error_data);
        }

        /// <summary>
        /// Post data.
        /// </summary>
        public class PostParam : BaseAPIRequest
        {
            /// <summary>
            /// Id of the tutorial step being completed.
            /// </summary>
            public int tutorialId;
        }
    }
}
