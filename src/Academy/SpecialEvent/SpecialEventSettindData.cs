/*
 * Holds the per-event screen settings: title and background textures, two characters, dated arcana
 * entries, the two flags and the main button definition. Both constructors funnel into Initialize,
 * and the shorter one leaves buttonInfo null. GetArcanaInfo picks the single arcana entry whose
 * start and end strictly enclose a given time. BeginnerData builds fixed settings for event number
 * 1 with two teachers, an empty arcana list and a blank button. The smaller classes hold character
 * placement, dated arcana banners and button textures with the function name that
 * SpecialEventMainButton switches on.
 */
using System.Collections.Generic;
using Academy.Arcana;

namespace Academy.SpecialEvent
{
    [System.Serializable]
    public class SpecialEventSettingData
    {
        public SpecialEventSettingData() { }
        public SpecialEventSettingData(int in_eventNo,
                                        string in_title,
                                        string in_background,
                                        SettingCharaData in_leftChara,
                                        SettingCharaData in_rightChara,
                                        List<ArcanaInfo> in_arcanaInfo,
                                        bool in_spPrintFlag,
                                        bool in_festivalFlag)
        {
            Initialize(in_eventNo,
                       in_title,
                       in_background,
                       in_leftChara,
                       in_rightChara,
                       in_arcanaInfo,
                       in_spPrintFlag,
                       in_festivalFlag,
                       null);
        }
        public SpecialEventSettingData(int in_eventNo,
                                       string in_title,
                                       string in_background,
                                       SettingCharaData in_leftChara,
                                       SettingCharaData in_rightChara,
                                       List<ArcanaInfo> in_arcanaInfo,
                                       bool in_spPrintFlag,
                                       bool in_festivalFlag,
                                       SettingButton in_buttonInfo)
        {
            Initialize(in_eventNo,
                       in_title,
                       in_background,
                       in_leftChara,
                       in_rightChara,
                       in_arcanaInfo,
                       in_spPrintFlag,
                       in_festivalFlag,
                       in_buttonInfo);
        }
        void Initialize(int in_eventNo,
                        string in_title,
                        string in_background,
                        SettingCharaData in_leftChara,
                        SettingCharaData in_rightChara,
                        List<ArcanaInfo> in_arcanaInfo,
                        bool in_spPrintFlag,
                        bool in_festivalFlag,
                        SettingButton in_buttonInfo)
        {
            eventNo = in_eventNo;
            title = in_title;
            background = in_background;
            leftChara = in_leftChara;
            rightChara = in_rightChara;
            arcanaInfo = in_arcanaInfo;
            spPrintFlag = in_spPrintFlag;
            festivalFlag = in_festivalFlag;
            buttonInfo = in_buttonInfo;
        }

        public int eventNo { get; private set; }
        public string title { get; private set; }
        public string background { get; private set; }
        public SettingCharaData leftChara { get; private set; }
        public SettingCharaData rightChara { get; private set; }
        /// <summary>
        /// Unlike most properties here, arcanaInfo and buttonInfo have public setters and can be
        /// replaced after construction.
        /// </summary>
        public List<ArcanaInfo> arcanaInfo { get; set; }
        public bool spPrintFlag { get; private set; }
        public bool festivalFlag { get; private set; }
        public SettingButton buttonInfo { get; set; }
        public ArcanaInfo GetArcanaInfo(System.DateTime time)
        {
            if (arcanaInfo == null
            || arcanaInfo.Count == 0)
            {
                UnityEngine.Debug.Log("not arcanaInfo");
                return null;
            }
            // Both bounds are strict: a time equal to a start or end date does not match. Each
            // check parses the date strings again.
            var list = arcanaInfo.FindAll(p => p.GetStartDate() < time);
            var list2 = list.FindAll(p => time < p.GetEndDate());

            if (list2.Count == 0)
            {
                UnityEngine.Debug.Log("not found target arcanaInfo");
                return null;
            }
            else if (1 < list2.Count)
            {
                UnityEngine.Debug.LogError("found plural arcanaInfo");
                return null;
            }
            return list2[0];
        }
        public static SpecialEventSettingData BeginnerData()
        {
            string title = TextureList.GetFileName("EVENT_WELCOME_TITLE");
            string back = TextureList.GetFileName("EVENT_WELCOME_BG");
            var leftChara = new SettingCharaData(TextureList.GetFileName("TEACHER_CAITLYN"),
                                                 "BalloonCaitlyn",
                                                 -165,
                                                 -300);

            var rightChara = new SettingCharaData(TextureList.GetFileName("TEACHER_MARSEILLE"),
                                                  "BalloonMarseille",
                                                  244,
                                                  -222);
            // The list is empty, so GetArcanaInfo on these settings always logs and returns null.
            var arcanaInfo = new List<ArcanaInfo>();
            // The blank function name matches no case in SpecialEventMainButton, so neither button
            // gets a handler.
            var button = new SettingButton(string.Empty, string.Empty, string.Empty, 0, 0);
            bool isUseSpecialPrinte = true;
            bool isUseFestival = true;
            return new SpecialEventSettingData(1,
                                               title,
                                               back,
                                               leftChara,
                                               rightChara,
                                               arcanaInfo,
                                               isUseSpecialPrinte,
                                               isUseFestival,
                                               button);
        }
    }

    [System.Serializable]
    public class SettingCharaData
    {
        public SettingCharaData() { }
        public SettingCharaData(string in_bodyFile,
                                string in_balloonTag,
                                int in_x,
                                int in_y)
        {
            bodyFile = in_bodyFile;
            balloonTag = in_balloonTag;
            position_x = in_x;
            position_y = in_y;
        }
        public string bodyFile { get; private set; }
        public string balloonTag { get; private set; }
        public int position_x { get; private set; }
        public int position_y { get; private set; }
    }

    [System.Serializable]
    public class ArcanaInfo
    {
        public ArcanaInfo() { }
        public ArcanaInfo(int in_arcanaId,
                          string in_banner,
                          string in_startDate,
                          string in_endDate)
        {
            arcanaId = in_arcanaId;
            banner = in_banner;
            startDate = in_startDate;
            endDate = in_endDate;
        }
        public int arcanaId { get; private set; }
        public string banner { get; private set; }
        public string startDate { get; private set; }
        public string endDate { get; private set; }

        /// <summary>
        /// The string must match "yyyy-MM-dd HH:mm:ss" exactly under the invariant culture, or
        /// ParseExact throws a FormatException.
        /// </summary>
        public System.DateTime GetStartDate()
        {
            return System.DateTime.ParseExact(this.startDate, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
        public System.DateTime GetEndDate()
        {
            return System.DateTime.ParseExact(this.endDate, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [System.Serializable]
    public class SettingButton
    {
        public SettingButton() { }
        public SettingButton(string in_enable,
                             string in_disable,
                             string in_function,
                             int in_x,
                             int in_y)
        {
            enable = in_enable;
            disable = in_disable;
            // The function name chooses the button behaviour in SpecialEventMainButton, where
            // "OnVote" enables voting, while enable and disable name the textures for each state.
            function = in_function;
            position_x = in_x;
            position_y = in_y;
        }
        public string enable { get; private set; }
        public string disable { get; private set; }
        public string function { get; private set; }
        public int position_x { get; private set; }
        public int position_y { get; private set; }
    }
}
