// Stand-in for the Unity UI Extensions package: HorizontalScrollSnap, FancyScrollView with its
// cells, ScrollPositionController, CooldownButton and SoftMaskScript. Pages, cells and cooldowns
// are kept as state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartingScreen;
        public UnityEvent OnSelectionPageChangedEvent = new UnityEvent();
        int page;

        // Turning to another page raises the page-changed event.
        public int CurrentPage
        {
            get => page;
            set
            {
                if (value == page) return;
                page = value;
                OnSelectionPageChangedEvent.Invoke();
            }
        }

        void Start()
        {
            page = StartingScreen;
        }

        public void GoToScreen(int screenIndex) => CurrentPage = screenIndex;
    }

    public abstract class FancyScrollViewCell<TData, TContext> : MonoBehaviour where TContext : class, new()
    {
        public int DataIndex { get; set; }

        public virtual void SetContext(TContext context) { }

        public abstract void UpdateContent(TData itemData);

        public virtual void UpdatePosition(float position) { }
    }

    public sealed class FancyScrollViewNullContext { }

    // Makes one cell from cellBase under cellContainer for each data item.
    public class FancyScrollView<TData, TContext> : MonoBehaviour where TContext : class, new()
    {
        [SerializeField]
        protected GameObject cellBase;
        [SerializeField]
        protected Transform cellContainer;
        protected List<TData> cellData = new List<TData>();
        protected TContext context = new TContext();
        readonly List<FancyScrollViewCell<TData, TContext>> cells = new List<FancyScrollViewCell<TData, TContext>>();

        protected void Awake()
        {
            if (cellBase != null) cellBase.SetActive(false);
        }

        protected void UpdateContents()
        {
            while (cellBase != null && cells.Count < cellData.Count)
            {
                GameObject go = Instantiate(cellBase, new Vector3(), Quaternion.identity);
                go.transform.SetParent(cellContainer);
                go.SetActive(true);
                cells.Add(go.GetComponent<FancyScrollViewCell<TData, TContext>>());
            }
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].gameObject.SetActive(i < cellData.Count);
                if (i >= cellData.Count) continue;
                cells[i].DataIndex = i;
                cells[i].SetContext(context);
                cells[i].UpdateContent(cellData[i]);
            }
        }

        protected void UpdatePosition(float position)
        {
            for (int i = 0; i < cells.Count; i++) cells[i].UpdatePosition(i - position);
        }
    }

    public class FancyScrollView<TData> : FancyScrollView<TData, FancyScrollViewNullContext> { }

    public class ScrollPositionController : MonoBehaviour
    {
        public class UpdatePositionEvent : UnityEvent<float> { }

        /// <summary>
        /// Nothing in this stub raises OnUpdatePosition. In UI Extensions the controller raises it
        /// as the scroll position moves, and that is what drives the cells' UpdatePosition.
        /// </summary>
        public UpdatePositionEvent OnUpdatePosition = new UpdatePositionEvent();

        public int DataCount { get; private set; }

        public void SetDataCount(int dataCount) => DataCount = dataCount;
    }

    // A click starts the cooldown; the elapsed time counts up to the timeout, then resets.
    public class CooldownButton : MonoBehaviour, IPointerClickHandler
    {
        public float CooldownTimeout = 1f;
        public float CooldownTimeElapsed;
        public bool CooldownActive;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (CooldownActive) return;
            CooldownActive = true;
            CooldownTimeElapsed = 0f;
        }

        void Update()
        {
            if (!CooldownActive) return;
            CooldownTimeElapsed += Time.deltaTime;
            if (CooldownTimeElapsed >= CooldownTimeout)
            {
                CooldownActive = false;
                CooldownTimeElapsed = 0f;
            }
        }
    }

    public class SoftMaskScript : MonoBehaviour
    {
        public float CutOff;
    }
}
