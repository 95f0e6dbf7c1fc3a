/*
 * Shared by Example03 cells: the selected index and a cell-press callback.
 */
using System;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example03ScrollViewContext
    {
        public int SelectedIndex;
        public Action<Example03ScrollViewCell> OnPressedCell;
    }
}
