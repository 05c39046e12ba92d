using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using cyravik.Contract.Common;
using log4net;

namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// The create/update scripts of the database, read from the XML files in the folder
    /// DatabaseScripts beside the server's assemblies. Only the entries of the manager's engine
    /// are kept; brand (ALL or the manager's brand) and language ("" or the database language)
    /// are filtered when the scripts are asked for.
    /// </summary>
    public class DatabaseScriptManager
    {
        private const string SCRIPT_FOLDER = "DatabaseScripts";

        private readonly ILog _log = LogManager.GetLogger("cyravik.Server");
        private readonly DatabaseEngine _engine;
        private List<DatabaseScriptEntry> _entries = new List<DatabaseScriptEntry>();

        public DatabaseScriptManager(DatabaseEngine engine, OemBrand brand)
        {
            _engine = engine;
            Brand = brand;
        }

        /// <summary>
        /// Brand whose entries (besides those for ALL brands) are used.
        /// </summary>
        public OemBrand Brand { get; set; }

        public void LoadScriptFile()
        {
            var folder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), SCRIPT_FOLDER);
            var entries = new List<DatabaseScriptEntry>();
            if (!Directory.Exists(folder))
            {
                _log.ErrorFormat("Database script folder {0} not found", folder);
                _entries = entries;
                return;
            }

            foreach (var file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var doc = XDocument.Load(file);
                foreach (var script in doc.Root.Elements("Script"))
                {
                    if (!Enum.TryParse((string)script.Attribute("Engine"), out DatabaseEngine engine) || engine != _engine)
                    {
                        continue;
                    }

                    entries.Add(new DatabaseScriptEntry
                    {
                        DatabaseEngine = engine,
                        Brand = (OemBrand)Enum.Parse(typeof(OemBrand), (string)script.Attribute("Brand") ?? "ALL", true),
                        Version = new ProductVersion((string)script.Attribute("Version")),
                        Position = (int?)script.Attribute("Position") ?? 0,
                        Culture = (string)script.Attribute("Culture") ?? string.Empty,
                        Name = (string)script.Attribute("Name"),
                        HoldOnError = (bool?)script.Attribute("HoldOnError") ?? false,
                        IsCSScript = (bool?)script.Attribute("IsCSScript") ?? false,
                        NeedsAdministrativeConnection = (bool?)script.Attribute("NeedsAdministrativeConnection") ?? false,
                        Script = script.Value,
                    });
                }
            }

            _entries = entries;
            _log.InfoFormat("Loaded {0} database script entries for {1}", _entries.Count, _engine);
        }

        /// <summary>
        /// Entries newer than the given version for the brand and language, in order of version
        /// and position.
        /// </summary>
        public List<DatabaseScriptEntry> GetScriptSince(ProductVersion version, string language)
        {
            return _entries
                .Where(e => e.Brand == OemBrand.ALL || e.Brand == Brand)
                .Where(e => string.IsNullOrEmpty(e.Culture) || e.Culture.Equals(language ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                .Where(e => version == null || e.Version > version)
                .OrderBy(e => e.Version)
                .ThenBy(e => e.Position)
                .ToList();
        }

        public int CountScriptEntries(ProductVersion version, string language)
        {
            return GetScriptSince(version, language).Count;
        }

        /// <summary>
        /// Highest version any entry of the brand leads to; 0.0.0.0 without entries.
        /// </summary>
        public ProductVersion GetHighestAvailableVersion()
        {
            return _entries
                .Where(e => e.Brand == OemBrand.ALL || e.Brand == Brand)
                .Select(e => e.Version)
                .OrderByDescending(v => v)
                .FirstOrDefault() ?? new ProductVersion(0, 0, 0, 0);
        }

        /// <summary>
        /// The database languages the scripts are written for.
        /// </summary>
        public string[] GetLanguages()
        {
            return _entries
                .Select(e => e.Culture)
                .Where(c => !string.IsNullOrEmpty(c))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(c => c, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
    }
}
