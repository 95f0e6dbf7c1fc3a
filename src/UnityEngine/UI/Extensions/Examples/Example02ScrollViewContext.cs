/*
 * Shared by Example02 cells: the selected index and a cell-press callback.
 */
using System;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example02ScrollViewContext
    {
        public int SelectedIndex;
        public Action<Example02ScrollViewCell> OnPressedCell;
    }
}
