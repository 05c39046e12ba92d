using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// A list of optional content groups. A page's list also knows the resource name under
	/// which each group is listed in the page's /Properties; a list bound to a COS array keeps
	/// the array in step.
	/// </summary>
	public class PdfOptionalContentGroupCollection : Collection<PdfOptionalContentGroup>
	{
		private Dictionary<PdfOptionalContentGroup, string> resourceNames = new Dictionary<PdfOptionalContentGroup, string>();
		private PdfCosArray groupsArray;
		private bool batch;

		/// <summary>
		/// Creates an empty list.
		/// </summary>
		public PdfOptionalContentGroupCollection()
		{
		}

		internal PdfOptionalContentGroupCollection(PdfCosArray groupsArray)
		{
			this.groupsArray = groupsArray;
		}

		/// <summary>
		/// True while groups are registered in bulk (loading, copying pages).
		/// </summary>
		internal bool BatchBuildMenu
		{
			get { return batch; }
			set { batch = value; }
		}

		/// <summary>
		/// Gets the group listed under the resource name, or else the group with that name.
		/// </summary>
		public PdfOptionalContentGroup this[string name]
		{
			get
			{
				foreach (KeyValuePair<PdfOptionalContentGroup, string> pair in resourceNames)
				{
					if (pair.Value == name)
					{
						return pair.Key;
					}
				}
				for (int i = 0; i < Count; i++)
				{
					if (this[i].Name == name)
					{
						return this[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Adds a group listed under the given resource name.
		/// </summary>
		internal void UpdateActivator(string resourceName, PdfOptionalContentGroup group)
		{
			if (IndexOf(group) == -1)
			{
				Add(group);
			}
			resourceNames[group] = resourceName;
		}

		/// <summary>
		/// The group whose dictionary is the given one, or null.
		/// </summary>
		internal PdfOptionalContentGroup GetOptionalContentGroupForCosObject(PdfCosDictionary groupDictionary)
		{
			for (int i = 0; i < Count; i++)
			{
				if (ReferenceEquals(this[i].GroupDictionary, groupDictionary))
				{
					return this[i];
				}
			}
			return null;
		}

		protected override void InsertItem(int index, PdfOptionalContentGroup item)
		{
			if ((groupsArray != null) && (groupsArray.IndexOf(item.GroupDictionary) == -1))
			{
				groupsArray.Add(item.GroupDictionary);
			}
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, PdfOptionalContentGroup item)
		{
			PdfOptionalContentGroup old = this[index];
			base.SetItem(index, item);
			string resourceName;
			if (resourceNames.TryGetValue(old, out resourceName))
			{
				resourceNames.Remove(old);
				resourceNames[item] = resourceName;
			}
		}

		protected override void RemoveItem(int index)
		{
			PdfOptionalContentGroup item = this[index];
			base.RemoveItem(index);
			resourceNames.Remove(item);
			if (groupsArray != null)
			{
				int position = groupsArray.IndexOf(item.GroupDictionary);
				if (position != -1)
				{
					groupsArray.RemoveAt(position);
				}
			}
		}
	}
}
