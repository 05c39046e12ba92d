/*
 * Defines the install settings section that is stored in an application configuration file, along
 * with the loader that opens that file and saves it. Each element class maps XML attributes to
 * typed properties through ConfigurationProperty attributes, and each has defaults that apply when
 * an attribute is absent. DvInstallConfiguration opens either the running executable's
 * configuration or a named file, adds a default section when none exists, and exposes the section
 * through installSection. InstallSection groups the five elements. It also derives connection
 * strings and executable paths from them, so the settings must be loaded before these derived
 * values are read.
 */
using System;
using System.Configuration;

namespace cyravik.Admin.Logic.Installation.Migration
{
    /// <summary>
    /// Each constructor opens one configuration and keeps it in config, so a later Save writes back
    /// to that same file. The static Save overload always targets the running executable's own
    /// configuration instead.
    /// </summary>
    public class DvInstallConfiguration
    {
        private Configuration config = null;
        private const string SECTIONNAME = "InstallSettings";
        /// <summary>
        /// This field holds the section object that belongs to config. Changes made through it
        /// become persistent only when Save is called on this instance.
        /// </summary>
        public InstallSection installSection = null;

        public DvInstallConfiguration()
        {
            // Create's boolean result is not checked here. The cast below reads whatever the
            // configuration holds after that call, and this is null if no section could be added.
            config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.GetSection(SECTIONNAME) == null) Create();
            installSection = (InstallSection)config.GetSection(SECTIONNAME);
        }

