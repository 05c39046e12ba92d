// Stand-in for ServiceStack.Interfaces (RouteAttribute, IReturn markers): written from cyravik's request DTOs.
using System;

namespace ServiceStack
{
    /// <summary>Binds a request DTO to a REST path and the HTTP verbs it answers.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path) : this(path, null) { }

        public RouteAttribute(string path, string verbs)
        {
            Path = path;
            Verbs = verbs;
        }

        public string Path { get; set; }
        public string Verbs { get; set; }
        public string Summary { get; set; }
        public string Notes { get; set; }
        public int Priority { get; set; }
    }

    /// <summary>Marks a request DTO.</summary>
    public interface IReturn { }

    /// <summary>Marks a request DTO with its response type.</summary>
    public interface IReturn<T> : IReturn { }

    /// <summary>Marks a request DTO with no response body.</summary>
    public interface IReturnVoid : IReturn { }

    /// <summary>A request DTO that carries a bearer token.</summary>
    public interface IHasBearerToken
    {
        string BearerToken { get; set; }
    }
}
