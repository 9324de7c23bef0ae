/*
 * Describes a reminder to add: its creator, dates, a time split into hour and minute strings,
 * frequency, subject and details. Each ReminderFor groups the people for one task, each person
 * with a mobile, an email and a send type. Reminderfiles lists attachment names with an attach
 * type.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class AddReminderReq
    {
        public string Userid { get; set; }
        public string InputType { get; set; }
        public string EntryType { get; set; }
        public string remind_id { get; set; }
        public string company { get; set; }
        public string reminder_date { get; set; }
        public string Task_date { get; set; }
        public string Details { get; set; }
        public string Reminder_Type { get; set; }
        public string Rem_Hour { get; set; }
        public string Rem_Min { get; set; }
        public string Freq { get; set; }
        public string Subject { get; set; }
        public string dailyfreq { get; set; }
        public string Comments { get; set; }

        public string Leadid { get; set; }

        public string SendFrom { get; set; }



        /// <summary>
        /// Neither list has a default, so either one is null when the JSON leaves it out.
        /// </summary>
        public List<ReminderFor> reminderfor { get; set; }
        public List<Reminderfiles> reminderfiles { get; set; }
    }

    public class ReminderFor
    {
        public string TaskFor { get; set; }

        public List<ReminderPerson> reminderpersons { get; set; }

    }


    public class ReminderPerson
    {
        public string PersonName { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public string EmailSentType { get; set; }



    }

    public class Reminderfiles
        {
        public string FileName { get; set; }
        public string AttachType { get; set; }
        }
    }
