/*
 * Marks a method as a service action and stores its numeric identifier.
 */
using System;

namespace Brisalia.Commons.Api
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public ushort Id { get; private set; }
        public ActionAttribute(ushort id)
        {
            Id = id;
        }
    }
}
