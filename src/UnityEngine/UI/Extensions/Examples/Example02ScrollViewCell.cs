/*
 * A selectable cell for the second scroll example: it shows an item's message, tints its image
 * when its DataIndex equals the context's SelectedIndex, and on a button press passes itself to
 * the context's OnPressedCell, which Example02ScrollView sets to select the pressed cell and
 * redraw.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example02ScrollViewCell : FancyScrollViewCell<Example02CellDto, Example02ScrollViewContext>
    {
        [SerializeField]
        Text message = default;
        [SerializeField]
        Button button = default;
        [SerializeField]
        Image image = default;

        /// <summary>
        /// A non-white colour, which Program's show reports as (selected).
        /// </summary>
        static readonly Color selectedColor = new Color(1f, 0.8f, 0.2f, 1f);
        static readonly Color plainColor = Color.white;

        Example02ScrollViewContext context;

        void Start()
        {
            button.onClick.AddListener(OnPressedCell);
        }

        /// <summary>
        /// Keeps the scroll view's context, which a press reports to.
        /// </summary>
        public override void SetContext(Example02ScrollViewContext context)
        {
            this.context = context;
        }

        public override void UpdateContent(Example02CellDto itemData)
        {
            message.text = itemData.Message;
            // The selected cell is drawn in the highlight colour.
            image.color = DataIndex == context.SelectedIndex ? selectedColor : plainColor;
        }

        void OnPressedCell()
        {
            // A press before SetContext, or before the view sets the callback, does nothing.
            if (context != null && context.OnPressedCell != null)
            {
                context.OnPressedCell(this);
            }
        }
    }
}
