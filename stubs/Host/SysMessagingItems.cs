// Stand-in for the host program's item model (TORTEZA.SysMessagingItems): folders, item IDs,
// mails, appointments, contacts, tasks, journal entries, notes, attachments and recurrence, as
// plain data filled by the host.
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    public class Folder
    {
        public string m_folderPath;
    }

    public class MailboxID
    {
        public string m_strReaderID;
    }

    public class FolderID
    {
        public MailboxID m_objMailboxId;
    }

    public class ItemID
    {
        public FolderID m_objFolderID;
    }

    public enum IPMClassType
    {
        Mail, MAIL, Appointment, APPOINTMENT, CALENDAR, Contact, CONTACT, DistList, DISTLIST, Distnlist,
        Journal, JOURNAL, JournalEntry, Note, NOTE, Task, Message, NdrEmail, MeetingCancellation,
        MeetingRequest, OutlookFile, Permission, Post, Report, Rss, Rule
    }

    public class Attachment
    {
        public string FileName { get; set; }
        public string Extension { get; set; }
        public string DisplayName { get; set; }
        public byte[] AsArray { get; set; }
        public bool IsEmbeded { get; set; }
        public object EmbeddedMessage { get; set; }
    }

    public class GenericMessageItem
    {
        public ArrayList Attachments { get; set; }
        public string IPMClass { get; set; }
        public IPMClassType m_objIPMClassType { get; set; }
        public Hashtable m_objCustomPropertiesHash { get; set; }
    }

    public class Mail : GenericMessageItem
    {
        public ItemID m_objMail_ID { get; set; }
        public string m_strEMLFilePath { get; set; }
        public string Subject { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string HTMLBody { get; set; }
        public string RTFBody { get; set; }
        public string FolderPath { get; set; }
        public string TransportMessageHeader { get; set; }
    }

    public enum AppoinmentType { Appoinment, Reminder, Anniversary, AllDayEvent, Meeting }

    public class AppointmentItem : GenericMessageItem
    {
        public ItemID Appointment_ID { get; set; }
        public string Subject { get; set; }
        public AppoinmentType AppoinmentType { get; set; }
        public int BusyStatus { get; set; }
        public int Importance { get; set; }
        public string FolderPath { get; set; }
        public string HTMLBody { get; set; }
        public string RTFBody { get; set; }
        public int RecurrenceType { get; set; }
        public Recurrence RecurrenceObject { get; set; }
    }

    public class ContactItem : GenericMessageItem
    {
        public ItemID Contact_ID { get; set; }
        public string Subject { get; set; }
        public string FullName { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public int Importance { get; set; }
        public string HTMLBody { get; set; }
        public string RTFBody { get; set; }
    }

    public class DistListItem : GenericMessageItem
    {
        public string Subject { get; set; }
    }

    public class JournalItem : GenericMessageItem
    {
        public ItemID Journal_ID { get; set; }
        public string Subject { get; set; }
    }

    public class NoteItem : GenericMessageItem
    {
        public ItemID Note_ID { get; set; }
        public string Subject { get; set; }
        public object Color { get; set; }
        public object Left { get; set; }
        public object Top { get; set; }
        public object Priority { get; set; }
        public object TaskMode { get; set; }
        public int Importance { get; set; }
        public string HTMLBody { get; set; }
        public string RTFBody { get; set; }
    }

    public class TaskItem : GenericMessageItem
    {
        public ItemID Task_ID { get; set; }
        public string Subject { get; set; }
        public object ActualWork { get; set; }
        public object BodyFormat { get; set; }
        public object DelegationState { get; set; }
        public object FlagIcon { get; set; }
        public object Flags { get; set; }
        public object FlagStatus { get; set; }
        public object Ownership { get; set; }
        public object Priority { get; set; }
        public object Sensitivity { get; set; }
        public object TaskHistory { get; set; }
        public object TaskMode { get; set; }
        public object TaskState { get; set; }
        public int Importance { get; set; }
        public string HTMLBody { get; set; }
        public string RTFBody { get; set; }
        public Recurrence ObjectRecurrence { get; set; }
    }

    public class Recurrence
    {
        public Custom CustomRecurrence { get; set; }
        public Daily DailyRecurrence { get; set; }
        public Weekly WeeklyRecurrence { get; set; }
        public Monthly MonthlyRecurrence { get; set; }
        public Yearly YearlyRecurrence { get; set; }
        public MoveRecurrence MoveRecurrence { get; set; }
        public object RepeatDates { get; set; }
    }

    public class Custom
    {
        public object Duration { get; set; }
        public object RepeatStartDates { get; set; }
        public object RepeatEndDates { get; set; }
    }

    public class Daily
    {
        public object Interval { get; set; }
        public object NoEndDate { get; set; }
        public object Occurrence { get; set; }
        public object RepeatforUnit { get; set; }
    }

    public class Weekly
    {
        public object Interval { get; set; }
        public object NoEndDate { get; set; }
        public object Occurrence { get; set; }
        public object RepeatforUnit { get; set; }
        public object WeekDays { get; set; }
    }

    public class Monthly
    {
        public object DayOfMonth { get; set; }
        public object Interval { get; set; }
        public object NoEndDate { get; set; }
        public object Occurrence { get; set; }
        public object RecSubType { get; set; }
        public object RepeatforUnit { get; set; }
        public object Week_Day { get; set; }
    }

    public class Yearly
    {
        public object DayOfMonth { get; set; }
        public object Interval { get; set; }
        public object MonthOfYearEnum { get; set; }
        public object NoEndDate { get; set; }
        public object Occurrence { get; set; }
        public object RecSubType { get; set; }
        public object RepeatforUnit { get; set; }
        public object WeekDaysEnum { get; set; }
        public object WeekEnum { get; set; }
    }

    public class MoveRecurrence
    {
    }
}
