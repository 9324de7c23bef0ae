/*
 * Shapes for reading and changing chat state. ChathistoryResp wraps a list of ChatList
 * conversations, each with its last message, unread count, optional GroupDetails (with nested
 * GroupMembers) or MemberDetails, and its own ChatData messages. The other direction is
 * ManageChats: a user id with ChatListing entries whose ChatMessages flag single messages to
 * remove or star. GroupMemberList flags members to add, remove or make admin.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.ChatApp
{
    public class ChathistoryResp
    {
        public List<ChatList> chats { get; set; }
        public string ErrorMsg { get; set; }
    }
    public class ChatList
    {
        public string ChatListID { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, so ProfID reads as empty until something
        /// sets it.
        /// </summary>
        public string ProfID { get; set; } = "";
        public string Name { get; set; }
        public string ProfImgurl { get; set; }
        public string LastMessage { get; set; }
        public string LastChatTime { get; set; }
        public bool IsGroup { get; set; }
        public string GroupID { get; set; }
        /// <summary>
        /// Defaults to 0, so a chat built without counting shows no unread messages.
        /// </summary>
        public int Unreadcnt {get; set;} = 0;
        public GroupDetails GrpDetails { get; set; }
        public MemberDetails memberDetails { get; set; }
        public List<ChatData> chatdata { get; set; }
    }
    public class ChatData
    {
        public string ChatID { get; set; }
        public string RecName { get; set; }
        public string RecID { get; set; }
        public string RecProfImgurl { get; set; }
        public string ChatType { get; set; }
        public string ChatMessage { get; set; }
        public string ChatTime { get; set; }
        public string SenderName { get; set; }
        public string SenderID { get; set; }
        public string SenderProfImgurl { get; set; }
        public bool IsDelivered { get; set; }
        public bool IsRead { get; set; }
        public string Caption { get; set; }

    }
    public class GroupDetails
    {
        public string GroupName { get; set; }
        public string GroupDescrip { get; set; }
        public string Createdby { get; set; }
        public string Createdon { get; set; }
        public List<GroupMembers> GrpMembers { get; set; }
    }
    public class GroupMembers
    {
        public string MemberID { get; set; }
        public bool IsAdmin { get; set; }
        public string Membername { get; set; }
        public string ProfIMGUrl { get; set; }
    }
    public class MemberDetails
    {
        public string MemberID { get; set; }
        public string MemberName { get; set; }
        public string MemberNumber { get; set; }
        public string LastSeen { get; set; }
        public string ProfImgURL { get; set; }
        public string ProfStatus { get; set; }
        public string StatusUpdateDate { get; set; }
    }
    public class ManageChats
    {
        public string Userid { get; set; }
        public List<ChatListing> chatlist { get; set; }
    }
    public class ChatListing
    {
        public string ChatListID { get; set; }
        public bool IsMuted { get; set; }
        /// <summary>
        /// Defaults to false and sits beside the per-message IsRemove flags in chatMessages, which
        /// act on single messages.
        /// </summary>
        public bool IsRemoveAll { get; set; } = false;
        public List<ChatMessages> chatMessages { get; set; }
    }
    public class ChatMessages
    {
        public string ChatID { get; set; }
        public bool IsRemove { get; set; }
        public bool IsStarred { get; set; }
        
    }
    public class GroupMemberList
    {
        public string MemberID { get; set; }
        public bool IsAdmin { get; set; }
        /// <summary>
        /// IsAdd and IsRemove are independent booleans; this type does not stop both being true for
        /// one member.
        /// </summary>
        public bool IsRemove { get; set; }
        public bool IsAdd { get; set; }
    }
    
}
