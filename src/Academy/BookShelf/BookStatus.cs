namespace Academy.BookShelf
{
    /// <summary>
    /// Story status as the story/info API sends it (Episode.status): 0 locked, 1 open and unread, 2 read.
    /// </summary>
    public enum BookStatus
    {
        None,
        Open,
        ReadEnd,
    }
}
