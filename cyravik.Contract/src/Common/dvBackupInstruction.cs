/*
 * Data contract describing one backup job. It holds the job's identity, its folders, size and time
 * limits, what to include, the registered systems and the database settings, and after the run its
 * start, end and success. Members serialize in DataMember order 10 to 28.
 */
using cyravik.Contract.Dto;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public class dvBackupInstruction
	{
		[DataMember(Order = 10)]
		public string Guid { get; set; }

		[DataMember(Order = 11)]
		public string Name { get; set; }

		[DataMember(Order = 12)]
		public int JobId { get; set; }

		[DataMember(Order = 13)]
		public int Id { get; set; }

		[DataMember(Order = 14)]
		public string TempFolder { get; set; }

		[DataMember(Order = 15)]
		public string TempSpaceNeeded { get; set; }

		[DataMember(Order = 16)]
		public string BackupStoreFolder { get; set; }
		
		[DataMember(Order = 17)]
		public string BackupFolder { get; set; }

		[DataMember(Order = 18)]
		public string BinaryFolder { get; set; }

		[DataMember(Order = 19)]
		public int PartSize { get; set; }

		[DataMember(Order = 20)]
		public int Timeout { get; set; }

		/// <summary>
		/// The name is used as it stands; without a Name on DataMember, the property name is the
		/// serialized member name.
		/// </summary>
		[DataMember(Order = 21)]
		public bool IncludeFilesytem { get; set; }

		[DataMember(Order = 22)]
		public bool IncludeIndex { get; set; }

		/// <summary>
		/// The list and the dictionary are null until assigned, because the class never creates
		/// them.
		/// </summary>
		[DataMember(Order = 23)]
		public List<dtoRegisteredsystemsInformation> RegisteredSystemsInformation { get; set; }

		[DataMember(Order = 24)]
		public Dictionary<string, string> DatabaseConfiguration { get; set; }

		[DataMember(Order = 25)]
		public DatabaseEngine DatabaseEngine { get; set; }

		/// <summary>
		/// BackupStarted and BackupEnded are DateTime.MinValue until set, and Successful is false.
		/// </summary>
		[DataMember(Order = 26)]
		public DateTime BackupStarted { get; set; }

		[DataMember(Order = 27)]
		public DateTime BackupEnded { get; set; }

		[DataMember(Order = 28)]
		public bool Successful { get; set; }
	}
}
