/*
 * Describes a page as a list of components, each with a name, a SortOrder, headings, text and an
 * image link, plus its own items that repeat the heading, text and image fields.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.ChatApp
{
    public class PageContentResp
    {
        public List<ComponentType> components { get; set; }
    }
    public class ComponentType
    {
        public string ComponentName { get; set; }
        public int SortOrder { get; set; }
        public string Heading { get; set; }
        public string SubHeading { get; set; }
        public string Text { get; set; }
        public string ImageURL { get; set; }
        public List<ComponentItems> Items { get; set; }
    }
    public class ComponentItems
    {
        public string Heading { get; set; }
        public string SubHeading { get; set; }
        public string Text { get; set; }
        public string ImageURL { get; set; }
    }
}
