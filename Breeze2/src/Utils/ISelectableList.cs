namespace Breeze2.Utils
{
    public interface ISelectableList
    {
        /// <summary>
        /// Moves the current highlight to the next/prev item.
        /// If the current item is the first or last item, depending on direction of travel:
        /// If cycle is true, the selection is moved to the other end. 
        /// </summary>
        /// <param name="downwards">If true, move the selection downwards. If false, move it upwards.</param>
        /// <param name="selectFirstItemIfNothingCurrentlySelected">If true, select the first/last item depending on the direction of travel.
        /// If false, leave the selection as it is.</param>
        /// <returns>True if the selection is moved.</returns>
        bool MoveSelection(bool downwards, bool selectFirstItemIfNothingCurrentlySelected);

        /// <summary>
        /// Tries to select an item.
        /// </summary>
        /// <returns><c>true</c> if an item was selected, otherwise <c>false</c></returns>
        bool InvokeSelected();

        /// <summary>
        /// Cancels any selection e.g. if the user changes inout mode from keyboard to mouse.
        /// </summary>
        void RemoveSelection();
    }
    
}
