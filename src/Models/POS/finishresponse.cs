/*
 * Exam completion payload holding the marks, the result, two certificate URLs and an ErrorMessage,
 * all as strings.
 */
using System.Web;

namespace AdminPanelAPI.Models.POS
{
    public class finishresponse
    {
        public string Marksobtained { get; set; }
        public string Result { get; set; }
        public string TrainingCertifcateURL { get; set; }
        public string ExamPassCertifcateURL { get; set; }
        public string ErrorMessage { get; set; }
    }
}
