/*
 * Collects prints through "/common/printRecovery". When the reply carries both amethyst counts, it
 * writes their sum into the user's header data and then calls the header's SetData.
 */
using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// プリント回収
    /// </summary>
    public class PrintRecoveryAPI
        : APIBase<PrintRecoveryAPI.PostParam, PrintRecovery>
    {
        public const string RequestPoint = "/common/printRecovery";

        public PrintRecoveryAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            complete = OnComplete;
            error    = OnError;
        }

        protected override byte[] GetRequestData()
        {
            AES(null);

            return form.data;
        }

        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);

            // Both fields start at -1 in PrintRecovery, so -1 is treated as absent, and the stored
            // amount changes only when both are present. For example, amethyst 120 and
            // freeAmethyst 30 store 150, while a single -1 leaves the stored amount as it was.
            if (this.data.amethyst != -1 && this.data.freeAmethyst != -1)
            {
                GameSystem.user.header_data.user_item_.amethyst = this.data.amethyst + this.data.freeAmethyst;
                GameSystem.header.SetData(false);
            }
        }

        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }

        #region postパラメーター

        public class PostParam : BaseAPIRequest
        {
            public uint eventFlag;
        }
        #endregion
    }

}
