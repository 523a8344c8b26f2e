/*
 * Drives a layered character portrait made of eight UITexture layers: body, head, eyes, mouth,
 * parts, eye colour, front hair and back hair. Each layer's images come from a per-character
 * archive. Initialize binds that archive and loads a file list and a face table. It then builds a
 * starting pose from the default pattern, from the player's saved hair and face ids, or from table
 * values, and passes it to SetPoseData. SetPoseData fills unset ids and calls Refresh only when
 * the resulting image numbers change. RefreshCoroutine loads each layer's image into
 * texture_temp_, waits, then cross-fades each layer over one second. Every load and fade runs
 * through CreateCoroutine and OnEndCoroutine; the shared counter they keep is what all the wait
 * loops poll.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.Story.BaseClass;

namespace Academy.Story
{
    public class AdvCharacterSprite2 : MonoBehaviour
    {

        /// <summary>
        /// Each value is a position in one face-table row, which is a string array parsed from
        /// face_pairs.txt. Callers index rows directly, so a row shorter than the index used throws
        /// unless a Length check guards it, as SetPoseData and the Conv methods do.
        /// </summary>
        enum FaceTableIndex
        {          // 顔差分テーブルのインデックス
            kPoseTableIndexEyes,         // 目
            kPoseTableIndexMouth,        // 口
            kPoseTableIndexHead,         // 耳
            kPoseTableIndexHairF,        // 髪(手前)
            kPoseTableIndexEyesColor,    // 目の色
            kPoseTableIndexGlass,        // メガネ
        };

        /// <summary>
        /// A value type, so assigning it copies it; SetPoseData and RefreshCoroutine work on
        /// copies, and pose_data_ changes only where RefreshCoroutine assigns it.
        /// </summary>
        [Serializable]
        public struct PoseData 
        {

            /// <summary>
            /// Holds a pattern key as a pose letter index and a single face digit; -1 in either
            /// field means no valid pattern.
            /// </summary>
            public struct PosePattern {
                public enum PoseType {
                    kPoseA,
                    kPoseB,
                    kPoseC,
                    kPoseD,
                    kPoseE,
                    kPoseF,
                    /// <summary>
                    /// Bounds the letter search in the pattern setter, so only the letters A to F
                    /// are recognised.
                    /// </summary>
                    kPoseMax
                }

                int pose_id_;
                int face_id_;

                public int face_id {
                    get{ return face_id_; }
                }

                public int pose_id {
                    get{ return pose_id_; }
                }

                /// <summary>
                /// Empty when no letter was found, so pattern then reads as just the face digit.
                /// </summary>
                public string name {
                    get{ return pose_id_ == -1 ? string.Empty : PoseName(pose_id_); }
                }

                public string pattern {
                    // Tracing "B3": A is not found, B is found, so pose_id_ becomes 1, and the
                    // character at index 1 gives face_id_ 3. The search takes the first of A to F
                    // appearing anywhere in the string. An empty value sets both ids to -1. A
                    // non-empty value needs a digit at index 1, or Substring or int.Parse throws.
                    set {
                        pose_id_ = -1;
                        if (value.Length > 0)
                        {
                            for (int i = 0; i < (int)PoseType.kPoseMax; ++i) {
                                if (value.Contains(PoseName(i))) {
                                    pose_id_ = i;
                                    break;
                                }
                            }
                        }
                        face_id_ = (value.Length > 0) ? int.Parse(value.Substring(1, 1)) : -1;
                    }
                    // Rebuilds the key, for example "B3". After Clear it reads "-1", which never
                    // equals a real key, so the first SetPoseData after Clear always sees a
                    // pattern change.
                    get {
                        return name + face_id_.ToString();
                    }
                }

                /// <summary>
                /// Strips the enum prefix, so 0 gives "A" and 5 gives "F".
                /// </summary>
                private string PoseName(int num) { 
                    return ((PoseType)num).ToString().Replace("kPose", string.Empty);
                }
            }

            public int eye_id_;
            public int eye_color_id_;
            public int hair_id_;
            public int head_id_;
            public int mouth_id_;
            public PosePattern pose_;

            /// <summary>
            /// Resets to no pose with every id 0; Initialize copies this cleared state as the base
            /// of its first pose.
            /// </summary>
            public void Clear() {
                pose_.pattern = string.Empty;
                eye_id_       = 0;
                eye_color_id_ = 0;
                hair_id_      = 0;
                head_id_      = 0;
                mouth_id_     = 0;
            }

        }

        /// <summary>
        /// One drawn layer. The main widget shows the current image, and a companion widget holds
        /// the outgoing image during a cross-fade. res_ is the texture now shown, temp_res_ is the
        /// one fading out, and pos_list_ holds one anchor per pose.
        /// </summary>
        [Serializable]
        class CharacterSpriteData
        {
            [SerializeField] private UITexture tex_;
            [SerializeField] private UITexture temp_tex_;
            /// <summary>
            /// SetupTextureCoroutine parents the main widget to entry pose id modulo the list
            /// count, so the list needs at least one entry.
            /// </summary>
            [SerializeField] public List<Transform> pos_list_;
            [NonSerialized] public Texture res_;
            /// <summary>
            /// Not serialized: these texture references are runtime-only and are destroyed by
            /// DestroySpriteData or at the end of a fade.
            /// </summary>
            [NonSerialized] public Texture temp_res_;

            public UITexture tex
            {
                get { return tex_; }
            }

            /// <summary>
            /// Created on first read as a sibling object named after the main widget plus "2", with
            /// identity local transform. Any read creates it if missing, including the null checks
            /// in DestroySpriteData. It needs tex_ to be assigned.
            /// </summary>
            public UITexture temp_tex
            {
                get {
                    if (temp_tex_ == null)
                    {
                        var new_obj = new GameObject(tex_.name + "2");
                        new_obj.transform.parent = tex_.transform.parent;
                        new_obj.transform.localPosition = Vector3.zero;
                        new_obj.transform.localRotation = Quaternion.identity;
                        new_obj.transform.localScale = Vector3.one;
                        temp_tex_ = new_obj.AddComponent<UITexture>();
                    }
                    return temp_tex_; 
                }
            }

            public void SetAlpha(float alpha)
            {
                tex.alpha = alpha;
                temp_tex.alpha = alpha;
            }

            /// <summary>
            /// Keeps the companion one depth step below the main widget so the main image draws
            /// over it.
            /// </summary>
            public void SetDepth(int depth)
            {
                tex.depth = depth;
                temp_tex.depth = depth - 1;
            }

            public void SetColor(Color color)
            {
                tex.color = color;
                temp_tex.color = color;
            }

            /// <summary>
            /// Drops references only. It destroys no GameObject or texture, which is why
            /// DestroyData calls DisposeResources first.
            /// </summary>
            public void Delete()
            {
                tex_ = null;
                temp_tex_ = null;
                pos_list_.Clear();
                res_ = null;
                temp_res_ = null;
            }
        };

        [SerializeField] private int character_id_;
        [SerializeField] private string default_pattern_;
        [SerializeField] private GameObject root_;
        [SerializeField] private CharacterSpriteData body_;
        [SerializeField] private CharacterSpriteData head_;
        [SerializeField] private CharacterSpriteData eyes_;
        [SerializeField] private CharacterSpriteData mouth_;
        [SerializeField] private CharacterSpriteData parts_;
        [SerializeField] private CharacterSpriteData eye_color_;
        [SerializeField] private CharacterSpriteData f_hair_;
        [SerializeField] private CharacterSpriteData b_hair_;
        [SerializeField] private BoxCollider collider_;

        public BoxCollider collider
        {
            get { return collider_; }
        }

        StoryManagerBase        base_manager_;         //!< ADVのマネージャ
        List<string>            file_list_;            //!< リストデータ
        /// <summary>
        /// Results of one refresh, keyed by layer as "&lt;key&gt;_tex" and "&lt;key&gt;_name". The
        /// SetTempTexture callbacks fill it and SetupTexture reads it. It is cleared at the start
        /// of each refresh because Hashtable.Add throws on a repeated key.
        /// </summary>
        Hashtable               texture_temp_;         //!< テンポラリ
        /// <summary>
        /// Maps a pattern key such as "A1" to its face-table row (string[]); it is filled by
        /// SetupPoseTable.
        /// </summary>
        Hashtable               pose_table_;           //!< ポーズリスト
        PoseData                pose_data_;            //!< ポーズ情報
        string                  character_name_;       //!< キャラクター名
        bool                    init_;                 //!< 初期化済みか
        bool                    refresh_;              //!< 更新処理中か
        /// <summary>
        /// Number of counted coroutines still running. Both wait loops in Initialize and both in
        /// RefreshCoroutine spin until it reaches zero.
        /// </summary>
        int                     coroutine_queue_count_; //!< コルーチンのキュー数
        /// <summary>
        /// Tint shared by every layer; its alpha is the opacity that fades end at.
        /// </summary>
        Color                   color_;

        public bool is_init
        {
            get { return init_; }
        }

        public bool is_loading_sprite
        { 
            get { return refresh_; }
        }

        public bool visible
        {
            get { return root_.activeSelf; }
            set { root_.SetActive(value); }
        }

        public Color color
        {
            get { return color_; }
        }

        public int character_id
        {
            get { return character_id_; }
        }

        // ポーズデータ
        public PoseData pose_data { 
            get { return pose_data_; } 
        }

        // ポーズリスト
        public Hashtable pose_table {
            get { return pose_table_; } 
        }

        // CPKのルートネーム
        private string cpk_root_name { 
            // Serves as the archive folder prefix in every load path and as the prefix stripped
            // from face-table entries. Whether it contains "mob" or "player" selects how ids are
            // resolved.
            get { return character_name_; } 
        }

        //! 初期化処理
        public IEnumerator Initialize(string new_name, AdvCharacter parent)
        {
            init_ = false;
            color_ = Color.white;
            refresh_ = false;
            base_manager_ = parent.scene_controller.manager;
            // Stops coroutines and destroys textures left from any earlier character before the
            // name changes.
            DisposeResources();
            name = new_name;
            character_name_ = new_name;
            pose_data_.Clear();
            texture_temp_ = new Hashtable();
            texture_temp_.Clear();
            string in_path = "story/character";
            string cpk_name = character_name_ + ".cpk";
            // The archive must be bound before the two text loads, because their paths point
            // inside the folder named after the character.
            yield return StartCoroutine(base_manager_.BindDataCoroutine(in_path, cpk_name));
            LoadText("file_list.txt", SetupFileList);
            LoadText("face_pairs.txt", SetupPoseTable);

            // Both text loads are counted coroutines. Waiting for zero guarantees that file_list_,
            // pose_table_ and possibly default_pattern_ are set before the first GetFaceTable.
            while (IsBusyCoroutine())
            {
                yield return 0;
            }
            
            // default_pattern_ may have just been set by SetupPoseTable from the first table row
            // if the inspector left it empty.
            string[] face_table = GetFaceTable(default_pattern_);
            // Starts from the cleared pose, so every id is 0 unless a branch below sets it.
            PoseData new_pose_data = pose_data_;
            if (cpk_root_name.Contains("mob"))
            {
                // モブは発光体
                if (face_table != null)
                {
                    // Each id comes from stripping the name prefix from a row entry; for a
                    // character "mob01" with entry "mob01_head_02", head becomes 2. If the row is
                    // missing, all ids stay 0.
                    int head = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexHead].Replace(cpk_root_name + "_head_", string.Empty));
                    int hair = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexHairF].Replace(cpk_root_name + "_hair_f_", string.Empty));
                    int eyes = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexEyes].Replace(cpk_root_name + "_eyes_", string.Empty));
                    int color = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexEyesColor].Replace(cpk_root_name + "_eye_color_", string.Empty));
                    int mouth = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexMouth].Replace(cpk_root_name + "_mouth_", string.Empty));
                    // Only the first two characters, letter and face digit, become the pattern, so
                    // a longer default key still parses.
                    new_pose_data.pose_.pattern = default_pattern_.Substring(0, 2);
                    new_pose_data.head_id_ = head;
                    new_pose_data.hair_id_ = hair;
                    new_pose_data.eye_id_ = eyes;
                    new_pose_data.eye_color_id_ = color;
                    new_pose_data.mouth_id_ = mouth;
                }
            } else if(cpk_root_name.Contains("player"))
            {
                // ユーザーの場合
                string hair_id = GameSystem.user.parameter.hair_id.ToString("D8").Substring(3, 3);
                // Hair uses digits 3 to 5 of the 8-digit padded value: 12345 becomes "00012345",
                // then "123", then 123. The face value keeps digits 3 to 7.
                string face_id = GameSystem.user.parameter.face_id.ToString("D8").Substring(3);
                // Splits the five face digits: 1002503 becomes "02503", giving eye id 25 and eye
                // colour 3.
                string eye_id = face_id.Substring(0, 3);
                string eye_color_id = face_id.Substring(3, 2);
                new_pose_data.pose_.pattern = default_pattern_.Substring(0, 2);
                // Head is fixed at 0, and mouth stays 0 from Clear.
                new_pose_data.head_id_ = 0;
                new_pose_data.hair_id_ = int.Parse(hair_id);
                new_pose_data.eye_id_ = int.Parse(eye_id);
                new_pose_data.eye_color_id_ = int.Parse(eye_color_id);
            } else
            {
                // Eye and mouth ids stay 0 here; for these characters ConvEyesId and ConvMouthId
                // take their numbers from the face table instead.
                new_pose_data.pose_.pattern = default_pattern_.Substring(0, 2);
                // These -1 values mark ids that SetPoseData fills from the face table or keeps
                // from the current pose.
                new_pose_data.hair_id_ = -1;
                new_pose_data.eye_color_id_ = -1;
            }

     
            // Because pose_data_ was cleared, its pattern reads "-1", so this always refreshes
            // when the table has the key.
            SetPoseData(new_pose_data);

            // Waits for the image loads and fades the refresh has queued so far, before the
            // collider is set up and init_ is raised.
            while (IsBusyCoroutine())
            {
                yield return 0;
            }
            
            // Created only when none was assigned: a 300 by 1000 box whose center at y 500 puts
            // its bottom at the origin, matching the bottom pivot of the body. Dividing by the x
            // scale keeps its world size under uniform scale; at scale 0.5 the local size is 600
            // by 2000.
            if(collider_ == null)
            {
                collider_ = gameObject.AddComponent<BoxCollider>();
                collider_.size = (new Vector3(300, 1000, 1)) * (1f/transform.localScale.x);
                collider_.center = (new Vector3(0, 500, 0)) * (1f / transform.localScale.x);
            }
            
            // Starts disabled even when an assigned collider was enabled.
            collider_.enabled = false;
            init_ = true;
        }

        // ポーズの情報を再設定して画像更新
        public void SetPoseData(PoseData new_pose_data)
        {
            // 発光体対応
            string[] face_table = GetFaceTable(new_pose_data.pose_.pattern);
            // Resolves ids set to -1. Hair and mouth come from the new pattern's face-table row
            // when the row is long enough, otherwise from the current pose. Eye and eye colour
            // always come from the current pose.
            if (new_pose_data.hair_id_ == -1)
            {
                if (face_table != null && face_table.Length > (int)FaceTableIndex.kPoseTableIndexHairF)
                {
                    new_pose_data.hair_id_ = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexHairF].Replace(cpk_root_name + "_hair_f_", string.Empty));
                } else
                {
                    new_pose_data.hair_id_ = pose_data_.hair_id_;
                }
            }
            // Eye and eye colour have no table fallback here; their table parts are applied later
            // inside the Conv methods.
            if (new_pose_data.eye_id_ == -1)
            {
                new_pose_data.eye_id_ = pose_data_.eye_id_;
            }
            if (new_pose_data.eye_color_id_ == -1)
            {
                new_pose_data.eye_color_id_ = pose_data_.eye_color_id_;
            }
            if (new_pose_data.mouth_id_ == -1)
            {
                if (face_table != null && face_table.Length > (int)FaceTableIndex.kPoseTableIndexMouth)
                {
                    new_pose_data.mouth_id_ = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexMouth].Replace(cpk_root_name + "_mouth_", string.Empty));
                }
                else
                {
                    new_pose_data.mouth_id_ = pose_data_.mouth_id_;
                }
            }

            bool refresh_flag = false;
            // A refresh needs the key to exist in the table; mobs test default_pattern_, since all
            // their rows come from that key. The chain compares computed image numbers, not raw
            // ids, so a change that maps to the same file number triggers nothing.
            if (pose_table_.Contains(cpk_root_name.Contains("mob") ? default_pattern_ : new_pose_data.pose_.pattern))
            {
                if (pose_data_.pose_.pattern != new_pose_data.pose_.pattern)
                {
                    refresh_flag = true;
                }
                else if (pose_data_.hair_id_ != new_pose_data.hair_id_)
                {
                    refresh_flag = true;
                }
                else if (ConvEyesId(pose_data_) != ConvEyesId(new_pose_data))
                {
                    refresh_flag = true;
                }
                else if (ConvEyeColorId(pose_data_) != ConvEyeColorId(new_pose_data))
                {
                    refresh_flag = true;
                }
                else if (ConvMouthId(pose_data_) != ConvMouthId(new_pose_data))
                {
                    refresh_flag = true;
                }
            }

            if (refresh_flag)
            {
                Refresh(new_pose_data);
            }
        }

        // 指定キャラクターの透明度を変える
        public void SetAlpha(float alpha)
        {
            // Sets both widgets of every layer. Storing the value in color_.a makes later fades
            // end at this opacity.
            body_.SetAlpha(alpha);
            head_.SetAlpha(alpha);
            eyes_.SetAlpha(alpha);
            mouth_.SetAlpha(alpha);
            parts_.SetAlpha(alpha);
            eye_color_.SetAlpha(alpha);
            f_hair_.SetAlpha(alpha);
            b_hair_.SetAlpha(alpha);
            color_.a = alpha;
        }

        // 指定キャラクターの色を変える
        public void SetColor(Color color)
        {
            // Keeps the current opacity: with color_ alpha 0.5, SetColor with opaque red stores
            // red at alpha 0.5.
            float alpha = color_.a;
            color_ = color;
            color_.a = alpha;
            body_.SetColor(color_);
            head_.SetColor(color_);
            eyes_.SetColor(color_);
            mouth_.SetColor(color_);
            parts_.SetColor(color_);
            eye_color_.SetColor(color_);
            f_hair_.SetColor(color_);
            b_hair_.SetColor(color_);
        }

        // チップ解放処理
        public void DisposeResources()
        {
            // Stops coroutines first so no pending load or fade writes into layers after they are
            // cleared. The counter is zeroed because stopped coroutines never reach
            // OnEndCoroutine.
            StopAllCoroutines();
            init_ = false;
            refresh_ = false;
            coroutine_queue_count_ = 0;
            DestroySpriteData(body_);
            DestroySpriteData(head_);
            DestroySpriteData(eyes_);
            DestroySpriteData(mouth_);
            DestroySpriteData(parts_);
            DestroySpriteData(eye_color_);
            DestroySpriteData(f_hair_);
            DestroySpriteData(b_hair_);
            if (file_list_ != null) 
            { 
                file_list_.Clear(); 
            }
            if (pose_table_ != null) 
            {
                pose_table_.Clear();
            }
        }

        // 指定文字列を含むファイル数を取得
        public int GetFilePathCount(string filename)
        {
            // Substring match, so "eyes_" counts every file whose name contains it. It needs
            // file_list_ from Initialize, since it is null before the first load.
            return file_list_.FindAll(delegate(string f) { return f.Contains(filename); } ).Count;
        }

        string[] GetFaceTable(string pattern_key)
        {
            // Mobs ignore the argument and always use their default row.
            if (cpk_root_name.Contains("mob"))
            {
                pattern_key = default_pattern_;
            }
            // The Hashtable indexer returns null for a missing key instead of throwing, so null
            // means an unknown pattern.
            var obj = pose_table_[pattern_key];
            if(obj == null)
            {
                return null;
            }
            return obj as string[];
        }

        // 画像を更新
        void Refresh(PoseData new_data)
        {
            // Patterns missing a pose letter or face digit are ignored, leaving the current
            // images.
            if (new_data.pose_.pose_id == -1) return;
            if (new_data.pose_.face_id == -1) return;
            Debug.Log(character_name_ + " : " + new_data.pose_.pattern);
            // Cuts off any earlier refresh, load or fade mid-way and resets the counter.
            // RefreshCoroutine itself is started uncounted, so the wait loops only track the loads
            // and fades it queues.
            StopAllCoroutines();
            coroutine_queue_count_ = 0;
            StartCoroutine(RefreshCoroutine(new_data));
        }

        // 画像を更新
        IEnumerator RefreshCoroutine(PoseData new_data)
        {
            // is_loading_sprite reports true from here until every fade has ended.
            refresh_ = true;
            string[] face_table = GetFaceTable(new_data.pose_.pattern);
            // Must be empty before the callbacks below add keys, or Hashtable.Add throws.
            texture_temp_.Clear();

            // ボディ
            bool need_change_pose = (pose_data_.pose_.pose_id != new_data.pose_.pose_id);
            // Both body widgets are bottom-pivoted so images of different heights stand on the
            // same baseline.
            body_.tex.pivot = UIWidget.Pivot.Bottom;
            body_.temp_tex.pivot = UIWidget.Pivot.Bottom;
            bool need_change_sprite = need_change_pose || (body_.tex.alpha != color_.a);
            // Pose B gives "body_B".
            string filename = string.Format("body_{0}", new_data.pose_.name);
            RefreshSprite(filename, body_, need_change_sprite, SetTempTextureBody);

            // 頭部
            need_change_sprite = need_change_pose || (head_.tex.alpha != color_.a);
            // The head uses the row entry as the search string unchanged, prefix included.
            filename = face_table[(int)FaceTableIndex.kPoseTableIndexHead];
            RefreshSprite(filename, head_, need_change_sprite, SetTempTextureHead);

            // 目
            need_change_sprite = need_change_pose || (pose_data_.pose_.face_id != new_data.pose_.face_id) || (eyes_.tex.alpha != color_.a);
            need_change_sprite |= !(ConvEyesId(pose_data_) == ConvEyesId(new_data));
            // "{0:00}" pads to at least two digits: 5 gives "eyes_05", and the player number 137
            // gives "eyes_137".
            filename = string.Format("eyes_{0:00}", ConvEyesId(new_data));
            RefreshSprite(filename, eyes_, need_change_sprite, SetTempTextureEyes);

            // 口
            need_change_sprite = need_change_pose || (pose_data_.pose_.face_id != new_data.pose_.face_id) || (mouth_.tex.alpha != color_.a);
            need_change_sprite |= !(ConvEyesId(pose_data_) == ConvEyesId(new_data));
            need_change_sprite |= !(ConvMouthId(pose_data_) == ConvMouthId(new_data));
            filename = string.Format("mouth_{0:00}", ConvMouthId(new_data));
            RefreshSprite(filename, mouth_, need_change_sprite, SetTempTextureMouth);

            // パーツ
            need_change_sprite = need_change_pose || (parts_.tex.alpha != color_.a);
            filename = string.Format("parts_{0}", new_data.pose_.name);
            RefreshSprite(filename, parts_, need_change_sprite, SetTempTextureParts);

            // 髪(前)
            need_change_sprite = need_change_pose || (pose_data_.hair_id_ != new_data.hair_id_) || (f_hair_.tex.alpha != color_.a);
            // Hair id 7 gives "hair_f_07"; back hair below uses the same id.
            filename = string.Format("hair_f_{0:00}", new_data.hair_id_);
            RefreshSprite(filename, f_hair_, need_change_sprite, SetTempTextureHairF);

            // 髪(後)
            need_change_sprite = need_change_pose || (pose_data_.hair_id_ != new_data.hair_id_) || (b_hair_.tex.alpha != color_.a);
            filename = string.Format("hair_b_{0:00}", new_data.hair_id_);
            RefreshSprite(filename, b_hair_, need_change_sprite, SetTempTextureHairB);
            // Set before the loads finish, so comparisons made while waiting already see the new
            // pose.
            pose_data_ = new_data;
            // Every layer load must finish so texture_temp_ holds each result before the textures
            // are applied.
            while (IsBusyCoroutine())
            {
                yield return 0;
            }

            // テクスチャ更新
            SetupTexture("body", body_, new_data.pose_.pose_id);
            SetupTexture("head", head_, new_data.pose_.pose_id);
            SetupTexture("eyes", eyes_, new_data.pose_.pose_id);
            SetupTexture("mouth", mouth_, new_data.pose_.pose_id);
            SetupTexture("parts", parts_, new_data.pose_.pose_id);
            SetupTexture("eye_color", eye_color_, new_data.pose_.pose_id);
            SetupTexture("f_hair", f_hair_, new_data.pose_.pose_id);
            SetupTexture("b_hair", b_hair_, new_data.pose_.pose_id);

            // Waits for every fade to end before clearing refresh_.
            while (IsBusyCoroutine())
            {
                yield return 0;
            }
            refresh_ = false;
        }

        // スプライトを更新
        void RefreshSprite(string filename, CharacterSpriteData data, bool ncs, StoryManagerBase.OnLoadTextureDataCallback callback)
        {
            // Takes the first list entry, in file order, that contains the search string, so
            // "eyes_05" also matches a longer name that contains it.
            string found_file_name = file_list_.Find(delegate(string f) { return f.Contains(filename); } );
            
            if (!string.IsNullOrEmpty(found_file_name))
            {
                LoadImage(found_file_name, callback);
            } else {
                // When no file exists, the callback runs at once with an empty name and null
                // texture; SetupTexture then fades the layer to nothing.
                callback(string.Empty, null);
            }
        }

        // 表情差分番号を取得
        public int ConvEyesId()
        {
            return ConvEyesId(pose_data_);
        }
        /// <summary>
        /// The eyes entry is parsed before branching, so even for mobs an existing row's entry must
        /// parse. For the player it returns 56 × eye id + 7 × eye colour + table index; eye id 2,
        /// colour 3 and index 4 give 112 + 21 + 4 = 137.
        /// </summary>
        int ConvEyesId(PoseData pose_data)
        {
            string[] face_table = GetFaceTable(pose_data.pose_.pattern);
            int eyes_index;
            if (face_table != null && face_table.Length > 0)
            {
                eyes_index = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexEyes].Replace(cpk_root_name + "_eyes_", string.Empty));
            }
            else
            {
                eyes_index = 0;
            }
            if (cpk_root_name.Contains("mob"))
            {
                return pose_data.eye_id_;
            }
            else if (cpk_root_name.Contains("player"))
            {
                int eye_color_offset = 56 * pose_data.eye_id_;
                int eye_id_offset = 7 * pose_data.eye_color_id_;
                return eye_color_offset + eye_id_offset + eyes_index;
            }
            else
            {
                return eyes_index;
            }
        }

        // 口の差分番号を取得
        public int ConvMouthId()
        {
            return ConvMouthId(pose_data_);
        }
        /// <summary>
        /// Uses the same row parsing; Length &gt; 1 guards index 1.
        /// </summary>
        int ConvMouthId(PoseData pose_data)
        {
            string[] face_table = GetFaceTable(pose_data.pose_.pattern);
            int mouth_index;
            if (face_table != null && face_table.Length > 1)
            {
                mouth_index = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexMouth].Replace(cpk_root_name + "_mouth_", string.Empty));
            }
            else
            {
                mouth_index = 0;
            }

            if (cpk_root_name.Contains("mob"))
            {
                return pose_data.mouth_id_;
            }
            else if (cpk_root_name.Contains("player"))
            {
                // The player's mouth number equals its eye number, so mouth files are numbered in
                // step with eye files.
                return ConvEyesId(pose_data);
            }
            else
            {
                return mouth_index;
            }
        }

        // 目の色の差分番号を取得
        public int ConvEyeColorId()
        {
            return ConvEyeColorId(pose_data_);
        }
        /// <summary>
        /// For the player this is the same formula as ConvEyesId, so both return equal values;
        /// other non-mob characters read row index 4 when the row is long enough.
        /// </summary>
        int ConvEyeColorId(PoseData pose_data)
        {
            string[] face_table = GetFaceTable(pose_data.pose_.pattern);
            if (cpk_root_name.Contains("mob"))
            {
                return pose_data.eye_color_id_;
            }
            else if (cpk_root_name.Contains("player"))
            {
                int eyes_index;
                if (face_table != null && face_table.Length > 0)
                {
                    eyes_index = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexEyes].Replace(cpk_root_name + "_eyes_", string.Empty));
                }
                else
                {
                    eyes_index = 0;
                }

                int eye_color_offset = 7 * pose_data.eye_color_id_;
                int eye_id_offset = pose_data.eye_id_ * 7 * 8;
                return eye_id_offset + eye_color_offset + eyes_index;
            }
            else
            {
                int eye_color_index;
                if (face_table != null && face_table.Length > (int)FaceTableIndex.kPoseTableIndexEyesColor)
                {
                    eye_color_index = int.Parse(face_table[(int)FaceTableIndex.kPoseTableIndexEyesColor].Replace(cpk_root_name + "_eye_color_", string.Empty));
                }
                else
                {
                    eye_color_index = 0;
                }
                return eye_color_index;
            }
        }


        // ファイルリスト作成
        private void SetupFileList(string filename, string text)
        {
            // Normalises CRLF endings and drops blank lines, including the one left after a
            // trailing newline.
            string[] result = text.Replace("\r\n", "\n").Split('\n');
            file_list_ = new List<string>();
            foreach (string s in result)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    file_list_.Add(s);
                }
            }
        }

        // 差分テーブル
        void SetupPoseTable(string filename, string text)
        {
            // Each non-empty line must hold a colon, since data[1] is read, and a unique key,
            // since Hashtable.Add throws on duplicates. For example,
            // "A1:n_eyes_01,n_mouth_02,n_head_00,n_hair_f_01,n_eye_color_00" maps "A1" to a
            // five-entry row in FaceTableIndex order.
            string[] result = text.Replace("\r\n", "\n").Split('\n');
            pose_table_ = new Hashtable();
            foreach (var s in result)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    string[] data = s.Split(':');
                    // Only the first row can become the default, and only when none was set in the
                    // inspector.
                    if (pose_table_.Count == 0 && string.IsNullOrEmpty(default_pattern_))
                    {
                        default_pattern_ = data[0];
                    }
                    pose_table_.Add(data[0], data[1].Split(','));
                }
            }
        }

        // テクスチャを更新する
        void SetupTexture(string key, CharacterSpriteData sprite_data, int new_pose_id)
        {
            // A key no callback added returns null, which both casts accept.
            string filename = (string)texture_temp_[key + "_name"];
            Texture texture = (Texture)texture_temp_[key + "_tex"];
            SetupTexture(filename, texture, sprite_data, new_pose_id);
        }

        void SetupTexture(string filename, Texture texture, CharacterSpriteData sprite_data, int new_pose_id)
        {
            // An empty name, meaning no file, fades to an empty layer; a texture fades to that
            // texture. A non-empty name with a null texture leaves the layer unchanged.
            if (filename == string.Empty || texture != null)
            {
                CreateCoroutine(SetupTextureCoroutine(texture, sprite_data, new_pose_id));
            }
        }
        IEnumerator SetupTextureCoroutine(Texture texture, CharacterSpriteData sprite_data, int new_pose_id)
        {
            var main = sprite_data.tex;
            var temp = sprite_data.temp_tex;
            // Rotates ownership: the texture shown until now becomes the outgoing one, and the one
            // already outgoing from an interrupted fade is destroyed now.
            var last_temp_tex = sprite_data.temp_res_;
            sprite_data.temp_res_ = sprite_data.res_;
            sprite_data.res_ = texture;
            if (last_temp_tex != null) 
            {
                Destroy(last_temp_tex);
            }

            // The companion takes over the current look of the main widget, hidden until the fade
            // loop enables it.
            temp.depth = main.depth;
            temp.width = main.width;
            temp.height = main.height;
            temp.color = color_;
            temp.mainTexture = main.mainTexture;
            temp.enabled = false;
            
            // A null texture gives a zero-sized widget.
            main.width = (texture != null) ? texture.width : 0;
            main.height = (texture != null) ? texture.height : 0;
            main.color = color_;
            main.alpha = 0.0f;
            main.mainTexture = texture;
            main.enabled = false;
            
            Transform main_trans = main.transform;
            Transform temp_trans = temp.transform;
            // The companion moves to the main widget's current anchor, so the outgoing image stays
            // where it was while the main widget moves.
            temp_trans.parent = main_trans.parent;
            temp_trans.localPosition = Vector3.zero;
            temp_trans.localRotation = Quaternion.identity;
            temp_trans.localScale = Vector3.one;

            // The pose chooses the anchor by modulo: with 3 anchors, pose E (id 4) uses anchor 1.
            main_trans.parent = sprite_data.pos_list_[new_pose_id % sprite_data.pos_list_.Count];
            main_trans.localPosition = Vector3.zero;
            main_trans.localRotation = Quaternion.identity;
            main_trans.localScale = Vector3.one;

            // Over one second, main alpha rises while the companion's falls. At 0.25 seconds with
            // color_ alpha 0.8, main is 0.2 and companion 0.6. Mathf.Min makes rate reach exactly
            // 1, ending the loop.
            float fade_time = 1.0f;
            float elapsed = 0.0f;
            float rate = 0.0f;
            while (rate != 1.0f)
            {
                elapsed += Time.deltaTime;
                rate = Mathf.Min(elapsed / fade_time, 1.0f);
                main.alpha = rate * color_.a;
                temp.alpha = (1.0f - rate) * color_.a;
                main.enabled = true;
                temp.enabled = true;
                yield return 0;
            }

            // The outgoing texture is destroyed only after it is fully faded out.
            if (sprite_data.temp_res_ != null) 
            {
                Destroy(sprite_data.temp_res_);
            }
            sprite_data.temp_res_ = null;
            temp.mainTexture = null;
            OnEndCoroutine();
        }

        // テンポラリー


        void SetTempTextureBody(string filename, Texture result)
        {
            // Add throws if the key already exists, so each layer's callback may run at most once
            // per refresh.
            string key = "body";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }

        void SetTempTextureHead(string filename, Texture result)
        {
            string key = "head";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }

        void SetTempTextureEyes(string filename, Texture result)
        {
            string key = "eyes";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }
        void SetTempTextureMouth(string filename, Texture result)
        {
            string key = "mouth";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }

        void SetTempTextureParts(string filename, Texture result)
        {
            string key = "parts";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }

        void SetTempTextureEyeColor(string filename, Texture result)
        {
            string key = "eye_color";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }

        void SetTempTextureHairF(string filename, Texture result)
        {
            string key = "f_hair";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }

        void SetTempTextureHairB(string filename, Texture result)
        {
            string key = "b_hair";
            texture_temp_.Add(key + "_tex", result);
            texture_temp_.Add(key + "_name", filename);
        }

        // テキストをロード
        private void LoadText(string filename, StoryManagerBase.OnLoadTextDataCallback callback)
        {
            CreateCoroutine(LoadTextCoroutine(filename, callback));
        }

        // テキストをロード(コルーチン)
        IEnumerator LoadTextCoroutine(string filename, StoryManagerBase.OnLoadTextDataCallback callback)
        {
            // Paths are relative to the character's archive folder, for example
            // "<name>/file_list.txt".
            var func = base_manager_.LoadTextDataCoroutine(cpk_root_name + "/" + filename, callback);
            yield return StartCoroutine(func);
            OnEndCoroutine();
        }

        // 画像をロード
        private void LoadImage(string filename, StoryManagerBase.OnLoadTextureDataCallback callback)
        {
            CreateCoroutine(LoadImageCoroutine(filename, callback));
        }

        // 画像をロード(コルーチン)
        IEnumerator LoadImageCoroutine(string filename, StoryManagerBase.OnLoadTextureDataCallback callback)
        {
            var func = base_manager_.LoadTextureDataCoroutine(cpk_root_name + "/" + filename, callback);
            yield return StartCoroutine(func);
            OnEndCoroutine();
        }

        // コルーチン生成
        private void CreateCoroutine(IEnumerator function)
        {
            // Incremented before starting because StartCoroutine runs until the first yield at
            // once. A routine finishing without yielding would otherwise decrement first, and the
            // clamp would lose the count.
            ++coroutine_queue_count_;
            StartCoroutine(function);
        }

        // コルーチン終了
        private void OnEndCoroutine()
        {
            --coroutine_queue_count_;
            // The clamp keeps the counter from going below zero.
            coroutine_queue_count_ = Mathf.Max(coroutine_queue_count_, 0);
        }

        // コルーチン処理中か
        private bool IsBusyCoroutine()
        {
            return (coroutine_queue_count_ > 0);
        }

        // スプライトデータ格納領域を解放
        void DestroySpriteData(CharacterSpriteData sprite_data)
        {
            // Unhooks textures from both widgets before destroying them. Reading temp_tex here
            // creates the companion widget if it was missing.
            if (sprite_data.tex != null)
            {
                sprite_data.tex.mainTexture = null;
            }
            if (sprite_data.temp_tex != null)
            {
                sprite_data.temp_tex.mainTexture = null;
            }

            if (sprite_data.res_ != null)
            {
                Destroy(sprite_data.res_);
                sprite_data.res_ = null;
            }
            if (sprite_data.temp_res_ != null)
            {
                Destroy(sprite_data.temp_res_);
                sprite_data.temp_res_ = null;
            }
        }

        // objectの破棄
        public void DestroyData()
        {
            // Destroys textures first, then drops every reference. Objects in the scene are not
            // destroyed here.
            DisposeResources();
            root_ = null;
            collider_ = null;
            base_manager_ = null;
            body_.Delete();
            head_.Delete();
            eyes_.Delete();
            mouth_.Delete();
            parts_.Delete();
            eye_color_.Delete();
            f_hair_.Delete();
            b_hair_.Delete();
            if (file_list_ != null) 
            { 
                file_list_.Clear(); 
            }
            if (texture_temp_ != null)
            {
                texture_temp_.Clear();
            }
            if (pose_table_ != null)
            {
                pose_table_.Clear();
            }
        }
    }
}
