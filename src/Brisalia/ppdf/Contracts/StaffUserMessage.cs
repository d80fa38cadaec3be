/*
 * StaffUserMessage is an event with its data and creation time. StaffUserMessageDelivery links one
 * message to one staff user by their ids and records whether the message was delivered.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class StaffUserMessage
    {
        public Guid Id { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Event { get; set; }

        public string Data { get; set; }
    }

    public class StaffUserMessageDelivery
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Holds both the message id and the message object; they are set independently.
        /// </summary>
        public Guid StaffUserMessageId { get; set; }

        public StaffUserMessage StaffUserMessage { get; set; }

        public Guid StaffUserId { get; set; }

        public bool Delivered { get; set; }
    }
}
