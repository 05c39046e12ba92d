/*
 * Shows barcode parser test results as a tree of page, parser and barcode nodes, filled by
 * LoadTestResults. Selecting a barcode leaf runs AfterSelect, which shows the barcode's fields,
 * loads its temp image, outlines the barcode with DrawBarcodeInfoOnReaderImage, applies ImageScale
 * and scrolls the barcode into view with CenterBarcode. The Next and Prev buttons step between
 * leaves with GetNextTreeNode and GetPrevTreeNode. Ctrl plus the mouse wheel, or the zoom buttons,
 * change ImageScale and resize the picture box. On close, the bitmaps made during selection are
 * disposed and every temp image file named in the results is deleted.
 */
using cyravik.AutoProfiler.Logic.DocContent.Barcode;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace cyravik.AutoProfiler.Configurator
{
	public partial class frmBarcodeTestResults : Form
	{
		/// <summary>
		/// The outer key is the zero-based page index and the inner key is the parser name.
		/// FormClosed reads it again to find the temp files to delete.
		/// </summary>
		private Dictionary<int, Dictionary<string, List<BarcodeParserTestResult>>> _testResults;
		public frmBarcodeTestResults()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Replaces the whole tree. Null input leaves the tree empty, and FormClosed then skips all
		/// cleanup.
		/// </summary>
		public void LoadTestResults(Dictionary<int, Dictionary<string, List<BarcodeParserTestResult>>> testResults)
		{
			this._testResults = testResults;
			this.tvBarcodeScanResults.Nodes.Clear();
			if (testResults != null)
			{
				foreach (var page in testResults)
				{
					// The page key is shown plus one, so key 0 is labelled as page 1.
					var pageTreeNode = new TreeNode(string.Format("{0} {1}", Properties.Resources.Page, page.Key + 1));
					foreach (var parser in page.Value)
					{
						var parserNode = new TreeNode(parser.Key);
						pageTreeNode.Nodes.Add(parserNode);
						foreach (var barcode in parser.Value)
						{
							var barcodeNode = new TreeNode(barcode.Value);
							// Only leaves get a result in Tag. AfterSelect ignores page and parser
							// nodes because their Tag is null.
							barcodeNode.Tag = barcode;
							parserNode.Nodes.Add(barcodeNode);
						}
					}
					this.tvBarcodeScanResults.Nodes.Add(pageTreeNode);
				}
			}
		}

		private void tvBarcodeScanResults_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
		}

		private void DrawBarcodeInfoOnReaderImage(Bitmap bitmap, BarcodeParserTestResult result)
		{
			try
			{
				using (var g = Graphics.FromImage(bitmap))
				{
					var fillColor = Brushes.Blue;
					var bar = result;
					// With no position the image is still shown, but without a marker.
					if (bar.Position == null) return;
					var pen = new Pen(Color.Blue);
					// Confidence above 95 gives a green pen of width 2, 50 or less gives red, and
					// the rest stays blue. For example, 96 is green, 70 is blue and 50 is red.
					if (bar.Confidence > 95 || bar.Confidence == 101)
					{
						pen.Color = Color.Green;
						pen.Width = 2;
					}
					else if (bar.Confidence <= 50)
					{
						pen.Color = Color.Red;
					}

					// The outline is drawn at alpha 192 and the fill at alpha 48 in the same
					// colour, so the barcode stays visible under the fill.
					pen.Color = Color.FromArgb(192, pen.Color);
					g.FillPolygon(new SolidBrush(Color.FromArgb(48, pen.Color)), bar.Position.GetPoints());
					g.DrawPolygon(pen, bar.Position.GetPoints());
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// This factor multiplies the image's pixel size. It starts at 1 and is clamped so it never
		/// drops below 0.
		/// </summary>
		private float ImageScale = 1;

		private void frmBarcodeTestResults_Load(object sender, EventArgs e)
		{
			// Both the picture box and the scrolling panel around it send the wheel to one
			// handler, so zoom works while the pointer is over either one.
			this.pbBarcode.MouseWheel += pbBarcode_MouseWheel;
			(this.scBarcodeInfo.Panel2).MouseWheel += pbBarcode_MouseWheel;
		}

		private void pbBarcode_MouseWheel(object sender, MouseEventArgs e)
		{
			if (ModifierKeys.HasFlag(Keys.Control))
			{
				// One wheel notch has a delta of 120 and adds 0.05. The toolbar buttons step by
				// 0.1, so an 800x600 image at scale 1 becomes 880x660 after one zoom in.
				this.ImageScale += e.Delta * 0.00041666668f;
				if (this.ImageScale < 0.0f) this.ImageScale = 0f;

				if (pbBarcode.Image != null) this.pbBarcode.Size = new Size((int)(pbBarcode.Image.Width * ImageScale), (int)(pbBarcode.Image.Height * ImageScale));

			}
		}

		private void tsbBCNext_Click(object sender, EventArgs e)
		{
			var currentNode = this.tvBarcodeScanResults.SelectedNode;

			var nextNode = GetNextTreeNode(currentNode);
			if (nextNode != null)
			{
				this.tvBarcodeScanResults.SelectedNode = nextNode;
			}
		}

		/// <summary>
		/// Finds the next leaf in depth-first order, expanding each node it enters. When the
		/// selection is the last barcode under parser P1, the walk climbs to P1. P1's children are
		/// skipped because the start node lies under P1, so the walk moves on to P1's next sibling
		/// and descends to that sibling's first leaf. Returns null when nothing is selected or no
		/// leaf follows.
		/// </summary>
		private TreeNode GetNextTreeNode(TreeNode node, TreeNode start = null)
		{
			if (start == null) start = node;
			if (node == null) return null;
			if (node.FirstNode != null && !IsChildOf(start, node))
			{
				node.Expand();
				return GetNextTreeNode(node.FirstNode, start);
			}
			else
			{
				if (node != start && node.FirstNode == null)
				{
					return node;
				}
				else if (node.NextNode != null)
				{
					return GetNextTreeNode(node.NextNode, start);
				}
				else if (node.Parent != null)
				{
					return GetNextTreeNode(node.Parent, start);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Mirrors GetNextTreeNode, descending through LastNode and moving by PrevNode.
		/// </summary>
		private TreeNode GetPrevTreeNode(TreeNode node, TreeNode start = null)
		{
			if (start == null) start = node;
			if (node == null) return null;

			if (node.FirstNode != null && !IsChildOf(start, node))
			{
				node.Expand();
				return GetPrevTreeNode(node.LastNode, start);
			}
			else
			{
				if (node != start && node.FirstNode == null)
				{
					return node;
				}
				else if (node.PrevNode != null)
				{
					return GetPrevTreeNode(node.PrevNode, start);
				}
				else if (node.Parent != null)
				{
					return GetPrevTreeNode(node.Parent, start);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Returns true when parent is any ancestor of child, not only the direct parent, by
		/// climbing until it reaches a root.
		/// </summary>
		private bool IsChildOf(TreeNode child, TreeNode parent)
		{
			if (child.Parent == parent)
			{
				return true;
			}
			else
			{
				if (child.Parent != null)
				{
					return IsChildOf(child.Parent, parent);

				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Acts only when called with null, which is how AfterSelect calls it, and then uses the
		/// displayed barcode. The scroll offset is the scaled box centre minus half the panel size,
		/// floored at 0. For example, X values 100 and 300 at scale 1 in a 400-wide panel give 200
		/// - 200 = 0.
		/// </summary>
		private void CenterBarcode(BarcodeParserTestResult barcode)
		{
			if (barcode == null)
			{
				barcode = this._currentDisplayedBarcode;
				if (barcode == null || barcode.Position == null) return;

				this.scBarcodeInfo.Panel2.HorizontalScroll.Value = Math.Max(0, Convert.ToInt32((barcode.Position.LeftTop.X + barcode.Position.RightBottom.X) * this.ImageScale * 0.5 - this.scBarcodeInfo.Panel2.Width / 2));
				this.scBarcodeInfo.Panel2.VerticalScroll.Value = Math.Max(0, Convert.ToInt32((barcode.Position.LeftTop.Y + barcode.Position.RightBottom.Y) * this.ImageScale * 0.5 - this.scBarcodeInfo.Panel2.Height / 2));
			}
		}

		private void tsbBCPrev_Click(object sender, EventArgs e)
		{
			var currentNode = this.tvBarcodeScanResults.SelectedNode;

			var nextNode = GetPrevTreeNode(currentNode);
			if (nextNode != null)
			{
				this.tvBarcodeScanResults.SelectedNode = nextNode;
			}
		}

		private void tsbBCExpand_Click(object sender, EventArgs e)
		{
			this.tvBarcodeScanResults.ExpandAll();
		}

		private void tsbBCCollapse_Click(object sender, EventArgs e)
		{
			this.tvBarcodeScanResults.CollapseAll();
		}

		private void tsbBCZoomIn_Click(object sender, EventArgs e)
		{
			var overrideDelta = 120;
			this.ImageScale += overrideDelta * 0.000833333333333333f;
			if (this.ImageScale < 0.0f) this.ImageScale = 0f;

			if (pbBarcode.Image != null) this.pbBarcode.Size = new Size((int)(pbBarcode.Image.Width * ImageScale), (int)(pbBarcode.Image.Height * ImageScale));
		}

		private void tsbBCZoomOut_Click(object sender, EventArgs e)
		{
			var overrideDelta = -120;
			this.ImageScale += overrideDelta * 0.000833333333333333f;
			if (this.ImageScale < 0.0f) this.ImageScale = 0f;

			if (pbBarcode.Image != null) this.pbBarcode.Size = new Size((int)(pbBarcode.Image.Width * ImageScale), (int)(pbBarcode.Image.Height * ImageScale));
		}

		BarcodeParserTestResult _currentDisplayedBarcode = null;
		/// <summary>
		/// The image is copied into a 32bpp ARGB bitmap so that Graphics.FromImage can draw on it
		/// whatever pixel format the file had.
		/// </summary>
		private void tvBarcodeScanResults_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag != null && e.Node.Tag is BarcodeParserTestResult)
			{
				_currentDisplayedBarcode = e.Node.Tag as BarcodeParserTestResult;

				this.lblBCTempFileName.Text = _currentDisplayedBarcode.TempImageFile;
				this.lblBCAngle.Text = _currentDisplayedBarcode.Position?.Angle.ToString("F");
				this.lblBCValue.Text = _currentDisplayedBarcode.Value;
				this.lblBCType.Text = _currentDisplayedBarcode.MatchType.ToString();
				this.lblBCConfidence.Text = _currentDisplayedBarcode.Confidence.ToString("N");

				// The image is built from an in-memory copy, so it does not hold the temp file
				// open and FormClosed can delete the file.
				var bytes = File.ReadAllBytes(_currentDisplayedBarcode.TempImageFile);
				var stream = new MemoryStream(bytes);
				var originalBitmap = new Bitmap(Image.FromStream(stream));
				var bitmap = originalBitmap.Clone(new Rectangle(new Point(0, 0), originalBitmap.Size), PixelFormat.Format32bppArgb);
				_imagesToDispose.Add(originalBitmap);
				_imagesToDispose.Add(bitmap);
				DrawBarcodeInfoOnReaderImage(bitmap, _currentDisplayedBarcode);

				this.pbBarcode.SizeMode = PictureBoxSizeMode.Zoom;
				this.pbBarcode.Size = bitmap.Size;
				this.pbBarcode.Image = bitmap;
				// Re-applies the current zoom, so ImageScale carries over from one selected
				// barcode to the next.
				this.pbBarcode.Size = new Size((int)(pbBarcode.Image.Width * ImageScale), (int)(pbBarcode.Image.Height * ImageScale));
				CenterBarcode(null);
			}
		}

		private void lblBCTmpImageFileLbl_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Grows by two bitmaps for each selection and is emptied only when the form closes.
		/// </summary>
		List<IDisposable> _imagesToDispose = new List<IDisposable>();

		private void frmBarcodeTestResults_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		/// <summary>
		/// Runs only after results were loaded. A file named by more than one result, or one that
		/// is already gone, is skipped by the File.Exists check.
		/// </summary>
		private void frmBarcodeTestResults_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (_testResults != null)
			{
				pbBarcode.Image?.Dispose();

				var filesToRemove = _testResults.Values.SelectMany(x => x.Values).SelectMany(y => y).Select(x => x.TempImageFile).ToList();
				foreach (var item in _imagesToDispose)
				{
					item.Dispose();
				}

				foreach (var fileName in filesToRemove)
				{
					if (File.Exists(fileName)) File.Delete(fileName);
				}
			}

		}
	}
}
