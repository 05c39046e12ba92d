using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using cyravik.Client.ScanModule.Models;

namespace cyravik.Client.ScanModule.UI
{
    /// <summary>
    /// Starts a page drag when the left button goes down on the element and the pointer then leaves
    /// it before a release on the element. There is no distance threshold.
    /// </summary>
    public class ThumbnailDragBehavior : Behavior<FrameworkElement>
    {
        private Boolean isMouseClicked = false;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            this.AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;
            this.AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // mouse is clicked on Thumbnail => store it in the variable 
            isMouseClicked = true;
            
            // if that happens in combination with ctrl to add single Thumbnails 
            // to the selected Thumbnails we need to mark the event as handled
            // in order to avoid the drop behavior of the ParentListView container
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Releasing inside the element cancels the pending drag.
        /// </summary>
        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseClicked = false;
        }
        
        void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {            
            if (isMouseClicked)
            {
                object item = this.AssociatedObject.DataContext;

                if (item is SinglePage)
                {
                    // The payload is keyed by typeof(SinglePage), the format the drop behavior
                    // tests for, and only Move is offered.
                    DataObject obj = new DataObject();

                    // data type...
                    obj.SetData(typeof(SinglePage), this.AssociatedObject.DataContext);

                    // start drag-drop operation
                    DragDrop.DoDragDrop(this.AssociatedObject, obj, DragDropEffects.Move);
                }
            }

            // DoDragDrop returns only after the drag ends. Resetting here keeps a later leave from
            // starting another drag without a new press.
            isMouseClicked = false;
        }
    }
}
