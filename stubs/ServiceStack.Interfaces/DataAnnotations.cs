// Stand-in for ServiceStack.Interfaces (ServiceStack.DataAnnotations.DescriptionAttribute): documents DTOs and their members.
using System;

namespace ServiceStack.DataAnnotations
{
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; set; }
    }
}
