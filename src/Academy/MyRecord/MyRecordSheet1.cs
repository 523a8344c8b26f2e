/*
 * Fills the record sheet labels from the current user info in one SetRecord call. Rankings show
 * "-" when zero or below, points get thousands separators, and the four totals come from the user
 * object's GetTotal methods. SetColorParam wraps every value in NGUI color markup.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.MyRecord
{
    /// <summary>
    /// My record sheet1.
    /// </summary>
    public class MyRecordSheet1 : MonoBehaviour
    {
        /// <summary> The class_ranking_label.</summary>
        [SerializeField] private UILabel class_ranking_label_;

        /// <summary> The class_point_label.</summary>
        [SerializeField] private UILabel class_point_label_;

        /// <summary> The private_ranking_label.</summary>
        [SerializeField] private UILabel private_ranking_label_;

        /// <summary> The private_point_label.</summary>
        [SerializeField] private UILabel private_point_label_;

        /// <summary> The best_class_ranking_label.</summary>
        [SerializeField] private UILabel best_class_ranking_label_;

        /// <summary> The best_private_ranking_label.</summary>
        [SerializeField] private UILabel best_private_ranking_label_;

        /// <summary> The max_mp_label.</summary>
        [SerializeField] private UILabel max_mp_label_;

        /// <summary> The speed_label.</summary>
        [SerializeField] private UILabel speed_label_;

        /// <summary> The prophecy_label.</summary>
        [SerializeField] private UILabel prophecy_label_;

        /// <summary> The divine_protection_label.</summary>
        [SerializeField] private UILabel divine_protection_label_;

        /// <summary>
        /// Sets the record.
        /// </summary>
        public void SetRecord()
        {
            // Values are read from GameSystem.user.user_info at call time, so calling SetRecord
            // again refreshes them. A ranking of 0 or less prints "-". Otherwise "#,0" formatting
            // applies, so 12345 shows as "12,345" and 7 as "7".
            class_ranking_label_.text = SetColorParam("[000000]", GameSystem.user.user_info.classRanking <= 0 ? "-" : GameSystem.user.user_info.classRanking.ToString("#,0"));
            class_point_label_.text = SetColorParam("[000000]", GameSystem.user.user_info.classPoint.ToString("#,0"));
            private_ranking_label_.text = SetColorParam("[000000]", GameSystem.user.user_info.privateRanking <= 0 ? "-" : GameSystem.user.user_info.privateRanking.ToString("#,0"));
            private_point_label_.text = SetColorParam("[000000]", GameSystem.user.user_info.privatePoint.ToString("#,0"));
            best_class_ranking_label_.text = SetColorParam("[000000]", GameSystem.user.user_info.classMaxRanking <= 0 ? "-" : GameSystem.user.user_info.classMaxRanking.ToString("#,0"));
            best_private_ranking_label_.text = SetColorParam("[000000]", GameSystem.user.user_info.maxRanking <= 0 ? "-" : GameSystem.user.user_info.maxRanking.ToString("#,0"));
            // The totals use plain ToString with no group separators.
            max_mp_label_.text = SetColorParam("[000000]", GameSystem.user.GetTotalMP().ToString());
            speed_label_.text = SetColorParam("[000000]", GameSystem.user.GetTotalSpeed().ToString());
            prophecy_label_.text = SetColorParam("[000000]", GameSystem.user.GetTotalProphecy().ToString());
            divine_protection_label_.text = SetColorParam("[000000]", GameSystem.user.GetTotalProtection().ToString());
        }

        /// <summary>
        /// Sets the color parameter.
        /// </summary>
        /// <returns>The color parameter.</returns>
        /// <param name="in_color16">In color16.</param>
        /// <param name="in_param">In parameter.</param>
        string SetColorParam(string in_color16, string in_param)
        {
            // The text is wrapped in an NGUI color tag and a closing [-], which restores the
            // previous color. "[000000]" makes it black, so 12345 becomes "[000000]12,345[-]".
            return in_color16 + in_param + "[-]";
        }
    }
}
