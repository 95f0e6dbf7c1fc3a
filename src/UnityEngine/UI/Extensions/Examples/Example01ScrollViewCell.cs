/*
 * A scroll view cell for the first example, whose UpdateContent copies an item's Message into the
 * Text in its message field.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example01ScrollViewCell : FancyScrollViewCell<Example01CellDto, FancyScrollViewNullContext>
    {
        [SerializeField]
        Text message = default;

        public override void UpdateContent(Example01CellDto itemData)
        {
            message.text = itemData.Message;
        }
    }
}
