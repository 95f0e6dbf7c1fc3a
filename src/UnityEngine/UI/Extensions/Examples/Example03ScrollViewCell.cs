using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example03ScrollViewCell : FancyScrollViewCell<Example03CellDto, Example03ScrollViewContext>
    {
        [SerializeField]
        Text message = default;
        [SerializeField]
        Button button = default;

        Example03ScrollViewContext context;

        void Start()
        {
            button.onClick.AddListener(OnPressedCell);
        }

        /// <summary>
        /// Keeps the scroll view's context, which a press reports to.
        /// </summary>
        public override void SetContext(Example03ScrollViewContext context)
        {
            this.context = context;
        }

        public override void UpdateContent(Example03CellDto itemData)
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
