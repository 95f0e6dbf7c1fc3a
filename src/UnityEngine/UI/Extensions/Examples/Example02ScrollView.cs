using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example02ScrollView : FancyScrollView<Example02CellDto, Example02ScrollViewContext>
    {
        [SerializeField]
        ScrollPositionController scrollPositionController = default;

        /// <summary>
        /// Hides the base Awake like Example01ScrollView, and also hands the cells' press callback
        /// to the context.
        /// </summary>
        new void Awake()
        {
            base.Awake();
            scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
            context.OnPressedCell = OnPressedCell;
        }

        public void UpdateData(List<Example02CellDto> data)
        {
            cellData = data;
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();
        }

        /// <summary>
        /// The pressed cell becomes the selected one, and the cells are redrawn to show it.
        /// </summary>
        void OnPressedCell(Example02ScrollViewCell cell)
        {
            context.SelectedIndex = cell.DataIndex;
            UpdateContents();
        }
    }
}
