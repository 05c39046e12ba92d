/*
 * Base for undoable edits on a layout component: subclasses replay themselves in PerformAction,
 * and IsEqualTo matches nothing by default.
 */
using System;
using NovaPDFComponent.LayoutComponentNamespace;

namespace LayoutEditor
{
    public abstract class Action
    {
        public LayoutComponent LayoutComponent
        {
            get;
            set;
        }

        public virtual void PerformAction(ActionType actionType)
        {
        }

        public virtual bool IsEqualTo(object obj)
        {
            return false;
        }
    }
}
