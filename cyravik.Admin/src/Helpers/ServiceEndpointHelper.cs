using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace cyravik.Admin.Helpers
{
	/// <summary>
	/// Represents a helper to get the endpoint URLs of a service
	/// </summary>
	public class ServiceEndpointHelper
	{
		/// <summary>
		/// Creates link list for the given service
		/// </summary>
		/// <param name="httpsPort">HTTPS port of the service</param>
		/// <param name="httpsAliasName">Alias name</param>
		/// <param name="service">Service name</param>
		/// <returns>A <see cref="string"/> array of URLs for the given HTTPS port and service</returns>
		public static string[] GetAllServiceEndpoints(int httpsPort, string httpsAliasName, string service)
		{

			// URLs come in this order: localhost, then Ethernet IPv4 addresses, then the host
			// name. Lookup failures are swallowed, so the localhost URL is always present.
			List<string> lstLinks = new List<string>();
			List<string> networkAddresses = new List<string>();
			networkAddresses.Add("localhost");
			try
			{
				networkAddresses.AddRange(GetAllLocalIPv4(NetworkInterfaceType.Ethernet));
			}
			catch { }

			try
			{
				networkAddresses.Add(Dns.GetHostName());
			}
			catch { }

			foreach (string networkAddress in networkAddresses)
			{
				lstLinks.Add(string.Format("https://{0}:{1}/{2}/{3}", networkAddress, httpsPort, httpsAliasName, service));
			}

			return lstLinks.ToArray();
		}

		/// <summary>
		///  Retrieves the IPv4 addresses of the active local network devices of the given type.
		/// </summary>
		/// <returns>Array of IPv4 addresses</returns>
		private static string[] GetAllLocalIPv4(NetworkInterfaceType _type)
		{
			List<string> lstIP = new List<string>();

			foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
			{
				// Only interfaces of the requested type that are Up are used. IPv6 addresses are
				// dropped below.
				if (item.NetworkInterfaceType == _type && item.OperationalStatus == OperationalStatus.Up)
				{
					foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
					{
						if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							lstIP.Add(ip.Address.ToString());
						}
					}
				}
			}

			return lstIP.ToArray();
		}
	}
}
