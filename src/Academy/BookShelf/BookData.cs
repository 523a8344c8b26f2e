/*
 * Serializable record for one episode's book, filled in BookShelfList.Setup and read by BookObject
 * to pick its sprite, badges and click action.
 */
using UnityEngine;
using System;

using Academy.Story;

namespace Academy.BookShelf
{
    [Serializable]
    public class BookData
    {
        public int book_category;

        public int adv_id;

        public BookStatus status;

        public bool can_read;

        public bool latest_flag;

        public bool is_tutorial;

        public bool is_introduce;
    }
}
