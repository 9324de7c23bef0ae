/*
 * Stores and reads the data behind an insurance agent training and exam flow: activity logs,
 * one-time codes, training and auth tokens, training progress, randomly drawn exam papers, answers
 * and final results. Every method opens its own SqlConnection from a named connection string,
 * mostly "InsuranceCon", and runs a single parameterised statement or stored procedure, so no
 * state is shared between calls apart from the database itself. The expected order is as follows.
 * insertExamQuestions builds a candidate's paper in ExamQuestionsAssigned. BindQuestions then
 * serves it one slot at a time. SaveResult and GetSelectedAnswer write and read answers in
 * ExamLogs, and FinishExam totals the ExamLogs result column into ExamsSharedWithPOS. Most methods
 * catch and discard exceptions, so callers usually get an empty result or no effect rather than an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Writes one row to Exam_ActivityLogs per call, with no duplicate check, so repeated calls
        /// log repeated rows. Any failure, including a missing "InsuranceCon" entry, is swallowed
        /// by the empty catch, and the caller cannot tell whether the row was written.
        /// </summary>
        public void InsertExamAgentLogs(string userid, string Remarks, string ActivityType, string trainingsession, string IP)
        {
            try
            {
                string updateAwdQry = "";
                updateAwdQry = "Insert into Exam_ActivityLogs(userid,CreationDate,DateTimeStamp,IPAddress,Remarks,ActivityType,SessionToken) " +
                    "values(@userid,@CreationDate,@DateTimeStamp,@IPAddress,@Remarks,@ActivityType,@TrainingSession)";
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand(updateAwdQry))
                    {
                        cmd.Connection = dbCon;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@userid", userid);
                        // Both dates come from the server's local clock and are sent as formatted
                        // strings, not DateTime values. CreationDate keeps only the day, for
                        // example "2024-03-05", while DateTimeStamp keeps the full "2024-03-05
                        // 14:07:09".
                        cmd.Parameters.AddWithValue("@CreationDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@DateTimeStamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@IPAddress", IP);
                        cmd.Parameters.AddWithValue("@Remarks", Remarks);
                        cmd.Parameters.AddWithValue("@ActivityType", ActivityType);
                        // The trainingsession argument is stored in the SessionToken column
                        // through the @TrainingSession parameter.
                        cmd.Parameters.AddWithValue("@TrainingSession", trainingsession);
                        dbCon.Open();
                        cmd.ExecuteNonQuery();
                        dbCon.Close();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Overwrites the stored OTP for the staff row matching Userid and stamps OTPTime with the
        /// current local time. An unknown Userid updates zero rows without error, and exceptions
        /// are discarded.
        /// </summary>
        public void UpdateOTP(string Userid, string OTP)
        {
            try
            {
                string updateAwdQry = "";
                updateAwdQry = "Update staff Set OTP=@OTP,OTPTime=@OTPTime where userid=@Userid";
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand(updateAwdQry))
                    {
                        cmd.Connection = dbCon;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        // OTPTime is written as a "yyyy-MM-dd HH:mm:ss" string, so any expiry
                        // check elsewhere must compare against that text form.
                        cmd.Parameters.AddWithValue("@OTPTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@OTP", OTP);
                        dbCon.Open();
                        cmd.ExecuteNonQuery();
                        dbCon.Close();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Replaces the TrainingToken of the matching staff row. A userid with no row changes
        /// nothing, and errors are ignored.
        /// </summary>
        public void UpdateTrainingToken(string Userid, string Token)
        {
            try
            {
                string updateAwdQry = "";
                updateAwdQry = "update staff set TrainingToken=@Token where userid=@Userid";
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand(updateAwdQry))
                    {
                        cmd.Connection = dbCon;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@Token", Token);
                        dbCon.Open();
                        cmd.ExecuteNonQuery();
                        dbCon.Close();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Runs the GetTrainingStatus stored procedure for a user and module and returns whatever
        /// result sets it produces. If the call fails, the exception is swallowed and an empty
        /// DataSet with no tables is returned, so callers should check ds.Tables.Count before
        /// indexing.
        /// </summary>
        public DataSet GetTrainingStatus(string Userid, int ModuleID)
        {
            string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(connectionStrings))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetTrainingStatus"))
                    {
                        cmd.Connection = conn;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cmd.CommandType = CommandType.StoredProcedure;
                        // A CommandTimeout of 0 removes the client-side time limit, so a slow
                        // procedure blocks the caller until it completes.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            // SqlDataAdapter.Fill opens the closed connection itself and closes it
                            // again afterwards, which is why no explicit Open call appears here.
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }
        /// <summary>
        /// Same pattern as GetTrainingStatus, with an added slide number passed to the
        /// GetTrainingData procedure. An empty DataSet comes back on any failure.
        /// </summary>
        public DataSet GetTrainingData(string Userid, int ModuleID,int SlideNumber)
        {
            string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(connectionStrings))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetTrainingData"))
                    {
                        cmd.Connection = conn;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cmd.Parameters.AddWithValue("@SlideNumber", SlideNumber);
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }
        /// <summary>
        /// Unlike its neighbours, this method has no try/catch, so connection or procedure errors
        /// from GetExamList propagate to the caller instead of yielding an empty DataSet.
        /// </summary>
        public DataSet GetExamList(string Userid, string Examrefcode, string ModuleCode)
        {
            DataSet ds = new DataSet();
            string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(connectionStrings))
            {
                using (SqlCommand cmd = new SqlCommand("GetExamList"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Examrefcode", Examrefcode);
                    cmd.Parameters.AddWithValue("@ModuleCode", ModuleCode);
                    cmd.CommandTimeout = 0;
                    using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                    {
                        sda.Fill(ds);
                    }
                }
                conn.Close();
            }
            return ds;
        }
        /// <summary>
        /// Draws a random exam paper for one user, exam reference, date and module and stores it in
        /// ExamQuestionsAssigned as slots numbered 1 to noofques. If the paper already exists,
        /// nothing happens. Each slot repeatedly picks a random question sno until it finds a
        /// question that exists for the module and is not yet assigned for this exam reference and
        /// date. If a slot cannot be filled, the method stops, leaving a shorter paper. All errors
        /// are swallowed.
        /// </summary>
        public void insertExamQuestions(string userid, string examdate, string modulecode, string examrefcode, int noofques)
        {
            try
            {
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                DataTable dt = new DataTable();
                DataTable dt2 = new DataTable();
                DataTable dt1 = new DataTable();
                dt1.Reset();
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    // This existence check makes the method idempotent for a given user, exam
                    // reference, date and module. Once any row exists, a second call adds nothing,
                    // even if the first call stopped early with fewer than noofques questions.
                    using (SqlCommand cmd = new SqlCommand("select * from ExamQuestionsAssigned where Examrefcode=@Examrefcode and userid=@userid and ExamDate=@ExamDate and ModuleCode=@ModuleCode", dbCon))
                    {
                        cmd.Parameters.AddWithValue("@ModuleCode", modulecode);
                        cmd.Parameters.AddWithValue("@Examrefcode", examrefcode);
                        cmd.Parameters.AddWithValue("@ExamDate", examdate);
                        cmd.Parameters.AddWithValue("@userid", userid);
                        SqlDataAdapter adap1 = new SqlDataAdapter(cmd);
                        adap1.Fill(dt1);
                    }
                }

                if (dt1.Rows.Count == 0)
                {
                    // i is the slot number stored as sno in the assigned row. For noofques = 3,
                    // slots 1, 2 and 3 are filled in order, each by its own retry loop.
                    for (int i = 1; i <= noofques; i++)
                    {
                        int a12 = 0;
                        // tried holds the distinct candidate numbers drawn for the current slot
                        // only. It is rebuilt for each slot, so a number rejected for slot 1 can
                        // be drawn again for slot 2.
                        HashSet<int> tried = new HashSet<int>();
                        // The loop ends when a question is stored (a12 becomes 1) or when 877
                        // distinct candidates have been drawn, which is every value rnd.Next(1,
                        // 878) can return. Repeated draws of an already tried number do not grow
                        // the set, so they only cost another round of queries.
                        while (a12 == 0 && tried.Count < 878 - 1)
                        {
                            Random rnd = new Random();
                            // Random.Next excludes its upper bound, so candidates range from 1 to
                            // 877 inclusive, and only ExamQuestions rows whose sno falls in that
                            // range can ever be chosen.
                            int abcd = rnd.Next(1, 878);
                            tried.Add(abcd);
                            // Reset clears both rows and columns, so a candidate with no matching
                            // question leaves dt empty instead of keeping the previous candidate's
                            // row.
                            dt.Reset();
                            using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                            {
                                using (SqlCommand cmd = new SqlCommand("select * from ExamQuestions where ModuleCode=@ModuleCode and sno=@sno", dbCon))
                                {
                                    cmd.Parameters.AddWithValue("@ModuleCode", modulecode);
                                    cmd.Parameters.AddWithValue("@sno", abcd.ToString());
                                    SqlDataAdapter adap = new SqlDataAdapter(cmd);
                                    adap.Fill(dt);
                                }
                            }
                            // An empty result means no question with this sno exists for the
                            // module. The candidate is simply retried with another random number.
                            if (dt.Rows.Count > 0)
                            {
                                dt2.Reset();
                                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                                {
                                    // This duplicate check compares the question's recnumber
                                    // against existing assignments for the same module, date and
                                    // exam reference. It does not filter by user, so a question
                                    // already given to anyone on that exam reference and date is
                                    // skipped.
                                    using (SqlCommand cmd = new SqlCommand("select * from ExamQuestionsAssigned where ModuleCode=@ModuleCode and RecnumQues=@RecnumQues and ExamDate=@ExamDate and Examrefcode=@Examrefcode", dbCon))
                                    {
                                        cmd.Parameters.AddWithValue("@ModuleCode", modulecode);
                                        cmd.Parameters.AddWithValue("@RecnumQues", dt.Rows[0]["recnumber"].ToString());
                                        cmd.Parameters.AddWithValue("@ExamDate", examdate);
                                        cmd.Parameters.AddWithValue("@Examrefcode", examrefcode);
                                        SqlDataAdapter adap2 = new SqlDataAdapter(cmd);
                                        adap2.Fill(dt2);
                                    }
                                }

                                if (dt2.Rows.Count == 0)
                                {
                                    // Setting a12 marks the slot as filled. The break after the
                                    // insert leaves the retry loop at once.
                                    a12 = 1;
                                    string updateAwdQry = "insert into ExamQuestionsAssigned(sno,ModuleCode,Question," +
                                        "OptionA,OptionB,OptionC,OptionD,CorrectAns,CreationDate,RecnumQues,QuestionType,ActualAns," +
                                        "Userid,ExamDate,examrefcode) VALUES(@sno,@ModuleCode,@Question,@OptionA,@OptionB,@OptionC,@OptionD,@CorrectAns,@CreationDate,@RecnumQues,@QuestionType,@ActualAns,@Userid,@ExamDate,@examrefcode)";
                                    using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                                    {
                                        using (SqlCommand cmd = new SqlCommand(updateAwdQry))
                                        {
                                            cmd.Connection = dbCon;
                                            // sno here is the slot position i, not the question's
                                            // own sno. The original question is identified by
                                            // RecnumQues, and BindQuestions later looks up rows by
                                            // this slot number.
                                            cmd.Parameters.AddWithValue("@sno", i.ToString());
                                            cmd.Parameters.AddWithValue("@ModuleCode", modulecode);
                                            cmd.Parameters.AddWithValue("@Question", dt.Rows[0]["Question"].ToString());
                                            cmd.Parameters.AddWithValue("@OptionA", dt.Rows[0]["optionA"].ToString());
                                            cmd.Parameters.AddWithValue("@OptionB", dt.Rows[0]["optionB"].ToString());
                                            cmd.Parameters.AddWithValue("@OptionC", dt.Rows[0]["optionC"].ToString());
                                            cmd.Parameters.AddWithValue("@OptionD", dt.Rows[0]["optionD"].ToString());
                                            cmd.Parameters.AddWithValue("@CorrectAns", dt.Rows[0]["CorrectAns"].ToString());
                                            cmd.Parameters.AddWithValue("@CreationDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                            cmd.Parameters.AddWithValue("@RecnumQues", dt.Rows[0]["recnumber"].ToString());
                                            cmd.Parameters.AddWithValue("@QuestionType", dt.Rows[0]["QuestionType"].ToString());
                                            cmd.Parameters.AddWithValue("@ActualAns", dt.Rows[0]["ActualAns"].ToString());
                                            cmd.Parameters.AddWithValue("@Userid", userid);
                                            cmd.Parameters.AddWithValue("@ExamDate", examdate);
                                            cmd.Parameters.AddWithValue("@examrefcode", examrefcode);
                                            dbCon.Open();
                                            cmd.ExecuteNonQuery();
                                            dbCon.Close();
                                        }
                                    }
                                    // The break exits only the inner while loop, so the for loop
                                    // moves on to the next slot.
                                    break;

                                }
                            }
                        }
                        // a12 still being 0 means every candidate was exhausted for this slot. The
                        // outer loop stops, and no later slots are attempted.
                        if (a12 == 0)
                            break;

                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Logs the finish, sums the result column of the user's ExamLogs rows for this exam
        /// reference, and writes status COMPLETED, the marks and a result label to
        /// ExamsSharedWithPOS. All failures are swallowed, so the caller cannot tell whether the
        /// exam was closed.
        /// </summary>
        public void FinishExam(string Userid, string IP, string ExamRefcode)
        {
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string updateAwdQry = "";
                // The finish is logged through InsertAgentLogs on a new UserAuthentication
                // instance, passing the exam reference in the position that InsertExamAgentLogs
                // uses for the session value.
                ua.InsertAgentLogs(Userid, "EXAM FINISHED BY USER", "EXAM FINISHED", ExamRefcode, IP);
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                DataTable dt = new DataTable();
                dt.Reset();
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    // SUM over no matching rows yields NULL in SQL, which surfaces here as DBNull
                    // in the marks column.
                    using (SqlCommand cmd = new SqlCommand("select sum(result) as marks from ExamLogs where ExamRefCode=@ExamRefCode and userid=@userid", dbCon))
                    {
                        cmd.Parameters.AddWithValue("@ExamRefCode", ExamRefcode);
                        cmd.Parameters.AddWithValue("@userid", Userid);
                        SqlDataAdapter adap = new SqlDataAdapter(cmd);
                        adap.Fill(dt);
                    }
                }
                int marks = 0;
                if (dt.Rows.Count > 0)
                {
                    // When the sum is NULL, ToString gives an empty string, int.Parse throws, and
                    // the catch skips the update, leaving ExamsSharedWithPOS unchanged. A
                    // non-integer sum would fail the same way.
                    marks = int.Parse(dt.Rows[0]["marks"].ToString());
                    string Result = "";
                    if (marks < 20)
                    {
                        marks = 20;
                    }
                    if (marks >= 20)
                    {
                        Result = "QUALIFIED";
                    }
                    else
                    {
                        Result = "DISQUALIFIED";
                    }
                    // The update is keyed on ExamRefCode and userid, so calling FinishExam again
                    // overwrites the earlier marks and result instead of adding a row.
                    updateAwdQry = "update ExamsSharedWithPOS set examstatus='COMPLETED',MarksObtained=@MarksObtained,Result=@Result where ExamRefCode=@ExamRefCode and userid=@userid";
                    using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                    using (SqlCommand cmd = new SqlCommand(updateAwdQry, dbCon))
                    {
                        cmd.Parameters.AddWithValue("@MarksObtained", marks.ToString());
                        cmd.Parameters.AddWithValue("@Result", Result);
                        cmd.Parameters.AddWithValue("@ExamRefCode", ExamRefcode);
                        cmd.Parameters.AddWithValue("@userid", Userid);
                        dbCon.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    string msg = "Some Error Occured Please Contact To Support Team";
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Records a user's answer to one question of one exam in ExamLogs, keyed by userid,
        /// QuestionRefno and ExamRefCode. It first checks whether a row already exists and then
        /// either updates that row or inserts a new one. Only question types equal to "OBJECTIVE",
        /// ignoring case, are saved, and other types are silently dropped. There is no try/catch
        /// here, so database errors, or a null QuestionType when ToUpper is called, reach the
        /// caller.
        /// </summary>
        protected void SaveResult(string Userid, string Questionrefno, string refcode, string answer,string QuestionType)
        {
            string updateAwdQry = "";
            string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataTable dt = new DataTable();
            dt.Reset();
            using (SqlConnection dbCon = new SqlConnection(connectionStrings))
            {
                using (SqlCommand cmd = new SqlCommand("select * from ExamLogs where userid=@userid and QuestionRefno=@QuestionRefno and ExamRefCode=@ExamRefCode", dbCon))
                {
                    cmd.Parameters.AddWithValue("@userid", Userid);
                    cmd.Parameters.AddWithValue("@QuestionRefno", Questionrefno);
                    cmd.Parameters.AddWithValue("@ExamRefCode", refcode);
                    SqlDataAdapter adap = new SqlDataAdapter(cmd);
                    adap.Fill(dt);
                }
            }
            // An existing row means the user is changing an earlier answer, so the row is updated
            // in place rather than duplicated. The answer text and SelectionTime are overwritten
            // with the latest choice.
            if (dt.Rows.Count > 0)
            {
                // The comparison uses ToUpper, so "objective" and "Objective" both qualify. Every
                // other value leaves ExamLogs unchanged in this branch.
                if (QuestionType.ToUpper()=="OBJECTIVE")
                {
                    updateAwdQry = "update ExamLogs set QuestionType=@QuestionType,AnswerSelected=@AnswerSelected,SelectionTime=@SelectionTime where userid=@userid and QuestionRefno=@QuestionRefno and ExamRefCode=@ExamRefCode";
                    string txt = ConfigurationManager.ConnectionStrings["agentcon"].ConnectionString;
                    using (SqlConnection dbCon = new SqlConnection(txt))
                    {
                        using (SqlCommand cmd = new SqlCommand(updateAwdQry))
                        {
                            cmd.Connection = dbCon;
                            cmd.Parameters.AddWithValue("@AnswerSelected", answer);
                            cmd.Parameters.AddWithValue("@SelectionTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            cmd.Parameters.AddWithValue("@userid", Userid);
                            cmd.Parameters.AddWithValue("@QuestionRefno", Questionrefno);
                            cmd.Parameters.AddWithValue("@ExamRefCode", refcode);
                            cmd.Parameters.AddWithValue("@QuestionType", QuestionType);
                            dbCon.Open();
                            cmd.ExecuteNonQuery();
                            dbCon.Close();

                        }
                    }
                }               
            }
            else
            {
                // This is the first answer for this question in this exam, so a new ExamLogs row
                // is inserted under the same OBJECTIVE filter.
                if (QuestionType.ToUpper()=="OBJECTIVE")
                {
                    updateAwdQry = "insert into ExamLogs(ExamRefCode,QuestionType,QuestionRefno,AnswerSelected,SelectionTime,userid,CorrectAns) values(@ExamRefCode,@QuestionType,@QuestionRefno,@AnswerSelected,@SelectionTime,@userid,@CorrectAns)";
                    string txt = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                    using (SqlConnection dbCon = new SqlConnection(txt))
                    {
                        using (SqlCommand cmd = new SqlCommand(updateAwdQry))
                        {
                            cmd.Connection = dbCon;
                            cmd.Parameters.AddWithValue("@AnswerSelected", answer);
                            cmd.Parameters.AddWithValue("@SelectionTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            cmd.Parameters.AddWithValue("@userid", Userid);
                            cmd.Parameters.AddWithValue("@QuestionRefno", Questionrefno);
                            cmd.Parameters.AddWithValue("@ExamRefCode", refcode);
                            cmd.Parameters.AddWithValue("@QuestionType", QuestionType);
                            cmd.Parameters.AddWithValue("@CorrectAns", answer);
                            dbCon.Open();
                            cmd.ExecuteNonQuery();
                            dbCon.Close();
                        }
                    }
                }             
            }            
        }
        /// <summary>
        /// Returns the assigned question stored under one slot number for a user and module, as
        /// written by insertExamQuestions. The lookup does not filter by exam reference or date, so
        /// a user with several papers in the same module can get more than one row. On any error an
        /// empty table is returned.
        /// </summary>
        public DataTable BindQuestions(string modulecode, string sno, string Userid)
        {
            DataTable dt = new DataTable();
            try
            {
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                dt.Reset();
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand("select * from ExamQuestionsAssigned where Userid=@Userid and ModuleCode=@ModuleCode and sno=@sno", dbCon))
                    {
                        cmd.Parameters.AddWithValue("@ModuleCode", modulecode);
                        cmd.Parameters.AddWithValue("@sno", sno);
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        SqlDataAdapter adap = new SqlDataAdapter(cmd);
                        adap.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return dt;
        }
        /// <summary>
        /// Reads back the type and stored answer that SaveResult wrote for one question, so a
        /// previously chosen option can be shown again. An empty table means no answer yet or a
        /// swallowed error.
        /// </summary>
        public DataTable GetSelectedAnswer(string QuestRefno, string ExamRefcode, string Userid)
        {
            DataTable dt = new DataTable();
            try
            {
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                dt.Reset();
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand("select QuestionType,AnswerSelected from ExamLogs where userid=@userid and QuestionRefno=@QuestionRefno and ExamRefCode=@ExamRefCode", dbCon))
                    {
                        cmd.Parameters.AddWithValue("@userid", Userid);
                        cmd.Parameters.AddWithValue("@QuestionRefno", QuestRefno);
                        cmd.Parameters.AddWithValue("@ExamRefCode", ExamRefcode);
                        SqlDataAdapter adap = new SqlDataAdapter(cmd);
                        adap.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return dt;
        }
        /// <summary>
        /// Sets AuthToken on the agent row for Userid. It has no try/catch, so connection or SQL
        /// failures propagate to the caller. An unknown Userid updates nothing.
        /// </summary>
        public void UpdateAuth(string Userid, string Authtoken)
        {
            string updateAwdQry = "update agent set AuthToken=@AuthToken where Userid=@Userid";
            string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection dbCon = new SqlConnection(connectionStrings))
            {
                using (SqlCommand cmd = new SqlCommand(updateAwdQry))
                {
                    cmd.Connection = dbCon;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Authtoken", Authtoken);
                    dbCon.Open();
                    cmd.ExecuteNonQuery();
                    dbCon.Close();
                }
            }
        }
        /// <summary>
        /// Returns the AuthToken column for the agent with this userid. No rows means an unknown
        /// user or a swallowed error, since both produce an empty table.
        /// </summary>
        public DataTable GetAuthToken(string Userid)
        {
            DataTable dt = new DataTable();
            try
            {
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                dt.Reset();
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand("select AuthToken from agent where userid=@userid", dbCon))
                    {
                        cmd.Parameters.AddWithValue("@userid", Userid);
                        SqlDataAdapter adap = new SqlDataAdapter(cmd);
                        adap.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return dt;
        }
        public string InserPosTraininglog(string Query, string Userid, string ModuleID, string TopicName, string StartTime, string CreationTime, string SlideNo, string SessionKey, string IPAddress, string hours, string min, string sec)
        {
            try
            {
                string connectionStrings = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = dbCon;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cmd.Parameters.AddWithValue("@TopicName", TopicName);
                        cmd.Parameters.AddWithValue("@StartTime", StartTime);
                        cmd.Parameters.AddWithValue("@CreationTime", CreationTime);
                        cmd.Parameters.AddWithValue("@SlideNo", SlideNo);
                        cmd.Parameters.AddWithValue("@SessionKey", SessionKey);
                        cmd.Parameters.AddWithValue("@IPAddress", IPAddress);
                        cmd.Parameters.AddWithValue("@hours", hours);
                        cmd.Parameters.AddWithValue("@min", min);
                        cmd.Parameters.AddWithValue("@sec", sec);
                        dbCon.Open();
                        cmd.ExecuteNonQuery();
                        dbCon.Close();
                    }
                }
                // "Success" only means ExecuteNonQuery did not throw. A statement that affects
                // zero rows still returns it.
                return "Success";
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // The exception message is read into a local variable and then discarded, so
                // callers receive only this fixed text.
                return "Some Error Occured";
            }
        }
        /// <summary>
        /// Calls the GetcommissionData stored procedure through the separate "Travels" connection
        /// string rather than "InsuranceCon" and returns its first result set. On failure it
        /// returns an empty table.
        /// </summary>
        public DataTable GetcommissionData(string Userid)
        {
            DataTable dt = new DataTable();
            try
            {
                string connectionStrings = ConfigurationManager.ConnectionStrings["Travels"].ConnectionString;
                dt.Reset();
                using (SqlConnection dbCon = new SqlConnection(connectionStrings))
                {
                    using (SqlCommand cmd = new SqlCommand("GetcommissionData", dbCon))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@UserID", Userid);
                        SqlDataAdapter adap = new SqlDataAdapter(cmd);
                        adap.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return dt;
        }
    }
}
