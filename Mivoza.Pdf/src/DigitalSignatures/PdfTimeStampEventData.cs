using System;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Data of the SignatureTimestampNeeded event: the RFC 3161 request to send to a time stamp
	/// authority, and the place for its response or token.
	/// </summary>
	public class PdfTimeStampEventData
	{
		private byte[] messageImprint;
		private byte[] timeStampRequest;
		private byte[] timeStampResponse;
		private byte[] timeStampToken;

		internal PdfTimeStampEventData(byte[] messageImprint, byte[] timeStampRequest)
		{
			this.messageImprint = messageImprint;
			this.timeStampRequest = timeStampRequest;
		}

		/// <summary>
		/// Gets the hash to be time stamped.
		/// </summary>
		public byte[] MessageImprint
		{
			get { return messageImprint; }
		}

		/// <summary>
		/// Gets the DER encoded TimeStampReq.
		/// </summary>
		public byte[] TimeStampRequest
		{
			get { return timeStampRequest; }
		}

		/// <summary>
		/// Gets or sets the complete TimeStampResp returned by the authority.
		/// </summary>
		public byte[] TimeStampResponse
		{
			get { return timeStampResponse; }
			set { timeStampResponse = value; }
		}

		/// <summary>
		/// Gets or sets the time stamp token (a CMS ContentInfo); it takes precedence over the
		/// response.
		/// </summary>
		public byte[] TimeStampToken
		{
			get { return timeStampToken; }
			set { timeStampToken = value; }
		}
	}
}
