using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Optional content group (layer): content marked with it is shown or hidden together.
	/// </summary>
	public class PdfOptionalContentGroup
	{
		private PdfCosDictionary groupDictionary;
		private PdfOptionalContentGroupDefaultState defaultState = PdfOptionalContentGroupDefaultState.On;
		private bool locked;
		private PdfOptionalContentGroupVisibilityState visibilityState;
		private PdfOptionalContentGroupPrintState printState;
		private PdfOptionalContentGroupExportState exportState;

		/// <summary>
		/// Creates a group.
		/// </summary>
		public PdfOptionalContentGroup()
		{
			groupDictionary = new PdfCosDictionaryContainer();
			groupDictionary[PdfNames.Type] = new PdfCosName("/OCG");
			groupDictionary[PdfNames.Name] = new PdfCosString("");
		}

		/// <summary>
		/// Creates a group with the given name.
		/// </summary>
		public PdfOptionalContentGroup(string name)
			: this()
		{
			Name = name;
		}

		internal PdfOptionalContentGroup(PdfCosDictionary groupDictionary)
		{
			this.groupDictionary = groupDictionary;
		}

		/// <summary>
		/// Gets or sets the name shown in the viewer's layer list.
		/// </summary>
		public string Name
		{
			get
			{
				PdfCosString name = groupDictionary[PdfNames.Name] as PdfCosString;
				return name != null ? name.Value : "";
			}
			set { groupDictionary[PdfNames.Name] = new PdfCosString(value ?? ""); }
		}

		/// <summary>
		/// Gets or sets whether the group is on or off when the document opens.
		/// </summary>
		public PdfOptionalContentGroupDefaultState DefaultState
		{
			get { return defaultState; }
			set { defaultState = value; }
		}

		/// <summary>
		/// Gets or sets whether the user cannot change the group's state.
		/// </summary>
		public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}

		/// <summary>
		/// Gets or sets the visibility on screen.
		/// </summary>
		public PdfOptionalContentGroupVisibilityState VisibilityState
		{
			get { return visibilityState; }
			set
			{
				visibilityState = value;
				SetUsage(PdfNames.View, "/ViewState", value == PdfOptionalContentGroupVisibilityState.AlwaysVisible, value == PdfOptionalContentGroupVisibilityState.NeverVisible);
			}
		}

		/// <summary>
		/// Gets or sets the visibility when printed.
		/// </summary>
		public PdfOptionalContentGroupPrintState PrintState
		{
			get { return printState; }
			set
			{
				printState = value;
				SetUsage(PdfNames.Print, "/PrintState", value == PdfOptionalContentGroupPrintState.AlwaysPrint, value == PdfOptionalContentGroupPrintState.NeverPrint);
			}
		}

		/// <summary>
		/// Gets or sets the visibility when exported.
		/// </summary>
		public PdfOptionalContentGroupExportState ExportState
		{
			get { return exportState; }
			set
			{
				exportState = value;
				SetUsage(PdfNames.Export, "/ExportState", value == PdfOptionalContentGroupExportState.AlwaysExport, value == PdfOptionalContentGroupExportState.NeverExport);
			}
		}

		/// <summary>
		/// The group dictionary.
		/// </summary>
		internal PdfCosDictionary GroupDictionary
		{
			get { return groupDictionary; }
		}

		/// <summary>
		/// Writes the usage entry (/Usage /View << /ViewState /ON >> and the like).
		/// </summary>
		private void SetUsage(PdfCosName category, string stateKey, bool on, bool off)
		{
			PdfCosDictionary usage = groupDictionary["/Usage"] as PdfCosDictionary;
			if (usage == null)
			{
				usage = new PdfCosDictionary();
				groupDictionary["/Usage"] = usage;
			}
			if (!on && !off)
			{
				usage[category] = null;
				return;
			}
			PdfCosDictionary entry = new PdfCosDictionary();
			entry[stateKey] = new PdfCosName(on ? "/ON" : "/OFF");
			usage[category] = entry;
		}
	}
}
