/*
 * Carries a chat group request: the acting user, PerformOn, the kind of request, the group's id,
 * name, description and image, and the members it concerns.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.ChatApp
{
    public class ManageGroupReq
    {
        public string Userid { get; set; }
        public string PerformOn { get; set; }
        public string ReqType { get; set; }
        public string GroupID { get; set; }
        public string GroupName { get; set; }
        public string GroupDescription { get; set; }
        public string Groupimage { get; set; }
        public List<GroupMemberList> MembersList { get; set; }
    }
}
