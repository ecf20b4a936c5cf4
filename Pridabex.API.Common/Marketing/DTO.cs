/*
 * Holds the data carried by the SMS service: one balance movement with its date, Balance,
 * PreviuosBalance and type, and one message with phone, text and sender.
 */
using System;

namespace Pridabex.API.Common.Marketing.DTO
{
    /// <summary>
    /// One movement of the SMS balance.
    /// </summary>
    public class SmsTransaction
    {
        public DateTime Date { get; set; }
        public decimal Balance { get; set; }
        public decimal PreviuosBalance { get; set; }
        public string TransactionType { get; set; }
    }

    public class SmsMessage
    {
        public string Phone { get; set; }
        public string Text { get; set; }
        public string Sender { get; set; }
    }
}
