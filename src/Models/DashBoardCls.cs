/*
 * Dashboard shape: categories with a sequence number and count, each holding items, and each item
 * holding boxes of description, count and keyword. A display type and error message sit beside
 * them.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DashBoardCls
    {
        public List<Category> category { get; set; }
        public string ErrorMessage { get; set; }
        public string Displaytype { get; set; }
    }
    public class Category
    {
        public string categoryName { get; set; }
        /// <summary>
        /// categorySeqno gives an order, but this type does not sort the list, so consumers sort if
        /// order matters.
        /// </summary>
        public int categorySeqno { get; set; }
        public int categoryCnt { get; set; }
        public List<CategoryITEM> categoryITEMS { get; set; }
    }
    public class CategoryITEM
    {
        public List<CategoryBOX> categorybox { get; set; }
    }
    public class CategoryBOX
    {
        public string Decription { get; set; }
        public int Cnt { get; set; }
        public string Keyword { get; set; }
    }
}
