namespace Academy.BookShelf
{
    /// <summary>
    /// Book look set by BookShelfList.Setup from the episode type and status; the value is also the
    /// number of the book sprite (bookshelf_book_{0:00}). 0 is left for a book of no known type,
    /// and 7 is the tutorial book.
    /// </summary>
    public enum BookCategory
    {
        ADV_OPEN = 1,
        ADV_LOCK,
        ADV_NOT_READABLE,
        BATTLE_OPEN,
        BATTLE_LOCK,
        BATTLE_NOT_READABLE,
    }
}
