// Stand-in for ServiceStack's RestPath (ServiceStack.Host): a [Route] template ("/a/{Id}/b/{Rest*}") bound to a
// request DTO type and its verbs, matched against request paths; its variables are bound into the DTO.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceStack.Host
{
    public class RestPath
    {
        private readonly string[] _parts;
        private readonly string[] _variables; // null for literal parts
        private readonly string[] _verbs;
        private readonly bool _hasWildcard;

        public RestPath(Type requestType, string path, string verbs = null)
        {
            RequestType = requestType;
            Path = "/" + (path ?? "").Trim('/');
            AllowedVerbs = verbs;
            _verbs = string.IsNullOrWhiteSpace(verbs)
                ? new string[0]
                : verbs.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim().ToUpperInvariant()).ToArray();
            _parts = Path == "/" ? new string[0] : Path.Substring(1).Split('/');
            _variables = new string[_parts.Length];
            for (var i = 0; i < _parts.Length; i++)
            {
                var part = _parts[i];
                if (part.StartsWith("{") && part.EndsWith("}"))
                {
                    var name = part.Substring(1, part.Length - 2);
                    // A wildcard part that is not last is accepted here, unlike ServiceStack's
                    // RestPath, which throws an ArgumentException for it.
                    if (name.EndsWith("*"))
                    {
                        name = name.TrimEnd('*');
                        _hasWildcard = true;
                    }
                    _variables[i] = name;
                }
            }
        }

        public Type RequestType { get; }
        public string Path { get; }
        public string AllowedVerbs { get; }
        public bool AllowsAllVerbs => _verbs.Length == 0 || _verbs.Contains("ANY");
        public int LiteralCount => _variables.Count(v => v == null);

        public static string[] GetPathPartsForMatching(string pathInfo)
        {
            return (pathInfo ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool IsMatch(string httpMethod, string[] withPathInfoParts)
        {
            return IsMatch(httpMethod, withPathInfoParts, out _);
        }

        public bool IsMatch(string httpMethod, string[] withPathInfoParts, out int wildcardMatchCount)
        {
            wildcardMatchCount = 0;
            if (!AllowsAllVerbs && !_verbs.Contains((httpMethod ?? "").ToUpperInvariant()))
                return false;
            if (!_hasWildcard && withPathInfoParts.Length != _parts.Length)
                return false;
            if (_hasWildcard && withPathInfoParts.Length < _parts.Length - 1)
                return false;
            for (var i = 0; i < _parts.Length; i++)
            {
                if (_variables[i] != null)
                {
                    if (i == _parts.Length - 1 && _hasWildcard)
                    {
                        wildcardMatchCount = withPathInfoParts.Length - i;
                        return true;
                    }
                    if (i >= withPathInfoParts.Length) return false;
                    continue;
                }
                if (i >= withPathInfoParts.Length) return false;
                if (!string.Equals(_parts[i], withPathInfoParts[i], StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        /// <summary>The values of the path variables, by name.</summary>
        public Dictionary<string, string> GetVariables(string[] pathInfoParts)
        {
            var vars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < _parts.Length; i++)
            {
                if (_variables[i] == null) continue;
                if (i == _parts.Length - 1 && _hasWildcard)
                {
                    vars[_variables[i]] = string.Join("/", pathInfoParts.Skip(i));
                    break;
                }
                if (i < pathInfoParts.Length)
                    vars[_variables[i]] = Uri.UnescapeDataString(pathInfoParts[i]);
            }
            return vars;
        }

        public override string ToString() => (AllowedVerbs ?? "ANY") + " " + Path;
    }
}
