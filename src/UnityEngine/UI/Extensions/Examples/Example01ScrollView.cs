/*
 * A FancyScrollView of Example01CellDto that redraws through UpdatePosition whenever its
 * ScrollPositionController reports a new position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example01ScrollView : FancyScrollView<Example01CellDto>
    {
        [SerializeField]
        ScrollPositionController scrollPositionController = default;

        new void Awake()
        {
            base.Awake();
            scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
        }

        /// <summary>
        /// Replaces the data, gives the controller the new count, then redraws the cells.
        /// </summary>
        public void UpdateData(List<Example01CellDto> data)
        {
            cellData = data;
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();
        }
    }
}
