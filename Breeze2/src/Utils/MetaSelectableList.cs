namespace Breeze2.Utils
{
    /// <summary>
    /// Several selectable lists shown one after another and walked as one: moving past the end of
    /// one list selects the first item of the next, and moving up past the start selects the last
    /// item of the one before.
    /// </summary>
    public class MetaSelectableList : ISelectableList
    {
        private readonly ISelectableList[] _lists;
        private int _current = -1;

        public MetaSelectableList(ISelectableList[] lists)
        {
            _lists = lists;
        }

        public bool MoveSelection(bool downwards, bool mayCreateSelection)
        {
            if (_current >= 0 && _lists[_current].MoveSelection(downwards, false))
            {
                return true;
            }
            if (_current < 0 && !mayCreateSelection)
            {
                return false;
            }

            var step = downwards ? 1 : -1;
            var start = _current >= 0 ? _current + step : (downwards ? 0 : _lists.Length - 1);
            for (var i = start; i >= 0 && i < _lists.Length; i += step)
            {
                if (_lists[i].MoveSelection(downwards, true))
                {
                    if (_current >= 0)
                    {
                        _lists[_current].RemoveSelection();
                    }
                    _current = i;
                    return true;
                }
            }
            return false;
        }

        public bool InvokeSelected()
        {
            return _current >= 0 && _lists[_current].InvokeSelected();
        }

        public void RemoveSelection()
        {
            foreach (var list in _lists)
            {
                list.RemoveSelection();
            }
            _current = -1;
        }
    }
}
