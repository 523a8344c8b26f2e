/*
 * Pairs an acb name with a cue name, both fixed by the constructor, while load_type stays a public
 * field left at 0 until a caller sets it.
 */
namespace Academy
{
    /// <summary>
    /// ResourceManagerが持つ音声アセット(acbとキュー名)と、その読み込み方
    /// </summary>
    public class CacheAudioAsset
    {
        public string acb_name { get; private set; }
        public string cue_name { get; private set; }

        /// <summary>CRI.BindModule.ADXPostData.LoadFileTypeの値</summary>
        public int load_type;

        public CacheAudioAsset(string in_acb_name, string in_cue_name)
        {
            acb_name = in_acb_name;
            cue_name = in_cue_name;
        }
    }
}
