/*
 * Builds the server settings at startup from the stored product configuration and the command
 * line. A missing product configuration becomes an empty default object. Empty colours are filled
 * from the global brand profile, and an unset expression evaluator is resolved from the
 * deprecated-engine flag.
 */
using System;
using System.Collections.Generic;
using cyravik.AdminContract.Configuration;
using cyravik.Branding;
using cyravik.Services.Branding;
using cyravik.Services.Common;


namespace cyravik.Server
{
    class ConfigReader
    {
        /// <summary>
        /// Read app.config
        /// </summary>
        /// <param name="args">Command line parameter</param>
        internal ServerSettings ReadConfiguration(String[] args)
        {
            ServerSettings result = new ServerSettings();

			result.CurrentBaseSettings = ProductConfigurationHelper.ReadProductConfiguration();

			// Later code reads CurrentBaseSettings without null checks, so a missing product
			// configuration is replaced by a default DTO.
			if (result.CurrentBaseSettings == null)
			{
				result.CurrentBaseSettings = new cyravik.AdminContract.Dto.dtoProductConfiguration();
			}
            // With no arguments the process runs as a service. With arguments, StartAsService is
            // changed only by an interactive switch; otherwise it keeps the value ServerSettings
            // gives it.
            if (args == null || args.Length == 0)
            {
                result.StartAsService = true;
            }
            else
            {
                foreach (String arg in args)
                {
                    // '/' oder '-' entfernen
                    String argument = arg;
                    // Every leading '/' or '-' is stripped, but one character is always kept, so
                    // "--i=false" becomes "i=false" and "-" stays "-".
                    while (argument.Length > 1 && (argument.StartsWith("/") || argument.StartsWith("-")))
                    {
                        argument = argument.Remove(0, 1);
                    }

                    int splitPos = 0;

                    // The first '=' wins over any ':', so "i:a=b" splits into key "i:a" and value
                    // "b". A separator at position 0 is not treated as a split.
                    int pos = argument.IndexOf("=");
                    if (pos > 0)
                        splitPos = pos;
                    else
                    {
                        pos = argument.IndexOf(":");
                        if (pos > 0)
                            splitPos = pos;
                    }

                    if (splitPos > 0)
                    {
                        String argKeyName = argument.Substring(0, splitPos);
                        String argValue = argument.Substring(splitPos + 1);

                        // Key prüfen 
                        switch (argKeyName.ToUpper())
                        {
                            case "I":
                            case "INTERACTIVE":
                                // The value says whether to run interactively, so "/i:true" sets
                                // StartAsService to false. A value that Convert.ToBoolean cannot
                                // parse, including an empty one as in "i=", throws
                                // FormatException.
                                result.StartAsService = !Convert.ToBoolean(argValue);
                                break;
                            
                        }
                    }
                    else
                    {
                        // A bare switch with no value, such as "-interactive", means interactive.
                        // Unknown keys and flags are ignored.
                        if (argument.ToUpper() == "I" || argument.ToUpper() == "INTERACTIVE") result.StartAsService = false;
                    }

                }
            }

            if (String.IsNullOrEmpty(result.CurrentBaseSettings.Color1))
            {
                result.CurrentBaseSettings.Color1 = ServerBrandManager.GlobalProfile.ProductColor1;
            }

            if (String.IsNullOrEmpty(result.CurrentBaseSettings.Color2))
            {
                result.CurrentBaseSettings.Color2 = ServerBrandManager.GlobalProfile.ProductColor2;
            }

            // NoEvaluation counts as "not chosen": it becomes SpringNet only when the deprecated
            // flag is set, and DynamicExpressoEvaluator otherwise.
            if((result.CurrentBaseSettings.SelectedExpressionEvaluator == AdminContract.Common.dvConditionEvaluator.NoEvaluation))
            {
                if(result.CurrentBaseSettings.UseDeprecatedSpringExpressionEngine)
                {
                    result.CurrentBaseSettings.SelectedExpressionEvaluator = AdminContract.Common.dvConditionEvaluator.SpringNet;
                }
                else
                {
                    result.CurrentBaseSettings.SelectedExpressionEvaluator = AdminContract.Common.dvConditionEvaluator.DynamicExpressoEvaluator;
                }
            }
            return result;
        }
    }
}
