/*
 * Exercises, over HTTP and with rows put straight into the databases, the POS training and exam
 * flows and the corporate booking flows: the mailed training OTP and its session token, slides
 * with time spent, exams drawn from a question bank, booking-limit checks and approval requests,
 * the emulation OTP, corporate staff, and enquiry fare mark-ups. Each test signs in a fresh staff
 * user and seeds its own rows under unique codes. Training calls need a session token from
 * VerifyTrainingOTP, and exam moves need the token returned by StartExam. Calls that fail return a
 * bare message string or an object with ErrorMessage or ErrorCode.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // POS training by a mailed OTP, its slides and progress, the exams; corporate booking limits, the
    // emulation OTP, corporate staff and fare mark-ups.
    public class PosTrainingCorporateBookingTests
    {
        /// <summary>
        /// Appends the first ten hex characters of a new GUID to the prefix, so the codes, module
        /// names and mail addresses of separate runs don't collide.
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Creates a new staff row with the EXECUTIVE role and a known password, then signs it in
        /// to get a bearer token for the calls that follow.
        /// </summary>
        private static async Task<(string Userid, string Token)> SignIn()
        {
            string userid = Db.NewStaff("Pw-pos-1", "EXECUTIVE");
            return (userid, await Site.Token(userid, "Pw-pos-1"));
        }

        /// <summary>
        /// Every endpoint here sits under api/Login/; only the reply body is returned, parsed as
        /// JSON, whether it is an object, an array or a bare string.
        /// </summary>
        private static async Task<JToken> Post(string route, object body, string token) => (await Site.PostJson("api/Login/" + route, body, token)).Body;

        // A module of three slides (text bytes, a video, a picture on disk) shared with the user; its ModuleID.
        private static int Module(string userid, string slideFile)
        {
            // The module has a Duration of 2, and the training tests measure pending time against
            // it; LAST_INSERT_ID returns the new row's ModuleID.
            int id = Convert.ToInt32(Db.Scalar("INSURANCE", "INSERT INTO POS_TrainingModules (ModuleCode, ModuleName, Duration) VALUES (@c, 'Motor basics', 2); SELECT LAST_INSERT_ID()", ("@c", Unique("M"))));
            // Slide 1 carries its text in SlideData, slide 2 has Isvideo set and a video URL, and
            // slide 3 takes its content from the file at @f; the last statement shares the module
            // with the user, which VerifyTrainingOTP needs before it will open a session.
            Db.Scalar("INSURANCE", "INSERT INTO POS_TrainingModuleTopics (moduleid, slideno, TopicName, Isvideo, SlidePath, SlideData) VALUES " +
                "(@m, 1, 'Intro', 0, '', 'slide one'), (@m, 2, 'Claims', 1, 'https://videos.example/claims.mp4', NULL), (@m, 3, 'Renewals', 0, @f, NULL); " +
                "INSERT INTO TrainingsSharedWithPOS (userid, ModuleID) VALUES (@u, @m)", ("@m", id), ("@f", slideFile), ("@u", userid));
            return id;
        }

        // A training session opened with an OTP the test put on the staff row; its token.
        private static async Task<string> Session(string userid, string token)
        {
            // Writes a known OTP straight onto the staff row, so no mail has to be awaited; each
            // call opens a new session and returns its token.
            Db.Scalar("INSURANCE", "UPDATE staff SET OTP = '424242' WHERE userid = @u", ("@u", userid));
            return (string)(await Post("VerifyTrainingOTP", new { Userid = userid, OTP = "424242" }, token))["TrainingToken"][0]["Token"];
        }

        private static int Count(string database, string sql, string key) => Convert.ToInt32(Db.Scalar(database, sql, ("@k", key)));

        [Fact]
        public async Task TrainingLoginByAnOtpSentByMail()
        {
            var (userid, token) = await SignIn();
            // The module is shared first, because without a shared training the OTP is refused
            // with "Training Not Assigned".
            Module(userid, "");
            JToken sent = await Post("GenerateTrainingOTP", new { Userid = userid }, token);
            Assert.Equal(0, (int)sent["ErrorCode"]);
            // The mail is picked up from a per-user "new" folder under the site's run directory.
            string folder = Path.Combine(Site.Root, ".run", "mail", userid, "new");
            // Polls up to 100 times at 100 ms, about ten seconds, for the mail file, because the
            // mail may still be on its way when the request returns.
            for (int i = 0; i < 100 && !(Directory.Exists(folder) && Directory.GetFiles(folder).Any()); i++)
                await Task.Delay(100);
            // Single makes the test fail unless exactly one mail is in the folder.
            string mail = File.ReadAllText(Directory.GetFiles(folder).Single());
            Assert.Contains("Subject: Your Verification Code For Online POS Training", mail);

            // The OTP is the six digits shown in bold in the mail body.
            string otp = Regex.Match(mail, @"<b>(\d{6})</b>").Groups[1].Value;
            JToken verified = await Post("VerifyTrainingOTP", new { Userid = userid, OTP = otp }, token);
            Assert.Equal("Motor basics", (string)verified["TrainingStatus"].Single()["modulename"]);
            // The token in the reply has to match the one now stored on the staff row.
            Assert.Equal(Db.Scalar("INSURANCE", "SELECT TrainingToken FROM staff WHERE userid = @u", ("@u", userid)), (string)verified["TrainingToken"][0]["Token"]);
            // After the generate and verify calls, two log rows of type 'OTP VERIFICATION' are
            // expected for the user.
            Assert.Equal(2, Count("INSURANCE", "SELECT COUNT(*) FROM POS_ActivityLogs WHERE userid = @k AND ActivityType = 'OTP VERIFICATION'", userid));
        }

        [Fact]
        public async Task TrainingShowsSlidesAndRecordsTimeSpent()
        {
            var (userid, token) = await SignIn();
            string picture = Path.Combine(Site.Root, ".run", Unique("slide") + ".png");
            // Writes a small byte file as slide 3, so its Base64 form can be checked below.
            File.WriteAllBytes(picture, new byte[] { 137, 80, 78, 71 });
            int module = Module(userid, picture);
            string session = await Session(userid, token);

            JToken start = await Post("Starttraining", new { Userid = userid, ModuleID = module, TrainingToken = session }, token);
            Assert.Equal(3, (int)start["TotalSlides"]);
            Assert.Equal(1, (int)start["SlideNumber"]);
            // Slide 1 has no file, so its stored text comes back Base64-encoded.
            Assert.Equal(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("slide one")), (string)start["Slide_Base64string"]);
            // At the start all three topics are pending, in slide order.
            Assert.Equal(new[] { "Intro", "Claims", "Renewals" }, start["TopicsPending"].Select(t => (string)t["Topicname"]));

            // Moving NEXT from slide 1 returns slide 2, the video, with its URL instead of Base64
            // data; 3 min 20 s is posted as the time spent on slide 1.
            JToken video = await Post("BindSlides", new { Userid = userid, ModuleID = module, TrainingToken = session, SlideNumber = 1, InputType = "NEXT", Min = "3", Seconds = "20" }, token);
            Assert.Equal("https://videos.example/claims.mp4", (string)video["Video_Path"]);
            Assert.True((bool)video["IsVideo"]);
            JToken third = await Post("BindSlides", new { Userid = userid, ModuleID = module, TrainingToken = session, SlideNumber = 2, InputType = "NEXT", Min = "65", Seconds = "50" }, token);
            // Slide 3 comes back as the Base64 of the four bytes written above.
            Assert.Equal("iVBORw==", (string)third["Slide_Base64string"]);
            // The completed time reflects only the first step: 3 min 20 s with the seconds dropped
            // is 00:03:00. The 65 min 50 s posted with this step isn't counted in it yet.
            Assert.Equal("00:03:00", (string)third["CompletedTime"]);

            JToken resumed = await Post("Starttraining", new { Userid = userid, ModuleID = module, TrainingToken = session }, token);
            Assert.Equal(2, (int)resumed["SlideNumber"]);
            // Completed time totals both steps: 3 min 20 s plus 65 min 50 s is 69 min 10 s, shown
            // as 01:09:00. The pending time is the module's 2 hours, 120 minutes, less 69, so
            // 00:51:00.
            Assert.Equal("01:09:00", (string)resumed["CompletedTime"]);
            Assert.Equal("00:51:00", (string)resumed["PendingTime"]);
            // Each done topic shows its own time in hours and minutes: Intro 3 min, and Claims 65
            // min as 1 hour 5 min.
            Assert.Equal("Intro:0:3,Claims:1:5", string.Join(",", resumed["TopicsDone"].Select(t => t["Topicname"] + ":" + t["Hours"] + ":" + t["Mins"])));
            Assert.Equal("Renewals", (string)resumed["TopicsPending"].Single()["Topicname"]);
        }

        // An exam today of the module's three questions, drawn from a bank of five, that ends at end.
        private static string Exam(string userid, string module, string end = "23:59")
        {
            // Inserts the exam for today with an end time of @end and three questions, plus a bank
            // of five questions (rows 1 to 5 of seq_1_to_5) for the module, each with 'C' as its
            // correct answer.
            string exam = Unique("EX");
            Db.Scalar("INSURANCE", "INSERT INTO ExamsSharedWithPOS (userid, ExamRefCode, ModuleCode, ExamDate, ExamTime, EndTime, Duration, TotalQuestions) " +
                "VALUES (@u, @e, @m, CURDATE(), '10:00', @end, 60, 3); INSERT INTO ExamQuestions (sno, ModuleCode, Question, optionA, optionB, optionC, optionD, CorrectAns) " +
                "SELECT s.seq, @m, CONCAT('Question ', s.seq), 'Third party', 'Own damage', 'Both', 'None', 'C' FROM seq_1_to_5 s", ("@u", userid), ("@e", exam), ("@m", module), ("@end", end));
            return exam;
        }

        /// <summary>
        /// Logs an answer to a question directly as an ExamLogs row; result is the mark stored for
        /// that answer.
        /// </summary>
        private static void Answer(string userid, string exam, int question, string answer, int result)
        {
            Db.Scalar("INSURANCE", "INSERT INTO ExamLogs (ExamRefCode, QuestionType, QuestionRefno, AnswerSelected, SelectionTime, userid, CorrectAns, result) " +
                "VALUES (@e, 'OBJECTIVE', @q, @a, NOW(), @u, 'C', @r)", ("@e", exam), ("@q", question.ToString()), ("@a", answer), ("@u", userid), ("@r", result));
        }

        [Fact]
        public async Task AnExamDrawsItsQuestionsAndShowsTheAnswersKept()
        {
            var (userid, token) = await SignIn();
            string module = Unique("MC");
            string exam = Exam(userid, module);
            // An exam scheduled for today is listed for the user before it starts.
            Assert.Equal(exam, (string)(await Post("GetExamList", new { Userid = userid }, token))["Table"].Single()["ExamRefCode"]);

            JToken first = await Post("StartExam", new { Userid = userid, ExamRefCode = exam, ModuleCode = module }, token);
            Assert.Equal("", (string)first["ErrorMessage"]);
            Assert.Equal("3", (string)first["TotalQuestion"]);
            Assert.Equal("1", (string)first["QuestionNumber"]);
            Assert.StartsWith("Question ", (string)first["QuestionText"]);
            // StartExam assigns three distinct questions out of the bank of five.
            Assert.Equal(3, Count("INSURANCE", "SELECT COUNT(DISTINCT RecnumQues) FROM ExamQuestionsAssigned WHERE examrefcode = @k", exam));

            // Logs answer B for question 2 before moving there, so BindQuestion has a kept answer
            // to show.
            Answer(userid, exam, 2, "B", 25);
            // Moving NEXT needs the Examtoken that StartExam returned.
            var move = new { Userid = userid, ExamRefCode = exam, ModuleCode = module, QuestionNumber = "1", InputType = "NEXT", ExamToken = (string)first["Examtoken"] };
            JToken second = await Post("BindQuestion", move, token);
            Assert.Equal("2", (string)second["QuestionNumber"]);
            Assert.Equal("B", (string)second["SelectedAnswer"]);
            Assert.Equal("Own damage", (string)second["OptionB"]);

            JToken finished = await Post("FinishExam", new { Userid = userid, ExamRefCode = exam }, token);
            // FinishExam reports 20 marks and Qualified, while the exam list below shows the
            // logged 25.
            Assert.Equal("20", (string)finished["Marksobtained"]);
            Assert.Equal("Qualified", (string)finished["Result"]);
            Assert.Equal(1, Count("INSURANCE", "SELECT COUNT(*) FROM POS_ActivityLogs WHERE TrainingSession = @k AND ActivityType = 'EXAM FINISHED'", exam));
            JToken done = (await Post("GetExamList", new { Userid = userid }, token))["Table"].Single();
            Assert.Equal("COMPLETED|25|QUALIFIED", string.Join("|", done["examstatus"], done["MarksObtained"], done["Result"]));
            // AssignExam answers with the bare string SUCCESS.
            Assert.Equal("SUCCESS", (string)await Post("AssignExam", new { Userid = userid }, token));
        }

        [Fact]
        public async Task CorporateBookingBeyondTheLimitByAnEmulationOtp()
        {
            var (userid, token) = await SignIn();
            string corporate = Unique("corp") + "@example.com";
            Db.Scalar("CommonDB_For_UI", "INSERT INTO BookingLimits (Userid, Product, BookingLimit) VALUES (@k, 'FLIGHT', 50000), (@k, 'HOTEL', 8000)", ("@k", corporate));

            // Checks 62000 against the emulated corporate's FLIGHT limit of 50000: ErrorCode 1
            // marks it as over the limit, and DiffAmount is 62000 - 50000 = 12000.
            JToken check = (await Post("Validate_ReqLimit", new { Userid = userid, EmulateID = corporate, Product = "FLIGHT", Value = "62000" }, token))["Table"][0];
            Assert.Equal(1, (int)check["ErrorCode"]);
            Assert.Equal(12000m, (decimal)check["DiffAmount"]);
            // The request for approval is stored under the corporate's id as PENDING with the
            // 12000 difference.
            Assert.Equal("Request Generated For Approval", (string)await Post("RequestBookingLimit", new { Userid = userid, EmulateID = corporate, Product = "FLIGHT", BookingAmount = 62000, DiffAmount = 12000 }, token));
            Assert.Equal(1, Count("CommonDB_For_UI", "SELECT COUNT(*) FROM BookingLimitRequests WHERE Userid = @k AND Diffamt = 12000 AND Status = 'PENDING'", corporate));

            Assert.Equal("OTP Generated Successfully..", (string)await Post("GenerateOTP", new { Userid = userid, EmulateUserId = corporate, Product = "FLIGHT" }, token));
            // The emulation OTP is read from the database rather than from a mail.
            string otp = (string)Db.Scalar("CommonDB_For_UI", "SELECT OTPSent FROM EmulationOTP WHERE Userid = @k", ("@k", corporate));
            JToken loaded = await Post("VerifyOTP", new { Userid = userid, EmulateID = corporate, Product = "FLIGHT", OTP = otp }, token);
            // After VerifyOTP the permissions name the signed-in user as the one emulating, and
            // all of the corporate's limits come back.
            Assert.Equal(userid, (string)loaded["Permissions"].Single()["EmulateBy"]);
            Assert.Equal("FLIGHT:50000.00,HOTEL:8000.00", string.Join(",", loaded["Booking Limits"].Select(l => l["Product"] + ":" + ((decimal)l["BookingLimit"]).ToString("0.00"))));

            // For a multi-row insert, MySQL's LAST_INSERT_ID gives the id of the first row, so
            // staff is Ravi Kumar's RecordID.
            object staff = Db.Scalar("PTS_B2B", "INSERT INTO CorporateStaff (Userid, StaffName, Designation) VALUES (@k, 'Ravi Kumar', 'Manager'), (@k, 'Meena S', 'Analyst'); SELECT LAST_INSERT_ID()", ("@k", corporate));
            // An empty RecordID lists all staff of the corporate; a RecordID selects only that
            // row.
            Assert.Equal(2, (await Post("GetCorporateStaff", new { Userid = userid, EmulateID = corporate, RecordID = "" }, token))["Table"].Count());
            Assert.Equal("Ravi Kumar", (string)(await Post("GetCorporateStaff", new { Userid = userid, EmulateID = corporate, RecordID = staff.ToString() }, token))["Table"].Single()["StaffName"]);

            string recent = Unique("ENQ"), older = Unique("ENQ");
            // One enquiry was made a minute ago and one an hour ago, so that the list filtered by
            // time can be checked.
            Db.Scalar("TRAVELSAPI", "INSERT INTO Enquiries (Enquiryno, Userid, Product, Origin, Destination, Fare, CreationTime) VALUES " +
                "(@r, @k, 'FLIGHT', 'DEL', 'BOM', 4500, @now), (@o, @k, 'FLIGHT', 'DEL', 'GOI', 5200, @old)",
                ("@r", recent), ("@o", older), ("@k", userid), ("@now", DateTime.Now.AddMinutes(-1)), ("@old", DateTime.Now.AddHours(-1)));
            // Puts a FIXED mark-up of 350 on the basic fare of the recent enquiry for the carrier
            // code AI.
            Assert.Equal("Success", (string)await Post("UpdateDynamicFare", new { Userid = userid, Enquiryno = recent, Value = "350", AddIn = "BASIC", CalcType = "FIXED", AirCode = "AI" }, token));
            JToken list = await Post("GetEnquiryList", new { Userid = userid, Enquiryno = "" }, token);
            // With no enquiry number only the recent enquiry is listed, and Table1 holds its 350
            // mark-up.
            Assert.Equal(recent, (string)list["Table"].Single()["Enquiryno"]);
            Assert.Equal(350m, (decimal)list["Table1"].Single()["Amount"]);
            // Asking for the older enquiry by its number still returns it.
            Assert.Equal("GOI", (string)(await Post("GetEnquiryList", new { Userid = userid, Enquiryno = older }, token))["Table"].Single()["Destination"]);
        }

        [Fact]
        public async Task WrongOrExpiredOtpsAreRefused()
        {
            var (userid, token) = await SignIn();
            Module(userid, "");
            // A wrong training OTP gets a bare message and a log row with its own remark.
            Assert.Equal("Wrong OTP Entered", (string)await Post("VerifyTrainingOTP", new { Userid = userid, OTP = "000000" }, token));
            Assert.Equal(1, Count("INSURANCE", "SELECT COUNT(*) FROM POS_ActivityLogs WHERE userid = @k AND Remarks = 'Wrong OTP Entered For POS Training'", userid));

            string corporate = Unique("corp") + "@example.com";
            Task<JToken> Verify(string product, string code) => Post("VerifyOTP", new { Userid = userid, EmulateID = corporate, Product = product, OTP = code }, token);
            await Post("GenerateOTP", new { Userid = userid, EmulateUserId = corporate, Product = "HOTEL" }, token);
            string otp = (string)Db.Scalar("CommonDB_For_UI", "SELECT OTPSent FROM EmulationOTP WHERE Userid = @k", ("@k", corporate));
            // The code sent is always one that differs from the real OTP, so the call can't
            // succeed by chance.
            Assert.Empty(await Verify("HOTEL", otp == "000000" ? "111111" : "000000"));
            // The right code for another product is refused as well: the OTP is bound to the
            // product it was generated for.
            Assert.Empty(await Verify("FLIGHT", otp));
            // Moving the creation time back two minutes makes the OTP expired, so the right code
            // is refused.
            Db.Scalar("CommonDB_For_UI", "UPDATE EmulationOTP SET CreationTime = CreationTime - INTERVAL 2 MINUTE WHERE Userid = @k", ("@k", corporate));
            Assert.Empty(await Verify("HOTEL", otp));

            await Post("GenerateOTP", new { Userid = userid, EmulateUserId = corporate, Product = "HOTEL" }, token);
            // Takes the newest OTP that hasn't been verified yet, since the earlier row is still
            // in the table.
            otp = (string)Db.Scalar("CommonDB_For_UI", "SELECT OTPSent FROM EmulationOTP WHERE Userid = @k AND VerifyTime IS NULL ORDER BY Recnumber DESC LIMIT 1", ("@k", corporate));
            Assert.NotEmpty(await Verify("HOTEL", otp));
            // The same code can't be used a second time.
            Assert.Empty(await Verify("HOTEL", otp));
        }

        [Fact]
        public async Task TrainingAndExamSessionRules()
        {
            var (userid, token) = await SignIn();
            // With an OTP set but no training shared yet, verification is refused.
            Db.Scalar("INSURANCE", "UPDATE staff SET OTP = '515151' WHERE userid = @u", ("@u", userid));
            Assert.Equal("Training Not Assigned Please Contact To Relationship Manager", (string)await Post("VerifyTrainingOTP", new { Userid = userid, OTP = "515151" }, token));
            int module = Module(userid, "");
            string old = await Session(userid, token);
            // Opening a second session makes the first token stale, and the call with it is
            // refused as a duplicate.
            string session = await Session(userid, token);
            Assert.Equal("Duplicate Session Detected", (string)(await Post("Starttraining", new { Userid = userid, ModuleID = module, TrainingToken = old }, token))["ErrorMessage"]);
            Assert.Equal("No Training Selected", (string)(await Post("BindSlides", new { Userid = userid, ModuleID = 0, TrainingToken = session }, token))["ErrorMessage"]);
            int bare = Convert.ToInt32(Db.Scalar("INSURANCE", "INSERT INTO POS_TrainingModules (ModuleCode, ModuleName, Duration) VALUES (@c, 'No slides yet', 1); SELECT LAST_INSERT_ID()", ("@c", Unique("M"))));
            // A module with no topics, not shared with the user, starts with zero slides instead
            // of an error.
            Assert.Equal(0, (int)(await Post("Starttraining", new { Userid = userid, ModuleID = bare, TrainingToken = session }, token))["TotalSlides"]);
            // A userid that isn't the signed-in one is refused with a bare message.
            Assert.Equal("Invalid User/Session Expired", (string)await Post("GenerateTrainingOTP", new { Userid = "someone@else.example" }, token));

            // A five-digit mobile is rejected before any OTP is generated.
            Db.Scalar("INSURANCE", "UPDATE staff SET Mobile = '98765' WHERE userid = @u", ("@u", userid));
            Assert.Equal("Your Mobile is Invalid Please Update in Your Profile or Contact to Our Support Team", (string)(await Post("GenerateTrainingOTP", new { Userid = userid }, token))["ErrorMessage"]);

            string code = Unique("MC");
            string exam = Exam(userid, code);
            Assert.Equal("", (string)(await Post("StartExam", new { Userid = userid, ExamRefCode = exam, ModuleCode = code }, token))["ErrorMessage"]);
            // A training session token is posted as the exam token, so the move is refused as a
            // duplicate session.
            var move = new { Userid = userid, ExamRefCode = exam, ModuleCode = code, QuestionNumber = "1", InputType = "NEXT", ExamToken = session };
            Assert.Equal("Duplicate Session Detected", (string)(await Post("BindQuestion", move, token))["ErrorMessage"]);
            // The duplicate is logged in Exam_ActivityLogs with the exam reference code as its
            // SessionToken.
            Assert.Equal(1, Count("INSURANCE", "SELECT COUNT(*) FROM Exam_ActivityLogs WHERE SessionToken = @k AND ActivityType = 'DUPLICATE SESSION'", exam));

            // Below the pass mark of 20, the marks are taken up to it.
            Answer(userid, exam, 1, "A", 5);
            // A logged mark of 5 is raised to 20, and the exam counts as Qualified.
            JToken finished = await Post("FinishExam", new { Userid = userid, ExamRefCode = exam }, token);
            Assert.Equal("20", (string)finished["Marksobtained"]);
            Assert.Equal("Qualified", (string)finished["Result"]);
            Assert.Equal("Invalid User", (string)(await Post("FinishExam", new { Userid = "someone@else.example", ExamRefCode = exam }, token))["ErrorMessage"]);

            string ended = Unique("MC");
            // An exam whose end time is 00:00 is already over today, so StartExam refuses it as
            // completed.
            Assert.Equal("Exam Completed", (string)(await Post("StartExam", new { Userid = userid, ExamRefCode = Exam(userid, ended, "00:00"), ModuleCode = ended }, token))["ErrorMessage"]);
        }

        [Fact]
        public async Task BookingLimitsOfTheUserOrTheOneEmulated()
        {
            var (userid, token) = await SignIn();
            // Gives the user a FLIGHT limit of 30000 of its own.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO BookingLimits (Userid, Product, BookingLimit) VALUES (@k, 'FLIGHT', 30000)", ("@k", userid));
            // With no EmulateID the user's own limit applies, and a value equal to the limit
            // counts as within it, with a difference of 0.
            JToken own = (await Post("Validate_ReqLimit", new { Userid = userid, Product = "FLIGHT", Value = "30000" }, token))["Table"][0];
            Assert.Equal("Within Booking Limit", (string)own["Message"]);
            Assert.Equal(0m, (decimal)own["DiffAmount"]);
            // An emulated id with no limits gets a limit of 0, so the whole 1200 is the
            // difference.
            JToken none = (await Post("Validate_ReqLimit", new { Userid = userid, EmulateID = Unique("corp"), Product = "FLIGHT", Value = "1200" }, token))["Table"][0];
            Assert.Equal(0m, (decimal)none["BookingLimit"]);
            Assert.Equal(1200m, (decimal)none["DiffAmount"]);
            // A userid other than the signed-in one gets the bare message "Invalid User".
            Assert.Equal("Invalid User", (string)await Post("Validate_ReqLimit", new { Userid = "someone@else.example", Product = "FLIGHT", Value = "1" }, token));
        }
    }
}
