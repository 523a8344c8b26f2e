namespace Academy.CharacterDetail
{
    /// <summary>キャラクター詳細の終了通知（表示していたクラスメイトのデータを渡す）</summary>
    public delegate void CharacterDetailEndDelegate(API.ClassMateData in_data);
}
