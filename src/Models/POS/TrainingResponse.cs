/*
 * Training module progress payload: slide counters, module identity, duration strings, the current
 * slide content as base64 text or as a video path, a status and lists of finished and pending
 * topics.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.POS
{
    public class TrainingStartResponse
    {
        public int TotalSlides { get; set; }
        public int LastSlideViewed { get; set; }
        public string ModuleID { get; set; }
        public string ModuleCode { get; set; }
        public string ModuleName { get; set; }
        public string TotalDuration { get; set; }
        public string CompletedTime { get; set; }
        public string PendingTime { get; set; }
        public int SlideNumber { get; set; }
        public string Slide_Base64string { get; set; }
        /// <summary>
        /// IsVideo and Video_Path sit beside Slide_Base64string, so a consumer reads IsVideo to
        /// decide which of the two content fields to use.
        /// </summary>
        public bool IsVideo {  get; set; } 
        public string Video_Path { get; set; }
        /// <summary>
        /// TrainingStatus starts as PENDING, so a response built without setting it reports pending
        /// rather than null.
        /// </summary>
        public string TrainingStatus { get; set; } = "PENDING";
        public string ErrorMessage { get; set; }
        public List<Topics> TopicsDone { get; set; }
        public List<Topics> TopicsPending { get; set; }

    }
  public class Topics
    {
        public string Topicname { get; set; }
        /// <summary>
        /// A topic's duration is split into separate whole Hours and Mins integers; for example, 90
        /// minutes would be 1 and 30.
        /// </summary>
        public int Hours { get; set; }
        public int Mins { get; set; }
    }
}
