using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Mail settings of a registered system, stored as JSON. SMTP providers use the Smtp* members,
	/// Exchange Online through Graph uses the OAuth* members.
	/// </summary>
	[DataContract]
	public class dvMailConfiguration
	{
		public enum dvMailProvider
		{
			LocalNetwork,
			ExchangeOnPremise,
			GraphExchangeOnline
		}

		/// <summary>
		/// Auto is the value of configurations written before SmtpSecurity existed; it is resolved
		/// from SmtpSecure.
		/// </summary>
		public enum dvSmtpSecurity
		{
			Auto,
			SslTls,
			StartTls,
			StartTlsWhenAvailable
		}

		public enum dvSmtpAuthentication
		{
			Default,
			Ntlm
		}

		[DataMember(Order = 10)]
		public dvMailProvider MailProvider { get; set; }

		[DataMember(Order = 11)]
		public string FromAddress { get; set; }

		[DataMember(Order = 12)]
		public string SmtpHost { get; set; }

		[DataMember(Order = 13)]
		public int SmtpPort { get; set; }

		[DataMember(Order = 14)]
		public bool SmtpSecure { get; set; }

		[DataMember(Order = 15)]
		public dvSmtpSecurity SmtpSecurity { get; set; }

		[DataMember(Order = 16)]
		public dvSmtpAuthentication SmtpAuthentication { get; set; }

		[DataMember(Order = 17)]
		public string SmtpAuthUsername { get; set; }

		[DataMember(Order = 18)]
		public string SmtpAuthPassword { get; set; }

		[DataMember(Order = 19)]
		public bool SmtpIgnoreInvalidCertificate { get; set; }

		[DataMember(Order = 20)]
		public string OAuthTenantId { get; set; }

		[DataMember(Order = 21)]
		public string OAuthClientId { get; set; }

		[DataMember(Order = 22)]
		public string OAuthClientSecret { get; set; }
	}
}
