using System;

namespace Alrelin.BL.BD.Users
{
    /// <summary>
    /// Fixed number of a UserRights property, kept apart from its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IdAttribute : Attribute
    {
        public IdAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }
}
