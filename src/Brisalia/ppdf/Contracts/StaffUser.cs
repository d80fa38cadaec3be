/*
 * StaffUser holds a staff account's names, credentials, roles, active state, creation and
 * password-change dates, and phone details. StaffUserQueryResult pairs a status with an optional
 * user id.
 */
using System.Collections.Generic;
using Brisalia.Commons.Security;
using Brisalia.Commons.Web.Contracts;
using System;

namespace Brisalia.ppdf.Contracts
{
    public class StaffUser
    {
        public System.Guid Id { get;  set; }

        public string Username { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Password { get; set; }

        public string PasswordRecoveryEmail { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new instance has no roles rather than null unless
        /// something later assigns null.
        /// </summary>
        public List<string> Roles { get; set; } = new List<string>();

        public bool IsActive { get; set; }

        public DateTime CreatedOn { get; set; }

        public bool IsApiUser { get; set; }

        public DateTime? LastPasswordChangeDate { get; set; }

        public string PhoneNumber { get; set; }

        public string CountryCode { get; set; }
    } 

    public class StaffUserQueryResult
    {
        public StaffUserStatus Status { get; set; }

        /// <summary>
        /// Nullable, so a result can carry a status without an id.
        /// </summary>
        public Guid? Id { get; set; }
    }
}
