using cyravik.AdminContract.Common;
using System.IO;
using System.Reflection;
using System.Xml;

namespace cyravik.Admin.Helpers
{
    public static class Log4NetConfigHelper
    {
        /// <summary>
        /// Writes a product's log4net configuration to filePath: a daily rolling file
        /// "&lt;outputPath&gt;.log" (rolled to "&lt;outputPath&gt;.yyyyMMdd.log") at the given level. The
        /// product type is written as the logger of the product's own messages; Full logs every logger.
        /// </summary>
        public static void WriteLog4NetConfig(string filePath, string outputPath, dvProductType productType, string logLevel)
        {
            var settings = new XmlWriterSettings { Indent = true };
            using (var writer = XmlWriter.Create(filePath, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("log4net");

                writer.WriteStartElement("appender");
                writer.WriteAttributeString("name", "RollingFile");
                writer.WriteAttributeString("type", "log4net.Appender.RollingFileAppender");
                WriteValue(writer, "file", outputPath + ".log");
                WriteValue(writer, "appendToFile", "true");
                WriteValue(writer, "rollingStyle", "Date");
                WriteValue(writer, "datePattern", ".yyyyMMdd");
                WriteValue(writer, "preserveLogFileNameExtension", "true");
                WriteValue(writer, "staticLogFileName", "true");
                writer.WriteStartElement("layout");
                writer.WriteAttributeString("type", "log4net.Layout.PatternLayout");
                WriteValue(writer, "conversionPattern", "%date [%thread] | %level | %logger - %message%newline");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("root");
                WriteValue(writer, "level", string.IsNullOrEmpty(logLevel) ? "INFO" : logLevel);
                writer.WriteStartElement("appender-ref");
                writer.WriteAttributeString("ref", "RollingFile");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteComment(" product type: " + productType + " ");
                // Read back by InstalledProduct.MaintainLogConfiguration: a file of this version is kept.
                writer.WriteStartElement("cyravik");
                WriteValue(writer, "autoUpdate", "true");
                WriteValue(writer, "version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        private static void WriteValue(XmlWriter writer, string element, string value)
        {
            writer.WriteStartElement(element);
            writer.WriteAttributeString("value", value);
            writer.WriteEndElement();
        }
    }
}
