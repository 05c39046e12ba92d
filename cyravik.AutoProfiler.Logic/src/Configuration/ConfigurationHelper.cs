/*
 * Loads and saves the auto-profiler configuration, which is kept on disk as encrypted JSON.
 * Reading decrypts the file and parses it with Json.NET into a dynamic tree. It then adds a
 * "__type" hint to each profiler's parser settings, picked from its DocContentParser value, and
 * passes the re-serialized text to ServiceStack.Text, which uses the hint to build the concrete
 * settings class. Writing copies any existing file into a timestamped backup folder, then
 * overwrites it with the encrypted ServiceStack serialization.
 */
using cyravik.Contract.Configuration;
using cyravik.Contract.Configuration.AutoProfiler;
using Newtonsoft.Json;
using ServiceStack.Text;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;
using JsonSerializer = ServiceStack.Text.JsonSerializer;
using Formatting = Newtonsoft.Json.Formatting;

namespace cyravik.AutoProfiler.Logic.Configuration
{
    public class ConfigurationHelper
    {
        static ConfigurationHelper()
        {
            // The parser settings travel as "__type"-hinted objects; ServiceStack.Text creates only
            // runtime types it is allowed to, here the parser settings classes.
            JsConfig.AllowRuntimeType = t => typeof(IDocContentParserSettings).IsAssignableFrom(t);
        }

        public AutoProfilerConfiguration ReadAutoProfilerConfigurationFromFile(string configFile)
        {
            string encrypt = File.ReadAllText(configFile, Encoding.UTF8);
            string text = SymmetricCryptoHelper.Decrypt(encrypt);
            dynamic config = JsonConvert.DeserializeObject(text);
            // If the decrypted text parses to nothing or has no AutoProfilers entry, the loop is
            // skipped and the parsed JSON goes on unchanged.
            dynamic apConfig = config != null && config["AutoProfilers"] != null ? config["AutoProfilers"] : null;

            if (apConfig != null)
            {
                for (int i = 0; i < apConfig.Count; i++)
                {
                    // Only entries that carry settings get a hint; a DocContentParser value
                    // matching none of the branches leaves its settings without a "__type".
                    if (apConfig[i]["DocContentParserSettings"] != null)
                    {
                        // Each branch maps one parser kind to its settings class by
                        // assembly-qualified name. A new parser kind needs its own branch here,
                        // and its class must implement IDocContentParserSettings, or the static
                        // constructor's rule will not let ServiceStack create it.
                        if (apConfig[i].DocContentParser == AutoProfilerSettings.DocContentParsers.XmlContentParser)
                        {
                            apConfig[i]["DocContentParserSettings"]["__type"] = "cyravik.Contract.Configuration.AutoProfiler.XmlParserSettings, cyravik.Contract";
                        }
                        else if (apConfig[i].DocContentParser == AutoProfilerSettings.DocContentParsers.BarcodeContentParser)
                        {
                            apConfig[i]["DocContentParserSettings"]["__type"] = "cyravik.Contract.Configuration.AutoProfiler.BarcodeParserSettings, cyravik.Contract";
                        }
                        else if (apConfig[i].DocContentParser == AutoProfilerSettings.DocContentParsers.CsvContentParser)
                        {
                            apConfig[i]["DocContentParserSettings"]["__type"] = "cyravik.Contract.Configuration.AutoProfiler.CsvParserSettings, cyravik.Contract";
                        }
                        else if (apConfig[i].DocContentParser == AutoProfilerSettings.DocContentParsers.PdfContentParser)
                        {
                            apConfig[i]["DocContentParserSettings"]["__type"] = "cyravik.Contract.Configuration.AutoProfiler.PdfParserSettings, cyravik.Contract";
                        }
                        else if (apConfig[i].DocContentParser == AutoProfilerSettings.DocContentParsers.WordContentParser)
                        {
                            apConfig[i]["DocContentParserSettings"]["__type"] = "cyravik.Contract.Configuration.AutoProfiler.WordParserSettings, cyravik.Contract";
                        }
                        else if (apConfig[i].DocContentParser == AutoProfilerSettings.DocContentParsers.MailContentParser)
                        {
                            apConfig[i]["DocContentParserSettings"]["__type"] = "cyravik.Contract.Configuration.AutoProfiler.MailParserSettings, cyravik.Contract";
                        }
                    }
                }
            }

            // The hints are added to the Json.NET tree, but the typed object is built by
            // ServiceStack.Text from a string, so the tree is turned back into text first.
            string apConfigJson = JsonConvert.SerializeObject(config, Formatting.Indented);
            return JsonSerializer.DeserializeFromString<AutoProfilerConfiguration>(apConfigJson);
        }

        public void WriteAutoProfilerConfiguration(string configFile, AutoProfilerConfiguration apCfg)
        {
            // The folder name uses the current local time down to ten-millionths of a second, so
            // successive saves normally get separate folders under "bak" beside the config file.
            string backupFolder = Path.Combine(Path.GetDirectoryName(configFile), "bak", DateTime.Now.ToString("yyyyMMdd_hhmmss.fffffff"));
            // On a first save, when no config file exists yet, no backup is made.
            if (File.Exists(configFile))
            {
                if (!Directory.Exists(backupFolder))
                {
                    Directory.CreateDirectory(backupFolder);
                }
                string backupConfig = Path.Combine(backupFolder, Path.GetFileName(configFile));
                // An existing copy is kept, because File.Copy with overwrite set to false would
                // throw on it.
                if (!File.Exists(backupConfig))
                {
                    File.Copy(configFile, backupConfig, false);
                }
            }

            // The whole ServiceStack serialization is encrypted as one string, which is the form
            // the file reader decrypts.
            string json = JsonSerializer.SerializeToString(apCfg);
            string encrypt = SymmetricCryptoHelper.Encrypt(json);
            File.WriteAllText(configFile, encrypt, Encoding.UTF8);
        }

        /// <summary>
        /// Returns plain, unencrypted JSON.
        /// </summary>
        public string ConvertToJson(AutoProfilerConfiguration apCfg)
        {
            return JsonSerializer.SerializeToString(apCfg);
        }

        /// <summary>
        /// Unlike the file reader, this adds no "__type" hints, so parser settings resolve only if
        /// the JSON already carries them.
        /// </summary>
        public AutoProfilerConfiguration ReadAutoProfilerConfigurationFromJson(string json)
        {
            return JsonSerializer.DeserializeFromString<AutoProfilerConfiguration>(json);
        }
    }
}
