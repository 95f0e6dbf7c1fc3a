using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example02ScrollViewCell : FancyScrollViewCell<Example02CellDto, Example02ScrollViewContext>
    {
        [SerializeField]
        Text message = default;
        [SerializeField]
        Button button = default;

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
        }

        void OnPressedCell()
        {
            if (context != null && context.OnPressedCell != null)
            {
                context.OnPressedCell(this);
            }
        }
    }
}
