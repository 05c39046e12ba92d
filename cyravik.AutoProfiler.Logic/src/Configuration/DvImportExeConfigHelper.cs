/*
 * Converts an import program's XML configuration file into an AutoProfilerConfiguration with fixed
 * defaults. ReadAPCfgFromDvImportExeConfig reads global credentials and folders from
 * configuration/settings, then asks GetAutoProfilerSettings for autoprofiler0, autoprofiler1 and
 * so on until one is missing. Each profiler node is mapped attribute by attribute, with nested
 * numbered elements for data lookups, scripts and templates. GetBarcodeParserSettings,
 * GetMailParserSettings and LoadMailserverConfig fill the parser settings chosen by
 * doccontentparser. Optional values are read inside empty catch blocks, so a missing or malformed
 * attribute keeps its default, while other failures surface from the top-level method as an
 * InvalidDataException naming the profiler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using cyravik.AutoProfiler.Logic.Helper;

namespace cyravik.AutoProfiler.Logic.Configuration
{
  public class DvImportExeConfigHelper
  {
    /// <summary>
    /// Reads the whole file into memory before parsing. A missing file or malformed XML throws from
    /// File.ReadAllText or LoadXml without being wrapped, so only per-profiler errors become
    /// InvalidDataException. The result always has Activated and Editable set, PartnerId 0 and
    /// SystemReference 1. Its description and edit stamp record the file name, the current time and
    /// the current user name.
    /// </summary>
    public cyravik.Contract.Configuration.AutoProfiler.AutoProfilerConfiguration ReadAPCfgFromDvImportExeConfig(string fileName)
    {
      // Load file
      // AutoProfiler{i} auslesen
      string xmlCfgFile = File.ReadAllText(fileName);
      // XmlDocument.LoadXml keeps no insignificant whitespace, so FirstChild checks further down
      // see elements rather than indentation.
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.LoadXml(xmlCfgFile);

      // create new default configuration
      cyravik.Contract.Configuration.AutoProfiler.AutoProfilerConfiguration apCfg = new Contract.Configuration.AutoProfiler.AutoProfilerConfiguration()
      {
        Activated = true,
        Editable = true,
        ConfigurationFileDescription = string.Format("Konfiguration aus \"{0}\"", fileName),
        LastEditedAt = DateTime.Now,
        LastEditedBy = Environment.UserName,
        PartnerId = 0,
        ConfigurationFileVersion = "1.0",
        SystemReference = 1,
        IsNtlmUserAccount = false
      };

      // Each global value is null when its element or attribute is absent, because
      // GetSingleAttributeValue turns the resulting exception into null.
      apCfg.UserName = GetSingleAttributeValue(xmlDoc, "configuration/settings/username", "value");
      apCfg.UserPassword = GetSingleAttributeValue(xmlDoc, "configuration/settings/password", "value");
      // The folder attribute of settings/mode becomes the default TargetFolder of every profiler,
      // and a profiler's own targetfolder attribute can override it later.
      string targetFolder = GetSingleAttributeValue(xmlDoc, "configuration/settings/mode", "folder");
      string backupFolder = GetSingleAttributeValue(xmlDoc, "configuration/settings/errorbackup", "folder");
      
      // The logpath value and the errorbackup folder are passed unchanged to every profiler as
      // LogFolder and ErrorBackupFolder.
      string logFolder = GetSingleAttributeValue(xmlDoc, "configuration/settings/logpath", "value");
      // A missing appSettings element, or an add element without key or value, throws here and is
      // swallowed, so this block never stops the import.
      try
      {
        XmlNode aSettingsNode = xmlDoc.SelectSingleNode("configuration/appSettings");
        foreach (XmlNode node in aSettingsNode.ChildNodes)
        {
          if (node.Name == "add")
          {
            string key = node.Attributes["key"].Value;
            string value = node.Attributes["value"].Value;
          }
        }
      }
      catch (Exception)
      {
      }
      // Profilers must be numbered from 0 without gaps. With autoprofiler0, autoprofiler1 and
      // autoprofiler3 present, two are read and the loop stops when autoprofiler2 is not found.
      int i = 0;
      while (true)
      {
        try
        {
          cyravik.Contract.Configuration.AutoProfiler.AutoProfilerSettings curAPS = GetAutoProfilerSettings(xmlDoc, i, targetFolder, backupFolder, logFolder);
          // A null result marks the end of the sequence. If not even autoprofiler0 exists,
          // AutoProfilers stays null instead of becoming an empty list.
          if (curAPS == null) break;
          if (apCfg.AutoProfilers == null) apCfg.AutoProfilers = new List<AutoProfilerSettings>();
          apCfg.AutoProfilers.Add(curAPS);
          i++;
        }
        catch (Exception ex)
        {
          // Any exception from a profiler, such as a missing sourcefolder or an invalid recursive
          // value, aborts the whole read. i still holds the index of the failing profiler, so the
          // message points at it, and the cause is kept as the inner exception.
          throw new InvalidDataException(string.Format("Fehler beim Lesen von autoprofiler{0} in \"{1}\"", i, fileName), ex);
        }
      }
      return apCfg;
    }

    /// <summary>
    /// Builds one profiler from /configuration/autoprofiler{i}, starting from the global folders
    /// and overriding them with the node's own attributes. It returns null when the element is
    /// absent, which ends the caller's loop.
    /// </summary>
    private cyravik.Contract.Configuration.AutoProfiler.AutoProfilerSettings GetAutoProfilerSettings(XmlDocument xDoc, int i, string targetFolder, string backupFolder, string logFolder)
    {
      
      // The absolute path is anchored at the document root, so only direct children of the
      // configuration element are found.
      string xPath = string.Format("/configuration/autoprofiler{0}",i);
      XmlNode apNode = xDoc.SelectSingleNode(xPath);
      if (apNode == null) return null;

      cyravik.Contract.Configuration.AutoProfiler.AutoProfilerSettings apSettings = new Contract.Configuration.AutoProfiler.AutoProfilerSettings()
      {
        Name = string.Format("autoprofiler{0}", i),
        Enabled = true,
        TargetFolder = targetFolder,
        ErrorBackupFolder = backupFolder,
        LogFolder = logFolder
      };
      // sourcefolder is required. The attribute indexer yields null for a missing attribute, and
      // the resulting NullReferenceException reaches the caller, which wraps it.
      apSettings.SourceFolder = apNode.Attributes["sourcefolder"].Value;
      try
      {
        // fieldpattern is optional. When it is absent the exception is swallowed and FieldPattern
        // keeps its default.
        apSettings.FieldPattern = apNode.Attributes["fieldpattern"].Value;
      }
      catch(Exception)
      {
      }

      // FilePattern defaults to *.* and is replaced only when a filepattern attribute exists.
      apSettings.FilePattern = "*.*";
      try
      {
        apSettings.FilePattern = apNode.Attributes["filepattern"].Value;
      }
      catch (Exception)
      {
      }
      try
      {
        // Convert.ToBoolean accepts only true or false, ignoring case. Any other text, or a
        // missing attribute, leaves SplitAllPages unchanged.
        apSettings.SplitAllPages = Convert.ToBoolean(apNode.Attributes["splitallpages"].Value);
      }
      catch(Exception)
      {
      }
      // Empty newdocindicator or profilermode values are skipped and leave the defaults in place.
      foreach (XmlAttribute xAttr in apNode.Attributes)
      {
        if (xAttr.Name == "newdocindicator" && xAttr.Value.Length > 0)
        {
          apSettings.NewDocIndicator = xAttr.Value;
        }
        else if (xAttr.Name == "profilermode" && xAttr.Value.Length > 0)
        {
          // The mode is matched case-insensitively, so parseall and ParseAll both yield ParseAll.
          // Any other non-empty value sets ParseNothing.
          switch (xAttr.Value.ToUpper())
          {
            case "PARSECONTENT": apSettings.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent; break; // >
            case "PARSEFILENAME": apSettings.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename; break;
            case "PARSEALL": apSettings.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseAll; break; // <
            default: apSettings.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseNothing; break;
          }
        }
      }

      // An explicit doccontentparser takes precedence over the mode-based choice in the else
      // branch. Its value is compared after upper-casing, so pdfcontentparser also selects the PDF
      // parser.
      if (apNode.Attributes["doccontentparser"] != null && apNode.Attributes["doccontentparser"].Value != null)
      {
        string value = apNode.Attributes["doccontentparser"].Value.ToUpper();
        if (value == "PDFCONTENTPARSER")
        {
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.PdfContentParser;
          apSettings.DocContentParserSettings = null;
        }
        else if (value == "WORDCONTENTPARSER")
        {
          // The Word and XML parsers leave DocContentParserSettings as it already is.
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.WordContentParser;
        }
        else if (value == "BARCODECONTENTPARSER")
        {
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser;
          // Both the barcode and the barcode pro values select BarcodeContentParser, and both read
          // their options from docContentParserOptions.
          apSettings.DocContentParserSettings = GetBarcodeParserSettings(apNode);
        }
        else if (value == "BARCODEPROCONTENTPARSER")
        {
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser;
          apSettings.DocContentParserSettings = GetBarcodeParserSettings(apNode);
        }
        else if (value == "MAILCONTENTPARSER")
        {
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.MailContentParser;
          // The mail parser's settings come from docContentParserOptions, and for IMAP or POP3
          // also from a server element.
          apSettings.DocContentParserSettings = GetMailParserSettings(apNode);
        }
        else if (value == "XMLCONTENTPARSER")
        {
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.XmlContentParser;
        }
        else // default none
        {
          // Unknown parser names, including an empty value, fall back to None with no parser
          // settings.
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.None;
          apSettings.DocContentParserSettings = null;
        }
      }
      else // Empfehlung: > immer PDF-Parser, <> Rückgabe Leer als Default
      {
        // Without a doccontentparser attribute, the parser follows the profiler mode read above,
        // which is why profilermode must be processed first. ParseFilename and ParseNothing get no
        // content parser; every other mode gets the PDF parser.
        if (apSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseFilename
          || apSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseNothing)
        {
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.None;
        }
        else
        {
          apSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.PdfContentParser;
          apSettings.DocContentParserSettings = null;
        }
      }

      if (apNode.Attributes["recursive"] != null
        && apNode.Attributes["recursive"].Value != null)
      {
        // Unlike splitallpages, recursive and simulation are not guarded by a try block. A value
        // other than true or false throws here and aborts the whole configuration read.
        apSettings.Recursive = Convert.ToBoolean(apNode.Attributes["recursive"].Value);
      }

      if (apNode.Attributes["simulation"] != null
        && apNode.Attributes["simulation"].Value != null)
      {
        apSettings.Simulation = Convert.ToBoolean(apNode.Attributes["simulation"].Value);
      }

      if (apNode.Attributes["targetfilename"] != null
        && apNode.Attributes["targetfilename"].Value != null)
      {
        apSettings.TargetFilename = apNode.Attributes["targetfilename"].Value;
      }

      if (apNode.Attributes["targetfolder"] != null
        && apNode.Attributes["targetfolder"].Value != null)
      {
        // A profiler-level targetfolder replaces the global folder taken from settings/mode.
        apSettings.TargetFolder = apNode.Attributes["targetfolder"].Value;
      }

      // When the first child node is object or dispatcher, the profiler's entire inner XML becomes
      // one template named Default. The bool | binds tighter than &&, so HasChildNodes guards both
      // name checks. templateN elements read below are appended to the same list.
      if (apNode.HasChildNodes && apNode.FirstChild.Name == "object" | apNode.FirstChild.Name == "dispatcher")
      {
        apSettings.Templates = new List<ImportTemplateSettings>();
        // If BeautifyXml throws here, nothing catches it and the profiler read aborts, unlike the
        // numbered templates below.
        apSettings.Templates.Add(new ImportTemplateSettings()
        {
          Name = "Default",
          Enabled = true,
          XmlContent = clsHelper.BeautifyXml(apNode.InnerXml)
        });
      }

      // Data lookups are the numbered children dataLookupOptions0, dataLookupOptions1 and so on,
      // read until the first gap. Each element name, such as dataLookupOptions0, becomes the
      // lookup's Name.
      int j = 0;
      while (true)
      {
        try
        {
          string xPathLookup = string.Format("dataLookupOptions{0}", j);
          XmlNode lookupNode = apNode.SelectSingleNode(xPathLookup);
          if (lookupNode == null) break;
          cyravik.Contract.Configuration.AutoProfiler.DataLookupSettings newDataLookup = new DataLookupSettings
          {
            Name = xPathLookup,
            Enabled = true,
            LogWarningForNoResults = true
          };
          // The if, connectionString, dataFetchStatement and dataUpdateStatement attributes are
          // copied only when present, so absent ones keep the object's defaults.
          if (lookupNode.Attributes["if"] != null && lookupNode.Attributes["if"].Value != null)
          {
            newDataLookup.Condition = lookupNode.Attributes["if"].Value;
          }
          if (lookupNode.Attributes["connectionString"] != null && lookupNode.Attributes["connectionString"].Value != null)
          {
            newDataLookup.ConnectionString = lookupNode.Attributes["connectionString"].Value;
          }
          if (lookupNode.Attributes["dataFetchStatement"] != null && lookupNode.Attributes["dataFetchStatement"].Value != null)
          {
            newDataLookup.DataFetchStatement = lookupNode.Attributes["dataFetchStatement"].Value;
          }
          if (lookupNode.Attributes["dataUpdateStatement"] != null && lookupNode.Attributes["dataUpdateStatement"].Value != null)
          {
            newDataLookup.DataUpdateStatement = lookupNode.Attributes["dataUpdateStatement"].Value;
          }
          if (apSettings.DataLookups == null) apSettings.DataLookups = new List<DataLookupSettings>();
          apSettings.DataLookups.Add(newDataLookup);
          j++;
        }
        catch (Exception ex)
        {
          // Any exception while reading a lookup ends the loop silently and keeps the lookups
          // already added.
          break;
        }
      }

      // Scripts follow the same gap-terminated numbering: script0, script1 and so on, each with
      // optional if and file attributes.
      int k = 0;
      while (true)
      {
        try
        {
          string xPathScript = string.Format("script{0}", k);
          XmlNode scriptNode = apNode.SelectSingleNode(xPathScript);
          if (scriptNode == null) break;
          cyravik.Contract.Configuration.AutoProfiler.ScriptSettings newScript = new ScriptSettings
          {
            Name = xPathScript,
            Enabled = true
          };
          if (scriptNode.Attributes["if"] != null && scriptNode.Attributes["if"].Value != null)
          {
            newScript.Condition = scriptNode.Attributes["if"].Value;
          }
          if (scriptNode.Attributes["file"] != null && scriptNode.Attributes["file"].Value != null)
          {
            newScript.ScriptFile = scriptNode.Attributes["file"].Value;
          }
          if (apSettings.Scripts == null) apSettings.Scripts = new List<ScriptSettings>();
          apSettings.Scripts.Add(newScript);
          k++;
        }
        catch (Exception ex)
        {
          break;
        }
      }

      // Numbered templates template0, template1 and so on are added after any Default template.
      // Name is set to the element name, for example template0.
      int l = 0;
      while (true)
      {
        try
        {
          string xPathTemplate = string.Format("template{0}", l);
          XmlNode templateNode = apNode.SelectSingleNode(xPathTemplate);
          if (templateNode == null) break;
          cyravik.Contract.Configuration.AutoProfiler.ImportTemplateSettings newTemplate = new ImportTemplateSettings
          {
            Name = xPathTemplate,
            Enabled = true
          };
          if (templateNode.Attributes["if"] != null && templateNode.Attributes["if"].Value != null)
          {
            newTemplate.Condition = templateNode.Attributes["if"].Value;
          }
          // An element with no inner XML yields a template without XmlContent.
          if (!string.IsNullOrEmpty(templateNode.InnerXml))
          {
            try
            {
              // Formatting is tried first. If BeautifyXml throws, the raw inner XML is stored
              // unchanged.
              newTemplate.XmlContent = clsHelper.BeautifyXml(templateNode.InnerXml);
            }
            catch
            {
              newTemplate.XmlContent = templateNode.InnerXml;
            }
          }
          if (apSettings.Templates == null) apSettings.Templates = new List<ImportTemplateSettings>();
          apSettings.Templates.Add(newTemplate);
          l++;
        }
        catch (Exception ex)
        {
          break;
        }
      } 
      return apSettings;
    }

    /// <summary>
    /// Starts with one expected barcode, a scan interval of 1, automatic recognition on and PDF
    /// page rendering off. It then adds options found under the profiler node's
    /// docContentParserOptions child.
    /// </summary>
    private cyravik.Contract.Configuration.AutoProfiler.BarcodeParserSettings GetBarcodeParserSettings(XmlNode apNode)
    {
      cyravik.Contract.Configuration.AutoProfiler.BarcodeParserSettings bcSettings = new BarcodeParserSettings()
      {
        AutomaticRecognition = true,
        ExpectedBarcodes = 1, // default
        RenderPdfPages = false, // default
        ScanInterval = 1 // default
      };
      XmlNode xNode = apNode.SelectSingleNode("docContentParserOptions/tifOutputFormat");
      // convertToPdf is read only when tifOutputFormat has attributes. A missing or non-boolean
      // value leaves ConvertToPdf unchanged.
      if (xNode != null && xNode.Attributes.Count > 0)
      {
        try
        {
          bcSettings.ConvertToPdf = Convert.ToBoolean(xNode.Attributes["convertToPdf"].Value);
        }
        catch (Exception) { }
      }
      // Parsers barcodeParser0, barcodeParser1 and so on are read until the first missing index.
      // The j++ inside the format call advances the counter on every pass. If none exist,
      // BarcodeParserList stays null.
      int j = 0;
      while (true)
      {
        string xPath = string.Format("docContentParserOptions/barcodeParser{0}", j++);
        xNode = apNode.SelectSingleNode(xPath);
        if (xNode != null)
        {
          if (bcSettings.BarcodeParserList == null) bcSettings.BarcodeParserList = new List<SingleBarcodeParserSettings>();
          // Exceptions from ReadSingleBarcodeParserSettings are not caught here. They propagate to
          // the profiler loop, which reports the whole profiler as invalid.
          bcSettings.BarcodeParserList.Add(ReadSingleBarcodeParserSettings(xNode));
        }
        else
        {
          break;
        }
      }
      return bcSettings;
    }

    /// <summary>
    /// Maps one barcodeParserN element into settings named after the element. Attribute names are
    /// matched case-insensitively, unknown attributes are ignored, and empty values keep the
    /// defaults.
    /// </summary>
    private SingleBarcodeParserSettings ReadSingleBarcodeParserSettings(XmlNode section)
    {
      // Scanning in all four directions is the default until a scandirection attribute narrows it.
      cyravik.Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings sbcSettings = new SingleBarcodeParserSettings()
      {
        BarcodeScanDirection = cyravik.Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.ScanDirection.LeftToRight |
          cyravik.Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.ScanDirection.RightToLeft |
          cyravik.Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.ScanDirection.TopToBottom |
          cyravik.Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.ScanDirection.BottomToTop,
        Enabled = true,
        Name = section.Name
      };
      for (int attrIndex = 0; attrIndex < section.Attributes.Count; attrIndex++)
      {
        switch (section.Attributes[attrIndex].Name.ToUpper())
        {
          case "BARCODETYPE":
            if (section.Attributes[attrIndex].Value.Length == 0) break;
            else if (section.Attributes[attrIndex].Value.ToUpper() == "ALL") 
            {
              // ALL ORs every defined BarcodeType value together into a single flag set. The
              // values are cast to uint for the aggregation.
              sbcSettings.RecognitionBarcodeType = (Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.BarcodeType)System.Linq.Enumerable.Aggregate(System.Linq.Enumerable.Cast<uint>(Enum.GetValues(typeof(Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.BarcodeType))), (a, b) => a | b);
            }
            else // specific barcodes as comma separated list
            {
              // A type list replaces the previous type rather than extending it. It starts from 0
              // and ORs each comma-separated enum name, so two names give the union of their
              // flags. Enum.Parse here is case-sensitive and throws on an unknown name.
              sbcSettings.RecognitionBarcodeType = 0;
              string[] barcodeSplit = section.Attributes[attrIndex].Value.Split(',');
              foreach (string barcodeType in barcodeSplit)
              {
                sbcSettings.RecognitionBarcodeType = sbcSettings.RecognitionBarcodeType | (Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.BarcodeType)Enum.Parse(typeof(Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.BarcodeType), barcodeType);
              }
            }
            break;
          case "SCANDIRECTION":
            if (section.Attributes[attrIndex].Value.Length == 0) break;
            
            // A non-empty scandirection discards the all-directions default and keeps only the
            // listed directions, for example LeftToRight,TopToBottom.
            sbcSettings.BarcodeScanDirection = 0;
            string[] scanDirectionSplit = section.Attributes[attrIndex].Value.Split(',');
            foreach (string scanDirection in scanDirectionSplit)
            {
              sbcSettings.BarcodeScanDirection = sbcSettings.BarcodeScanDirection 
                | (Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.ScanDirection)Enum.Parse(typeof(Contract.Configuration.AutoProfiler.SingleBarcodeParserSettings.ScanDirection), scanDirection);
            }
            break;
          case "BARCODEFIELDNAME":
            if (section.Attributes[attrIndex].Value.Length == 0) break;
            sbcSettings.BarcodeFieldName = section.Attributes[attrIndex].Value;
            break;
          case "PATTERN":
            if (section.Attributes[attrIndex].Value.Length == 0) break;
            sbcSettings.Pattern = section.Attributes[attrIndex].Value;
            break;
          default:  break;
        }
      }
      return sbcSettings;
    }

    /// <summary>
    /// Starts with FetchMode None, then reads the fetch mode and the local mail domains. For IMAP
    /// or POP3 only, it also reads the matching server element.
    /// </summary>
    private cyravik.Contract.Configuration.AutoProfiler.MailParserSettings GetMailParserSettings(XmlNode apNode)
    {
      cyravik.Contract.Configuration.AutoProfiler.MailParserSettings mailSettings = new MailParserSettings()
      {
        FetchMode = MailParserSettings.MailFetchMode.None
      };
      XmlNode xNode = apNode.SelectSingleNode("docContentParserOptions/mailFetchMode");
      // Only an element with exactly one attribute is used, and that attribute's value is taken
      // whatever its name. Parsing ignores case, so imap yields IMAP, while an unknown name throws
      // and aborts the profiler.
      if (xNode != null && xNode.Attributes.Count == 1)
      {
        mailSettings.FetchMode = (MailParserSettings.MailFetchMode)Enum.Parse(typeof(MailParserSettings.MailFetchMode), xNode.Attributes[0].Value, true);
      }

      xNode = apNode.SelectSingleNode("docContentParserOptions/localMailDomains");
      if (xNode != null && xNode.Attributes.Count == 1)
      {
        // As with the fetch mode, the value of the single attribute is taken regardless of that
        // attribute's name.
        mailSettings.LocalMailDomains = xNode.Attributes[0].Value;
      }

      // xNode is reset so that, for any mode other than IMAP or POP3, the localMailDomains node is
      // not passed to LoadMailserverConfig.
      xNode = null;
      if (mailSettings.FetchMode == cyravik.Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.IMAP)
      {
        xNode = apNode.SelectSingleNode("docContentParserOptions/imapSettings");
      }
      else if (mailSettings.FetchMode == cyravik.Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.POP3)
      {
        xNode = apNode.SelectSingleNode("docContentParserOptions/pop3Settings");
      }

      if (xNode != null)
      {
        LoadMailserverConfig(xNode, mailSettings);
      }
      return mailSettings;
    }

    /// <summary>
    /// Fills the server settings from an imapSettings or pop3Settings element. serverName, password
    /// and username are required, and a missing one throws a NullReferenceException out of this
    /// method. Every other attribute is optional, and a missing or unparsable value keeps the
    /// existing value.
    /// </summary>
    public void LoadMailserverConfig(XmlNode section, cyravik.Contract.Configuration.AutoProfiler.MailParserSettings pSettings)
    {
      // Reset first so that a missing ignoreInvalidCertificate attribute yields false.
      pSettings.IgnoreInvalidCertificate = false;
      pSettings.ServerName = section.Attributes["serverName"].Value;
      pSettings.Password = section.Attributes["password"].Value;
      pSettings.Username = section.Attributes["username"].Value;
      try
      {
        // Convert.ToInt32 throws on non-numeric text, which keeps the previous Port.
        pSettings.Port = Convert.ToInt32(section.Attributes["port"].Value);
      }
      catch (Exception)
      {

      }
      try
      {
        pSettings.MailFileExtension = section.Attributes["mailFileExtension"].Value; ;
      }
      catch (Exception)
      {

      }
      try
      {
        pSettings.DeleteMail = Convert.ToBoolean(section.Attributes["deleteMail"].Value);
      }
      catch (Exception)
      {

      }
      try
      {
        pSettings.AttachmentsOnly = Convert.ToBoolean(section.Attributes["attachmentsOnly"].Value);
      }
      catch (Exception)
      {

      }
      try
      {
        // secure=true selects Auto, and secure=false leaves SecureMode unchanged. A missing or
        // non-boolean secure attribute lands in the catch block and selects Tls12.
        bool secure = Convert.ToBoolean(section.Attributes["secure"].Value);
        if (secure)
        {
          pSettings.SecureMode = cyravik.Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.Auto;
        }
      }
      catch (Exception)
      {
        pSettings.SecureMode = cyravik.Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.Tls12;
      }
      try
      {
        pSettings.IgnoreInvalidCertificate = Convert.ToBoolean(section.Attributes["ignoreInvalidCertificate"].Value);
      }
      catch (Exception)
      {

      }
      try
      {
        pSettings.UnifyAttachmentNames = Convert.ToBoolean(section.Attributes["unifyAttachmentNames"].Value);
      }
      catch (Exception)
      {

      }
      try
      {
        pSettings.SubjectPattern = section.Attributes["subjectPattern"].Value;
      }
      catch (Exception)
      {

      }
      try
      {
        pSettings.FromPattern = section.Attributes["fromPattern"].Value;
      }
      catch (Exception)
      {

      }
      try
      {
        pSettings.ImapBoxName = section.Attributes["imapBoxName"].Value;
      }
      catch (Exception)
      {

      }
    }



    /// <summary>
    /// Returns the named attribute of the first node matching xPath. It returns null when the node
    /// or the attribute is missing, because the resulting NullReferenceException is caught. An
    /// invalid XPath also yields null.
    /// </summary>
    private string GetSingleAttributeValue(XmlDocument xDoc, string xPath, string attributeName)
    {
      try
      {
        return xDoc.SelectSingleNode(xPath).Attributes[attributeName].Value;
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
