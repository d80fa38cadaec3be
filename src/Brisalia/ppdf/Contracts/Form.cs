/*
 * Form record with both a Guid id and an integer internal id, an external key, an optional owning
 * customer and a privacy flag.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class Form
    {
        public Guid Id { get; set; }
        public int InternalId { get; set; }
        public string ExternalKey { get; set; }
        public Guid? CustomerId { get; set; }
        public bool IsPrivate { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Virtual, so a subclass can override this property.
        /// </summary>
        public virtual string CustomField { get; set; }
    }
}
