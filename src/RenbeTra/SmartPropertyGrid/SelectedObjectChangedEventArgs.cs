/*
 * Carries the objects that were selected before a selection change to event handlers through a
 * read-only property.
 */
using System;
namespace RenbeTra.SmartPropertyGrid
{
    public class SelectedObjectChangedEventArgs : EventArgs
    {
        private object[] _previousTargets;
        public SelectedObjectChangedEventArgs(object[] previousTargets)
        {
            // The array reference is kept as passed, not copied, so later changes to it show
            // through PreviousTargets.
            _previousTargets = previousTargets;
        }
        public object[] PreviousTargets
        {
            get
            {
                return _previousTargets;
            }
        }
    }
}
