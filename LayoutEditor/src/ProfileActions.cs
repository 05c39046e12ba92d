/*
 * Pairs a profile's Guid with its list of undo and redo actions and an index into that list.
 */
using System;
using System.Collections.Generic;

namespace LayoutEditor
{
    public class ProfileActions
    {
        public Guid Profile
        {
            get;
            set;
        }

        public List<Action> ActionsList
        {
            get;
            set;
        }

        public int ActionsIndex
        {
            get;
            set;
        }
    }

}
