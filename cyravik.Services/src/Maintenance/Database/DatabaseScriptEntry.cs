using cyravik.Contract.Common;

namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// One step of creating or updating the database: a SQL script (or a C# script when
    /// IsCSScript is set) for one engine, brand, product version and database language.
    /// Entries of one version run in the order of Position.
    /// </summary>
    public class DatabaseScriptEntry
    {
        public DatabaseEngine DatabaseEngine { get; set; }

        public OemBrand Brand { get; set; }

        public ProductVersion Version { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// Database language the entry is for; empty for every language.
        /// </summary>
        public string Culture { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A failing entry with this flag stops the update.
        /// </summary>
        public bool HoldOnError { get; set; }

        public bool IsCSScript { get; set; }

        public bool NeedsAdministrativeConnection { get; set; }

        public string Script { get; set; }
    }
}
