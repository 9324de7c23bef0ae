/*
 * Mirrors a chat-completion JSON reply: an ID, creation time, model, a list of choices each
 * holding a role and content message, token usage and a fingerprint. Property names are lowercase
 * snake_case, so JSON binding by name matches without attributes.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class Deepseekresponse
    {
        public string id { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword serve as a member name; the member itself is named
        /// object.
        /// </summary>
        public string @object { get; set; }
        /// <summary>
        /// created is an int, so a value beyond Int32 range would fail to bind.
        /// </summary>
        public int created { get; set; }
        public string model { get; set; }
        public List<Choice> choices { get; set; }
        public Usage usage { get; set; }
        public string system_fingerprint { get; set; }
    }
    public class Usage
    {
        public int prompt_tokens { get; set; }
        public int completion_tokens { get; set; }
        public int total_tokens { get; set; }
        public PromptTokensDetails prompt_tokens_details { get; set; }
        public int prompt_cache_hit_tokens { get; set; }
        public int prompt_cache_miss_tokens { get; set; }
    }
    public class Choice
    {
        public int index { get; set; }
        public Message1 message { get; set; }
        /// <summary>
        /// Typed as object, so any JSON value, including null, binds here without a fixed shape.
        /// </summary>
        public object logprobs { get; set; }
        public string finish_reason { get; set; }
    }
    public class Message1
    {
        public string role { get; set; }
        public string content { get; set; }
    }
    public class PromptTokensDetails
    {
        public int cached_tokens { get; set; }
    }

}
