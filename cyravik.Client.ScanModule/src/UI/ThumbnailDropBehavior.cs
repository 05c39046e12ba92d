/*
 * Makes an items control a drop target for reordering page thumbnails and for importing PDF or
 * TIFF files. Those files can come as file-system paths or as virtual files described by a
 * FileGroupDescriptor. DragEnter records that the control's data context is a MainWindowViewModel
 * and creates the insertion-marker manager; until that happens, DragOver only auto-scrolls and
 * Drop does nothing but hide the marker and mark the event handled. After that, DragOver scrolls
 * near the edges, sets the cursor effect and moves the marker, and DragLeave hides the marker.
 * Drop computes the insertion index, hands the payload to the view model and hides the marker.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Shapes;
using cyravik.Client.ScanModule.ViewModels;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.Win32;
using static cyravik.Client.ScanModule.clsHelper;

namespace cyravik.Client.ScanModule.UI
{
    public class ThumbnailDropBehavior : Behavior<ItemsControl>
    {
        /// <summary>
        /// Set on the first DragEnter whose data context is a MainWindowViewModel and never reset;
        /// only once it is non-null do Drop and DragOver act on the payload.
        /// </summary>
        private Type _containerType = null;
        /// <summary>
        /// Created lazily on the first DragEnter from the control's adorner layer and reused for
        /// every later drag.
        /// </summary>
        private ThumbnailListViewAdornerManager _thumbnailAdornerManager = null;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Without AllowDrop the control would receive none of the drag events wired below.
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }


        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            if (_containerType != null)
            {
                ItemsControl destinationContainer = sender as ItemsControl;
                // The item container under the pointer, or null when the drop lands on empty
                // space.
                UIElement uiElement = UIHelper.GetUIElement(destinationContainer, e.GetPosition(destinationContainer));
                int destinationIndex = -1;

                if (uiElement != null)
                {
                    // Index of the slot after the hovered item. For example, dropping on the lower
                    // half of item 3 gives 4, and on its upper half the decrement below gives 3;
                    // with no item under the pointer the index stays -1.
                    destinationIndex = destinationContainer.ItemContainerGenerator.IndexFromContainer(uiElement) + 1;

                    if (UIHelper.IsPositionAboveElement(uiElement, e.GetPosition(uiElement)))
                    {
                        destinationIndex--;
                    }
                }                

                if (AssociatedObject.DataContext is MainWindowViewModel)
                {
                    MainWindowViewModel viewModel = AssociatedObject.DataContext as MainWindowViewModel;

                    // The three payload checks are independent, so a data object carrying several
                    // formats triggers each matching import in turn.
                    if (e.Data.GetDataPresent(typeof(SinglePage)))
                    {
                        // Only the target index is passed; the dragged page stored in the data
                        // object is not used here, and the view model decides which pages move.
                        viewModel.DropSelectedElementsTo(destinationIndex);
                    }

                    if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    {
                        string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                        // File-system drops arrive as full paths and are passed on as they are,
                        // without a target index.
                        viewModel.DropExternalFilesTo(droppedFiles);
                    }

                    // Virtual files carry names and contents instead of paths, so each one is
                    // written to a temporary file first.
                    if (e.Data.GetDataPresent("FileGroupDescriptor"))
                    {
                        List<string> allTempFiles = new List<string>();
                        OutlookDataObject outlookData = new OutlookDataObject(e.Data);

                        // Names and content streams are read as two arrays and matched by
                        // position.
                        string[] fileNames = (string[])outlookData.GetData("FileGroupDescriptorW");
                        MemoryStream[] fileContents = (MemoryStream[])outlookData.GetData("FileContents");

                        for (int i = 0; i < fileNames.Length; i++)
                        {
                            string fileName = System.IO.Path.GetFileNameWithoutExtension(fileNames[i]);
                            string fileExtension = System.IO.Path.GetExtension(fileNames[i]);
                            // Each file is saved in the scan temp folder under a name from
                            // GetUniqueFileName, which takes the original base name and extension
                            // as inputs.
                            string fileToSave = GetUniqueFileName(GetScanTempPath(), fileName, fileExtension);

                            // Both streams are disposed after copying, including the source stream
                            // taken from the data object.
                            using (MemoryStream stream = fileContents[i])
                            using (FileStream fileStream = new FileStream(fileToSave, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                            {
                                stream.WriteTo(fileStream);

                                fileStream.Close();
                            }

                            // Only files that exist on disk after writing are handed on and later
                            // deleted.
                            if (File.Exists(fileToSave))
                                allTempFiles.Add(fileToSave);
                        }

                        // The finally block deletes the temp copies whether the import returns or
                        // throws, so once this handler ends the view model can no longer read
                        // them.
                        try
                        {
                            viewModel.DropExternalFilesTo(allTempFiles.ToArray());
                        }
                        finally
                        {
                            foreach (string tempFile in allTempFiles)
                                File.Delete(tempFile);
                        }
                    }


                }
            }

            // The marker is hidden after every drop, whether or not anything was imported.
            if (_thumbnailAdornerManager != null)
                _thumbnailAdornerManager.Clear();

            e.Handled = true;
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the control hides the marker, and the manager then builds a fresh one on the
            // next update.
            if (_thumbnailAdornerManager != null)
                _thumbnailAdornerManager.Clear();

            e.Handled = true;
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            ListView container = e.Source as ListView;
            ScrollViewer scrollViewer = UIHelper.FindVisualChild<ScrollViewer>(container);

            // Within 40 px of either edge the list auto-scrolls, with a step that grows
            // exponentially toward the edge.
            double draggingRange = 40;
            double draggedOffset = e.GetPosition(container).Y;

            // if dragged near the top of the listview, scroll up
            if (draggedOffset < draggingRange)
            {
                // Example: at 20 px from the top the step is (e^0.2 - 1) * 10, about 2.2 px per
                // DragOver event.
                double diff = (Math.Pow(Math.E, Math.Abs(draggingRange - draggedOffset) / 100) - 1) * 10;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - diff);
            }
            // if dragged near the bottom of the listview, scroll down
            else if (draggedOffset > container.ActualHeight - draggingRange)
            {
                // The step mirrors the upward one. At the bottom edge each DragOver scrolls about
                // 4.9 px, and at 30 px from the edge about 1.05 px.
                double diff = (Math.Pow(Math.E, (draggingRange - (container.ActualHeight - draggedOffset)) / 100) - 1) * 10;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + diff);
            }


            // The scrolling above runs even before DragEnter has recognised the view model, but
            // effects and the marker are handled only after that.
            if (_containerType != null)
            {
                SetDragDropEffects(e);
                
                // The marker is shown only for internal page moves; external files get a cursor
                // effect but no insertion line.
                if (e.Data.GetDataPresent(typeof(SinglePage)))
                {
                    if (_thumbnailAdornerManager != null)
                    {
                        ItemsControl destinationContainer = sender as ItemsControl;
                        UIElement uiElement = UIHelper.GetUIElement(destinationContainer, e.GetPosition(destinationContainer));
                        bool isPositionAboveElement = false;

                        if (uiElement != null)
                        {
                            // This is the same upper-half test that Drop uses, so the marker's
                            // edge matches the index a drop would produce.
                            isPositionAboveElement = UIHelper.IsPositionAboveElement(uiElement, e.GetPosition(uiElement));
                            _thumbnailAdornerManager.Update(uiElement, isPositionAboveElement);
                        }
                    }
                }
            }

            e.Handled = true;
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // The data context is checked only until the container type has been set once.
            if (_containerType == null)
            {
                if (AssociatedObject.DataContext != null)
                {
                    if (AssociatedObject.DataContext is MainWindowViewModel)
                    {
                        _containerType = typeof(MainWindowViewModel);
                    }
                }
            }


            if (_thumbnailAdornerManager == null)
                _thumbnailAdornerManager = new ThumbnailListViewAdornerManager(AdornerLayer.GetAdornerLayer(sender as ItemsControl));

            e.Handled = true;
        }

        private void SetDragDropEffects(DragEventArgs e)
        {
            // The effect starts at None and each later matching check overwrites it, so Copy from
            // a file payload wins over Move when both formats are present.
            e.Effects = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(SinglePage)))
            {
                e.Effects = DragDropEffects.Move;
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);

                // A single file of another type makes the whole list show as not droppable.
                if (droppedFiles != null && HasOnlyAllowedFileFormats(droppedFiles))
                    e.Effects = DragDropEffects.Copy;
            }

            if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                OutlookDataObject outlookData = new OutlookDataObject(e.Data);

                // The file type is judged by the descriptor's file names, since the contents are
                // not read while dragging over.
                string[] fileNames = (string[])outlookData.GetData("FileGroupDescriptorW");
                if (fileNames != null && HasOnlyAllowedFileFormats(fileNames))
                    e.Effects = DragDropEffects.Copy;
            }
        }

        

        /// <summary>
        /// Returns true only if every name ends in .pdf, .tif or .tiff, compared case-insensitively
        /// through ToLower. A name without an extension fails, and an empty array returns true.
        /// </summary>
        private bool HasOnlyAllowedFileFormats(string[] droppedFiles)
        {
            bool onlyAllowedFileFormats = true;

            foreach (string file in droppedFiles)
            {
                switch (System.IO.Path.GetExtension(file).ToLower())
                {
                    case ".pdf":
                    case ".tif":
                    case ".tiff":
                        break;
                    default:
                        onlyAllowedFileFormats = false;
                        break;
                }

                // The loop stops at the first disallowed name, since the result can no longer
                // change.
                if (!onlyAllowedFileFormats)
                {
                    break;
                }
            }

            return onlyAllowedFileFormats;
        }
    }
}
