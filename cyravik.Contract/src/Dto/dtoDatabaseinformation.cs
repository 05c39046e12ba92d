using cyravik.Contract.Common;
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// Datenbankinformationen.
	/// </summary>
	[DataContract]
	public class dtoDatabaseinformation
	{
		/// <summary>
		/// True, wenn Daten zu der Datenbank gefunden wurden.
		/// </summary>
		[DataMember(Order = 1)]
		public bool Databaseexists { get; set; }
		
		/// <summary>
		/// True, wenn die Datenbank von cyravik ist.
		/// </summary>
		[DataMember(Order = 2)]
		public bool Iscyravikdatabase { get; set; }
		
		/// <summary>
		/// True, wenn die Datenbank leer ist.
		/// </summary>
		[DataMember(Order = 3)]
		public bool Isemptydatabase { get; set; }
		
		/// <summary>
		/// True, wenn die Datenbank erzeugt werden kann.
		/// </summary>
		[DataMember(Order = 4)]
		public bool Cancreatedatabase { get; set; }
		
		/// <summary>
		/// Versions-Informationen.
		/// </summary>
		[DataMember(Order = 5)]
		public dtoProductversion Version { get; set; }
		
		/// <summary>
		/// Datenbankmotor.
		/// </summary>
		[DataMember(Order = 6)]
		public DatabaseEngine Engine { get; set; }

		/// <summary>
		/// Der Name der Datenbank. 
		/// </summary>
		[DataMember(Order = 7)]
		public string Name { get; set; }
		
		/// <summary>
		/// Verbindungszeichenfolge.
		/// </summary>
		[DataMember(Order = 8)]
		public string Connectionstring { get; set; }
		
		/// <summary>
		/// Administrations-Verbindungszeichenfolge.
		/// </summary>
		[DataMember(Order = 9)]
		public string Administrationconnectionstring { get; set; }
		
		/// <summary>
		/// True, wenn die Datenbank aktualisiert oder erstellt werden kann.
		/// </summary>
		[DataMember(Order = 10)]
		public bool UpdateOrCreatePossible { get; set; }

		/// <summary>
		/// Das Indexverzeichnis.
		/// </summary>
		[DataMember(Order = 11)]
		public string IndexDirectory { get; set; }
	}
}
