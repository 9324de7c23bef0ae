/*
 * Carries one exam question for a client: the exam token and timing, the question count, number,
 * id, text and type, options A to D, and SelectedAnswer, or an ErrorMessage. Every field, counts
 * and times included, is a string.
 */
namespace AdminPanelAPI.Models.POS
{
    public class ExamResponse
    {
        public string Examtoken { get; set; }
        public string Duration { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string TotalQuestion { get; set; }
        public string QuestionID { get; set; }
        public string QuestionNumber { get; set; }
        public string QuestionText { get; set; }
        public string QuestionType { get; set; }
        public string OptionA { get; set; }
        public string OptionB { get; set; }
        public string OptionC { get; set; }
        public string OptionD { get; set; }
        public string SelectedAnswer { get; set; }
        public string ErrorMessage { get; set; }
    }
}
