/*
 * Client plugin that receives its host through a settable property, is set up through InitPlugin
 * and InitUI, and is released through UnInit. It runs on a list of objects together with a data
 * string.
 */
using System.Collections.Generic;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;

namespace cyravik.Contract.Plugins.ClientPlugin
{
	public interface IClientPlugin
	{
		IClientPluginHost ClientPluginHost { get; set; }

		string InitJavascript { get; }

		void Run(List<dtoObjectsBase> objects, string data);

		void InitPlugin();

		void InitUI();

		void UnInit();

		AuthenticationModuleConfigurationFilter GetAuthenticationConfigurationFilter(Dictionary<string, string> parameters);

		/// <summary>
		/// The list is passed by ref, so the plugin may replace it and the caller then sees the new
		/// list.
		/// </summary>
		void GetAutoLoginInformation(Dictionary<string, string> parameters, ref List<AuthenticationInformationValue> authenticationInformationValues);
	}
}
