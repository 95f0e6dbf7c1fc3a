/*
 * Fills the Example03 scroll view at startup with twenty cells, "Cell 0" through "Cell 19", built
 * with Linq and passed as one list to UpdateData.
 */
using UnityEngine;
using System.Linq;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example03CellDto
    {
        public string Message;
    }

    public class Example03Scene : MonoBehaviour
    {
        [SerializeField]
        Example03ScrollView scrollView = default;

        void Start()
        {
            var cellData = Enumerable.Range(0, 20)
                .Select(i => new Example03CellDto { Message = "Cell " + i })
                .ToList();

            scrollView.UpdateData(cellData);
        }
    }
}
