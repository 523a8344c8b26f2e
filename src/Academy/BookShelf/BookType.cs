namespace Academy.BookShelf
{
    /// <summary>
    /// Episode type as the story/info API sends it (Episode.battleFlag): 0 a story, 1 a battle.
    /// </summary>
    public enum BookType
    {
        ADV,
        Battle,
    }
}
