using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// A node of the layer list shown by viewers (/Order): a group or a text label, with
	/// child nodes.
	/// </summary>
	public class PdfOptionalContentDisplayTreeNode
	{
		private PdfOptionalContentGroup group;
		private string label;
		private PdfOptionalContentDisplayTreeNodeCollection nodes = new PdfOptionalContentDisplayTreeNodeCollection();

		/// <summary>
		/// Creates a label node.
		/// </summary>
		public PdfOptionalContentDisplayTreeNode(string label)
		{
			this.label = label;
		}

		/// <summary>
		/// Creates a node for a group.
		/// </summary>
		public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group)
		{
			this.group = group;
		}

		/// <summary>
		/// Gets the group, or null for a label node.
		/// </summary>
		public PdfOptionalContentGroup Group
		{
			get { return group; }
		}

		/// <summary>
		/// Gets the label, or null for a group node.
		/// </summary>
		public string Label
		{
			get { return label; }
		}

		/// <summary>
		/// Gets the child nodes.
		/// </summary>
		public PdfOptionalContentDisplayTreeNodeCollection Nodes
		{
			get { return nodes; }
		}
	}

	/// <summary>
	/// Child nodes of a layer list node.
	/// </summary>
	public class PdfOptionalContentDisplayTreeNodeCollection : Collection<PdfOptionalContentDisplayTreeNode>
	{
		/// <summary>
		/// The /Order array of these nodes: a group's dictionary followed by the array of its
		/// children, a label as the first string of its children's array.
		/// </summary>
		internal PdfCosArray ToggleToolbox()
		{
			PdfCosArray order = new PdfCosArray();
			for (int i = 0; i < Count; i++)
			{
				PdfOptionalContentDisplayTreeNode node = this[i];
				if (node.Group != null)
				{
					order.Add(node.Group.GroupDictionary);
					if (node.Nodes.Count > 0)
					{
						order.Add(node.Nodes.ToggleToolbox());
					}
				}
				else
				{
					PdfCosArray labelled = node.Nodes.ToggleToolbox();
					labelled.Insert(0, new PdfCosString(node.Label ?? ""));
					order.Add(labelled);
				}
			}
			return order;
		}
	}
}
