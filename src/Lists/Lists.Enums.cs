/*
 * Nested enums of the partial Lists class supply fixed value sets for sort order, flags, statuses
 * and contact attributes; all but OrderDirection start with NA, their zero and default value.
 */
using Newtonsoft.Json.Linq;

namespace ZenteRio.Lists
{
	public partial class Lists
	{
#pragma warning disable 1591
		/// <summary>
		/// ASC is value zero, so an unset direction reads as ASC.
		/// </summary>
		public enum OrderDirection
		{
			ASC, DESC
		}
		public enum YesNoValue
		{
			NA, YES, NO
		}
		public enum StatusValues
		{
			NA, on, off, suppressed
		}
		public enum Gender
		{
			NA, unknown, male, female
		}
		public enum MaritalStatus
		{
			NA, unknown, single, married
		}
		public enum EmailStatus
		{
			NA, none, bouncing, bounced, always_send
		}
		public enum EmailCmapping
		{
			NA,
			subscribed,
			unsubscribed,
			unconfirmed,
			confirmed,
			forwareded
		};
		public enum EmailFormat
		{
			NA,
			html,
			text
		};
		public enum MobileCmapping
		{
			NA,
			subscribed,
			unsubscribed,
			unconfirmed,
			confirmed,
			forwareded
		}
		public enum SMSStatus
		{
			NA,
			none,
			bouncing,
			bounced,
			always_send
		}
#pragma warning restore 1591
	}
}
