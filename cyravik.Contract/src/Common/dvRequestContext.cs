/*
 * Holds per-request context: the referenced system and the impersonated user's number.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;
using System.Net.Http;


namespace cyravik.Contract.Common
{
	public class dvRequestContext
	{
		public int SystemReference { get; set; }
		public int ImpersonatedUser  { get; set; } //userid
	}
}
