using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Provides helper methods for working with IP addresses, including subnet validation and checks for local or
    /// special-use addresses.
    /// </summary>
    /// <remarks>This class is intended for scenarios such as network security checks, firewall rule
    /// validation, or determining whether an IP address is local. All methods are static and do not maintain any state.
    /// Support is provided for both IPv4 and IPv6 address formats, including standard and special-use ranges, as well as
    /// validation of subnet lists in CIDR notation. This class is suitable for use in web servers, firewalls, or
    /// security-sensitive applications that require precise control over network access and classification of IP
    /// addresses.</remarks>
    public static class IpAddressHelper
	{

		/// <summary>
		/// Returns IPAddress-object
		/// </summary>
		/// <param name="rawAddressString">Sting representation of remote IP address (IPv4 or IPv6)</param>
		/// 
		internal static IPAddress GetIpAddressFromString(string rawAddressString)
		{
			// A null or empty value throws rather than returning null.
			if (!string.IsNullOrEmpty(rawAddressString))
			{
				try
				{
					// Check for valid IP-address, cut after first comma if given at "XFF"-header
					int idx = rawAddressString.IndexOf(",");
					if (idx > 0)
					{
						rawAddressString = rawAddressString.Substring(0, idx);
					}

					return IPAddress.Parse(rawAddressString);
				}
				catch (Exception)
				{
					// The parse exception is not kept as inner exception. Only the raw value is
					// reported.
					throw new ApplicationException($"Could not detect IP address. Raw value was: {rawAddressString}");
				}
			}
			else
			{
				throw new ApplicationException($"Could not detect IP address. No value provided.");
			}
		}


        /// <summary>
        /// Checks, if the actual IP address is member of at least one subnet of the given comma separated list of subnets
        /// </summary>
        /// <param name="remoteIpAddress">IP-address of caller</param>
        /// <param name="subnetList">comma-separated list of subnets</param>
        /// <param name="emptyValue">return value when the subnetList is empty</param>
        /// <returns></returns>
        internal static bool IsInSubnetList(IPAddress remoteIpAddress, string subnetList, bool emptyValue)
        {
            bool found = false;

            // Entries are tested in order and the loop stops at the first match, so entries after
            // a match are never parsed.
            if (!string.IsNullOrEmpty(subnetList))
            {
                List<string> subnets = clsHelper.GetListFromCommaSeparatedString(subnetList).ToList();

                foreach (string subNet in subnets)
                {
                    if (IsInSubnet(remoteIpAddress, subNet))
                    {
                        found = true;
                        break;
                    }
                }
            }
            else
            {
                // emptyValue lets the caller decide whether an unset list allows everyone or no
                // one.
                found = emptyValue;
            }

            return found;
        }

        /// <summary>
        /// Evaluate if an IP address is within a given network subnet
        /// </summary>
        /// <param name="address">The external IP address to test</param>
        /// <param name="subnetMask">The subnet mask in CIDR notation (e.g., "192.168.1.0/24")</param>
        /// <returns>True if the address is in the subnet, false otherwise</returns>
        /// <exception cref="NotSupportedException">Thrown when an unsupported address family is used or subnet mask is invalid</exception>
        /// <example>
        /// IPAddress testIp = IPAddress.Parse("192.168.1.100");
        /// bool result = testIp.IsInSubnet("192.168.1.0/24"); // Returns true
        /// </example>
        /// <remarks>
        /// Ensure network addresses use network addresses (00: end in binary)
        /// i.e. 172.16.0.0/16, not 172.16.26.159/16 - the .Net library will throw
        /// an error if the final 32-mask bits are not zeroed
        /// Ensure if using 255.255.255.255, this is represented as /32, not /24
        /// i.e. 192.168.1.1/24, not 192.168.1.1/255.255.255.0 - the library
        /// cannot recognise the "MASK" address format
        /// Ensure the address is the same family
        /// Will throw an error if using IPv4/IPv6 comparison
        /// </remarks>
        public static bool IsInSubnet(this IPAddress address, string subnetMask)
        {
            int slashIdx = subnetMask.IndexOf("/");

            if (slashIdx == -1)
            {
                throw new NotSupportedException("Only SubNetMasks with a given prefix length are supported.");
            }

            IPAddress network = IPAddress.Parse(subnetMask.Substring(0, slashIdx));

            if (network.AddressFamily != address.AddressFamily)
            {
                return false;
            }


            // A non-numeric prefix throws FormatException.
            int prefixLength = int.Parse(subnetMask.Substring(slashIdx + 1));

            // Needed for IPv4: C# masks a uint shift count to its low 5 bits, so shifting by 32 -
            // 0 would shift by 0 and give a full mask instead of none.
            if (prefixLength == 0)
            {
                return true;
            }


            if (prefixLength < 0)
            {
                throw new NotSupportedException("A Subnetmask should not be less than 0.");
            }

            if (prefixLength > network.GetAddressBytes().Length * 8)
            {
                throw new NotSupportedException("A Subnetmask should not be longer than the address.");
            }

            if (network.AddressFamily == AddressFamily.InterNetwork)
            {
                // IPv4

                uint ip = BitConverter.ToUInt32(network.GetAddressBytes().AsEnumerable().Reverse().ToArray(), 0);

                uint ipAddress = BitConverter.ToUInt32(address.GetAddressBytes().AsEnumerable().Reverse().ToArray(), 0);

                // Example: /24 gives 0xFFFFFF00.
                uint mask = uint.MaxValue << (32 - prefixLength);

                return (ip & mask) == (ipAddress & mask);
            }
            else if (network.AddressFamily == AddressFamily.InterNetworkV6)
            {
                // IPv6

                BitArray ip = new BitArray(network.GetAddressBytes().AsEnumerable().Reverse().ToArray());

                // After reversing, BitArray index 127 is the most significant bit of the first
                // address byte, which is why the loop counts down from the top.
                BitArray ipAddress = new BitArray(address.GetAddressBytes().AsEnumerable().Reverse().ToArray());

                int length = ipAddress.Length;

                if (ip.Length != ipAddress.Length)
                {
                    throw new ArgumentException("Length of IP Address and Subnet Mask do not match.");
                }

                // Example: /64 compares indices 127 down to 64, the first 64 bits of the address.
                for (int i = length - 1; i >= length - prefixLength; i--)
                {
                    if (ipAddress[i] != ip[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            throw new NotSupportedException("Only InterNetworkV6 or InterNetwork address families are supported.");
        }

        internal static void CheckForValidSubnetList(string subnetList)
        {
            if (!string.IsNullOrEmpty(subnetList))
            {
                // Any IPv4 address and any IPv6 address serve as probes of each entry. Only
                // exceptions count, and the boolean results are ignored.
                IPAddress subNetToValidate = new IPAddress(0x7F000001);

                try
                {
                    //Test, if the list is valid is by passing an address of each family to each entry...
                    foreach (string subNet in clsHelper.GetListFromCommaSeparatedString(subnetList))
                    {
                        IsInSubnet(subNetToValidate, subNet);
                        IsInSubnet(IPAddress.IPv6Loopback, subNet);
                    }
                }
                catch (Exception)
                {
                    throw new ApplicationException($"Validation of subnet list {subnetList} failed");
                }
            }
        }

        /// <summary>
        /// Returns true, if the provided ip address is a special loopback address that references to the localhost.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static bool IsLocalhost(IPAddress ipAddress)
        {
            if (IPAddress.Loopback.Equals(ipAddress))
            {
                return true;
            }

            if (IPAddress.IPv6Loopback.Equals(ipAddress))
            {
                return true;
            }

            return false; //not the loopback interface
        }
    }
}