        public DvInstallConfiguration(string configFileName)
        {
            // Maps an arbitrary file as the executable configuration. MigrationManager uses this
            // to load a rewritten temporary copy of another installation's settings.
            config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configFileName }, ConfigurationUserLevel.None);
            if (config.GetSection(SECTIONNAME) == null) Create();
            installSection = (InstallSection)config.GetSection(SECTIONNAME);
        }

        /// <summary>
        /// Adds a default section with CreateUser set to true and writes it out. Full save mode
        /// writes every property, defaults included, so the file shows all settings explicitly.
        /// RefreshSection makes later ConfigurationManager reads pick up the new content. Any
        /// exception is swallowed and reported as false.
        /// </summary>
        private bool Create()
        {
            try
            {
                InstallSection section = new InstallSection();
                section.UserData.CreateUser = true;
                config.Sections.Add(SECTIONNAME, section);
                config.Save(ConfigurationSaveMode.Full);
                ConfigurationManager.RefreshSection(SECTIONNAME);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Persists changes made through installSection back to the file this instance opened. Any
        /// exception results in false.
        /// </summary>
        public bool Save()
        {
            try
            {
                config.Save(ConfigurationSaveMode.Full);
                ConfigurationManager.RefreshSection(SECTIONNAME);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the section in the running executable's configuration. A null argument writes a
        /// fresh default section with CreateUser set to true.
        /// </summary>
        public static bool Save(InstallSection configuration)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                InstallSection section;
                string sectionName = SECTIONNAME;
                if (configuration != null) section = configuration;
                else
                {
                    section = new InstallSection();
                    section.UserData.CreateUser = true;
                }
                // Sections.Add throws when the name is already present, so the old section has to
                // be removed first. The intermediate save persists that removal before the new
                // section is added.
                config.Sections.Remove(sectionName);
                config.Save();
                config.Sections.Add(sectionName, section);
                config.Save();
                ConfigurationManager.RefreshSection(sectionName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Holds the database account settings and the CreateUser flag. Note that the FullAccessUser
    /// property is stored under the attribute name FullAccessUsers.
    /// </summary>
    public class UserElement : ConfigurationElement
    {
        public UserElement()
        {
        }


        [ConfigurationProperty("Name", DefaultValue = "dvDatabaseService", IsRequired = true)]
        public String Username
        {
            get
            {
                return (String)this["Name"];
            }
            set
            {
                this["Name"] = value;
            }
        }

        [ConfigurationProperty("Password", DefaultValue = "cyravik", IsRequired = true)]
        public String Password
        {
            get
            {
                return (String)this["Password"];
            }
            set
            {
                this["Password"] = value;
            }
        }

        /// <summary>
        /// The string default is converted to Boolean by the configuration system, so the getter's
        /// cast to bool applies to that converted value.
        /// </summary>
        [ConfigurationProperty("CreateUser", DefaultValue = "true", IsRequired = true)]
        public Boolean CreateUser
        {
            get
            {
                return (bool)this["CreateUser"];
            }
            set
            {
                this["CreateUser"] = value;
            }
        }

        [ConfigurationProperty("FullAccessUsers", DefaultValue = "nobody", IsRequired = false)]
        public String FullAccessUser
        {
            get
            {
                return (String)this["FullAccessUsers"];
            }
            set
            {
                this["FullAccessUsers"] = value;
            }
        }
    }

    /// <summary>
    /// Holds the settings for the database server: binary location, cluster paths, service name,
    /// version, port and host.
    /// </summary>
    public class PostGreInfoElement : ConfigurationElement
    {
        public PostGreInfoElement()
        {
        }


        [ConfigurationProperty("BinaryPath", DefaultValue = "pgsql", IsRequired = true)]
        public String BinaryPath
        {
            get
            {
                // Prepends the program directory by plain concatenation, so the stored value is
                // relative. For example, a base directory of C:\App\ and the default pgsql give
                // C:\App\pgsql. The setter stores its value unchanged, so writing a getter result
                // back would add the prefix a second time.
                return AppDomain.CurrentDomain.BaseDirectory + (String)this["BinaryPath"];
            }
            set
            {
                this["BinaryPath"] = value;
            }
        }

        [ConfigurationProperty("IsInstalled", DefaultValue = "false", IsRequired = true)]
        public Boolean IsInstalled
        {
            get
            {
                return (bool)this["IsInstalled"];
            }
            set
            {
                this["IsInstalled"] = value;
            }
        }

        [ConfigurationProperty("ClusterPath", DefaultValue = "C:\\Cyravik", IsRequired = true)]
        public String ClusterPath
        {
            get
            {
                return (String)this["ClusterPath"];
            }
            set
            {
                this["ClusterPath"] = value;
            }
        }

        [ConfigurationProperty("RelLogPath", DefaultValue = "LOGS", IsRequired = true)]
        public String RelLogPath
        {
            get
            {
                return (String)this["RelLogPath"];
            }
            set
            {
                this["RelLogPath"] = value;
            }
        }

        [ConfigurationProperty("RelDataPath", DefaultValue = "DATA", IsRequired = true)]
        public String RelDataPath
        {
            get
            {
                return (String)this["RelDataPath"];
            }
            set
            {
                this["RelDataPath"] = value;
            }
        }

        [ConfigurationProperty("ServiceName", DefaultValue = "dvDatabaseService", IsRequired = true)]
        public String ServiceName
        {
            get
            {
                return (String)this["ServiceName"];
            }
            set
            {
                this["ServiceName"] = value;
            }
        }

        [ConfigurationProperty("Version", DefaultValue = "9.04", IsRequired = true)]
        public String Version
        {
            get
            {
                return (String)this["Version"];
            }
            set
            {
                this["Version"] = value;
            }
        }

        /// <summary>
        /// The string default "5432" is converted to Int32 by the configuration system before the
        /// getter casts it.
        /// </summary>
        [ConfigurationProperty("Port", DefaultValue = "5432", IsRequired = true)]
        public Int32 Port
        {
            get
            {
                return (Int32)this["Port"];
            }
            set
            {
                this["Port"] = value;
            }
        }

        /// <summary>
        /// Only the connection strings of InstallSection read Server. MigrationManager builds its
        /// own string with a fixed localhost.
        /// </summary>
        [ConfigurationProperty("Server", DefaultValue = "localhost", IsRequired = true)]
        public String Server
        {
            get
            {
                return (String)this["Server"];
            }
            set
            {
                this["Server"] = value;
            }
        }
    }

    /// <summary>
    /// Holds the indexer settings. The program path here is relative to the program directory and
    /// is resolved by InstallSection.IndexerExePath.
    /// </summary>
    public class IndexerInfoElement : ConfigurationElement
    {
        public IndexerInfoElement()
        {
        }


        /// <summary>
        /// MigrationManager.ReadIndexPath compares this value case-insensitively against the
        /// repository paths stored in the old database.
        /// </summary>
        [ConfigurationProperty("IndexPath", DefaultValue = "C:\\Cyravik\\INDEX", IsRequired = true)]
        public String IndexPath
        {
            get
            {
                return (String)this["IndexPath"];
            }
            set
            {
                this["IndexPath"] = value;
            }
        }

        [ConfigurationProperty("RelProgramPath", DefaultValue = "..\\cyravik Indexer Server", IsRequired = true)]
        public String RelProgramPath
        {
            get
            {
                return (String)this["RelProgramPath"];
            }
            set
            {
                this["RelProgramPath"] = value;
            }
        }

        [ConfigurationProperty("ExecutableFile", DefaultValue = "dvIndexEngine.dll", IsRequired = true)]
        public String ExecutableFile
        {
            get
            {
                return (String)this["ExecutableFile"];
            }
            set
            {
                this["ExecutableFile"] = value;
            }
        }

        [ConfigurationProperty("ServiceName", DefaultValue = "cyravik Indexer Server", IsRequired = true)]
        public String ServiceName
        {
            get
            {
                return (String)this["ServiceName"];
            }
            set
            {
                this["ServiceName"] = value;
            }
        }

        [ConfigurationProperty("Version", DefaultValue = "9.03", IsRequired = false)]
        public String Version
        {
            get
            {
                return (String)this["Version"];
            }
            set
            {
                this["Version"] = value;
            }
        }
    }

    /// <summary>
    /// Holds the server service settings. MigrationManager reads ServiceName to query the service
    /// account and to stop the old server.
    /// </summary>
    public class ServiceInfoElement : ConfigurationElement
    {
        public ServiceInfoElement()
        {
        }


        [ConfigurationProperty("RelProgramPath", DefaultValue = "..\\cyravik Server", IsRequired = true)]
        public String RelProgramPath
        {
            get
            {
                return (String)this["RelProgramPath"];
            }
            set
            {
                this["RelProgramPath"] = value;
            }
        }

        [ConfigurationProperty("ExecutableFile", DefaultValue = "dvService.exe", IsRequired = true)]
        public String ExecutableFile
        {
            get
            {
                return (String)this["ExecutableFile"];
            }
            set
            {
                this["ExecutableFile"] = value;
            }
        }

        [ConfigurationProperty("ServiceName", DefaultValue = "cyravik Server", IsRequired = true)]
        public String ServiceName
        {
            get
            {
                return (String)this["ServiceName"];
            }
            set
            {
                this["ServiceName"] = value;
            }
        }

        [ConfigurationProperty("RootFolder", DefaultValue = "Kundenname", IsRequired = true)]
        public String RootFolder
        {
            get
            {
                return (String)this["RootFolder"];
            }
            set
            {
                this["RootFolder"] = value;
            }
        }

        [ConfigurationProperty("DocumentFolder", DefaultValue = "C:\\Cyravik\\DOCS", IsRequired = true)]
        public String DocumentFolder
        {
            get
            {
                return (String)this["DocumentFolder"];
            }
            set
            {
                this["DocumentFolder"] = value;
            }
        }

        /// <summary>
        /// This is kept as a string rather than a number. Any conversion is up to its readers.
        /// </summary>
        [ConfigurationProperty("PDFAMode", DefaultValue = "0", IsRequired = false)]
        public String PDFAMode
        {
            get
            {
                return (String)this["PDFAMode"];
            }
            set
            {
                this["PDFAMode"] = value;
            }
        }

        [ConfigurationProperty("Version", DefaultValue = "9.03", IsRequired = false)]
        public String Version
        {
            get
            {
                return (String)this["Version"];
            }
            set
            {
                this["Version"] = value;
            }
        }
    }

    /// <summary>
    /// Holds the delete program settings. Its ServiceName defaults to the same value as
    /// ServiceInfoElement's ServiceName.
    /// </summary>
    public class DeleteInfoElement : ConfigurationElement
    {
        public DeleteInfoElement()
        {
        }

        [ConfigurationProperty("RelProgramPath", DefaultValue = "..\\dvDelete", IsRequired = true)]
        public String RelProgramPath
        {
            get
            {
                return (String)this["RelProgramPath"];
            }
            set
            {
                this["RelProgramPath"] = value;
            }
        }

        [ConfigurationProperty("ExecutableFile", DefaultValue = "dvDelete.exe", IsRequired = true)]
        public String ExecutableFile
        {
            get
            {
                return (String)this["ExecutableFile"];
            }
            set
            {
                this["ExecutableFile"] = value;
            }
        }

        [ConfigurationProperty("ServiceName", DefaultValue = "cyravik Server", IsRequired = true)]
        public String ServiceName
        {
            get
            {
                return (String)this["ServiceName"];
            }
            set
            {
                this["ServiceName"] = value;
            }
        }

        [ConfigurationProperty("Version", DefaultValue = "9.03", IsRequired = false)]
        public String Version
        {
            get
            {
                return (String)this["Version"];
            }
            set
            {
                this["Version"] = value;
            }
        }
    }

    /// <summary>
    /// The root configuration section. Every element is marked required, and the derived properties
    /// below combine values from several elements at each read.
    /// </summary>
    public class InstallSection : ConfigurationSection
    {
        public InstallSection()
        {
            InitializeDefault();
        }


        [ConfigurationProperty("UserData", IsRequired = true)]
        public UserElement UserData
        {
            get
            {
                return (UserElement)this["UserData"];
            }
            set
            {
                this["UserData"] = value;
            }
        }

        [ConfigurationProperty("PostGreData", IsRequired = true)]
        public PostGreInfoElement PostGreData
        {
            get
            {
                return (PostGreInfoElement)this["PostGreData"];
            }
            set
            {
                this["PostGreData"] = value;
            }
        }

        [ConfigurationProperty("IndexerData", IsRequired = true)]
        public IndexerInfoElement IndexerData
        {
            get
            {
                return (IndexerInfoElement)this["IndexerData"];
            }
            set
            {
                this["IndexerData"] = value;
            }
        }

        [ConfigurationProperty("ServiceData", IsRequired = true)]
        public ServiceInfoElement ServiceData
        {
            get
            {
                return (ServiceInfoElement)this["ServiceData"];
            }
            set
            {
                this["ServiceData"] = value;
            }
        }

        [ConfigurationProperty("DeleteData", IsRequired = true)]
        public DeleteInfoElement DeleteData
        {
            get
            {
                return (DeleteInfoElement)this["DeleteData"];
            }
            set
            {
                this["DeleteData"] = value;
            }
        }

        /// <summary>
        /// Connects to the template1 database with the configured account. With default host and
        /// port the result begins "Server=localhost;Port=5432;User=". It differs from
        /// StandardConnectionString only in the Database value.
        /// </summary>
        public String AdministrationConnectionString
        {
            get
            {
                return "Server=" + PostGreData.Server + ";Port=" +  PostGreData.Port.ToString() + ";User=" + UserData.Username + ";Password=" + UserData.Password +
                ";Database=template1;encoding=UNICODE;MaxPoolSize=75;CommandTimeout=60;";
            }
        }

        /// <summary>
        /// Targets the product's own cyravik database. The values are inserted without escaping, so
        /// a user name or password containing a semicolon would change the meaning of the resulting
        /// string.
        /// </summary>
        public String StandardConnectionString
        {
            get
            {
                return "Server=" + PostGreData.Server + ";Port=" + PostGreData.Port.ToString() + ";User=" + UserData.Username + ";Password=" + UserData.Password + 
                ";Database=cyravik;encoding=UNICODE;MaxPoolSize=75;CommandTimeout=60;";
            }
        }

        /// <summary>
        /// Resolves the server executable against the program directory, e.g. "&lt;program
        /// dir&gt;\..\cyravik Server\dvService.exe".
        /// </summary>
        public String ServiceExePath
        {
            get
            {
                String basePath = AppDomain.CurrentDomain.BaseDirectory;
                // Path.Combine keeps the ".." segment as it is without resolving it. If
                // RelProgramPath were rooted, Combine would drop the base directory and return the
                // rooted path.
                basePath =  System.IO.Path.Combine(basePath, ServiceData.RelProgramPath);
                basePath = System.IO.Path.Combine( basePath , ServiceData.ExecutableFile);
                return basePath;
            }
        }

        /// <summary>
        /// Derived from the cluster path, e.g. "C:\Cyravik" gives "C:\Cyravik\index"; it ignores
        /// IndexerData.IndexPath.
        /// </summary>
        public String IndexerPath
        {
            get
            {
                String fullPath = PostGreData.ClusterPath;
                fullPath = System.IO.Path.Combine(fullPath, "index");
                return fullPath;
            }
        }

        /// <summary>
        /// With the defaults this resolves to "&lt;program dir&gt;\..\cyravik Indexer
        /// Server\dvIndexEngine.dll", and the ".." segment is not normalized.
        /// </summary>
        public String IndexerExePath
        {
            get
            {
                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                basePath = System.IO.Path.Combine(basePath, IndexerData.RelProgramPath);
                basePath = System.IO.Path.Combine(basePath, IndexerData.ExecutableFile);
                return basePath;
            }

        }

        /// <summary>
        /// With the defaults this resolves to "&lt;program dir&gt;\..\dvDelete\dvDelete.exe", built
        /// the same way as ServiceExePath.
        /// </summary>
        public String DeleteExePath
        {
            get
            {
                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                basePath = System.IO.Path.Combine(basePath, DeleteData.RelProgramPath);
                basePath = System.IO.Path.Combine(basePath, DeleteData.ExecutableFile);
                return basePath;
            }

        }
    }
}
