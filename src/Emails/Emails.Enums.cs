using System.Xml.Serialization;

namespace ZenteRio.Emails
{
   public partial class Emails
   {

      public enum MessageType
      {
         /// <summary>
         /// NA is first, so it is value 0 and the default of an unset field of this type.
         /// </summary>
         NA,
         email,        // 	Email
         sms,        // 	SMS
         autoresponder,        // 	Autoresponder
         spooler,        // 	Spooler

      }

      public enum MessageSendSchedule
      {
         NA,
         once,        // 	once
         weekdays,        // 	weekdays
         daily,        // 	daily
         weekly,        // 	weekly
         monthly,        // 	monthly

      }

      public enum MessageStatusValues
      {
         NA,
         composing,        // 	composing
         prepare,        // 	prepare
         preparing,        // 	preparing
         queue,        // 	queue
         queueing,        // 	queueing
         sending,        // 	sending
         paused,        // 	paused
         final_pass,        // 	final_pass
         sent,        // 	sent
         cancelled,        // 	cancelled
         approval_pending,        // 	approval_pending
         approval_rejected,        // 	approval_rejected
         failed,        // failed

      }

      public enum MessageEncodingValues
      {
         NA,
         /// <summary>
         /// An identifier cannot start with a digit or contain a hyphen, so bit7, bit8 and
         /// quoted_printable differ from the encoding names noted beside them; anything that turns
         /// these members into text gets the member name, not the noted value.
         /// </summary>
         bit7,        // 	7bit
         bit8,        // 	8bit
         binary,        // 	binary
         quoted_printable,        // 	quoted-printable
         base64,        // base64

      }

      public enum MessagePriority
      {
         NA,
         low,        // 	Low
         medium,        // 	Medium
         high,        // 	High

      }

      public enum OrderDirection
      {
         /// <summary>
         /// This enum has no NA member, so an unset field of this type defaults to ASC.
         /// </summary>
         ASC,        // 	Ascending
         DESC,        // 	Descending

      }

      public enum YesNoValue
      {
         NA,
         yes,        // 	Yes
         no,        // 	No

      }

      public enum FetchHTMLURLWhen
      {
         NA,
         now,        // 	Read now
         confirm,        // Read on confirm
         send,        // Read on send

      }

      public enum FetchTextURLWhen
      {
         NA,
         now,        // 	Read now
         confirm,        // Read on confirm
         send,        // 	Read on send

      }

   }
}
