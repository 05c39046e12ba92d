/*
 * Records a change to the pages that a layout component applies to, storing the previous and the
 * new selection together with their range strings. PerformAction picks one side by action type and
 * sets the view flag that belongs to that selection. Range text is written only when the chosen
 * selection is Ranges, so the other selections leave RangePagesView untouched.
 */
using System;
using NovaPDFComponent.LayoutComponentNamespace;

namespace LayoutEditor
{
    class ChangePagesAction : Action
    {
        public Pages PreviousPageSelection { get; set; }
        public String PreviousPagesRanges { get; set; }
        public Pages PageSelection { get; set; }
        public String PagesRanges { get; set; }

        public override void PerformAction(ActionType actionType)
        {
            // Undo restores the previous selection; every other action type applies the new one.
            Pages pageToShow = (actionType == ActionType.Undo) ? PreviousPageSelection : PageSelection;
            // A selection value that has no case below changes nothing.
            switch (pageToShow)
            {
                case Pages.First:
                    LayoutComponent.FirstPageView = true;
                    break;
                case Pages.Last:
                    LayoutComponent.LastPageView = true;
                    break;
                case Pages.Odd:
                    LayoutComponent.OddPagesView = true;
                    break;
                case Pages.Even:
                    LayoutComponent.EvenPagesView = true;
                    break;
                case Pages.All:
                    LayoutComponent.AllPagesView = true;
                    break;
                // The range string is picked by the same undo test as the selection, so undoing
                // back to a Ranges selection also restores the earlier range text.
                case Pages.Ranges:
                    LayoutComponent.PagesView = true;
                    LayoutComponent.RangePagesView = (actionType == ActionType.Undo) ? PreviousPagesRanges : PagesRanges;
                    break;
            }
        }

        public override bool IsEqualTo(object obj)
        {
            if (obj is ChangePagesAction)
            {
                var toCompare = obj as ChangePagesAction;
                return (LayoutComponent == toCompare.LayoutComponent)
                    && (PreviousPageSelection == toCompare.PreviousPageSelection)
                    && (PreviousPagesRanges == toCompare.PreviousPagesRanges)
                    && (PageSelection == toCompare.PageSelection)
                    && (PagesRanges == toCompare.PagesRanges);
            }

            return false;
        }
    }
}
