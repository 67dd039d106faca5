/*
 * Shows a List<ITEM> through the displayers list, limited to a window of at most maxLength items.
 * GetBeginEndIndices picks the window from reversed, lastItems and offset. The setters of those
 * fields, and Items, Add and Remove, all call Refresh; Items, Add and Remove do so only while the
 * component is active. Enumerating the component yields the Item of each displayer, so
 * DisplayedItems, Length and onRefresh describe what is shown, while ItemCount and Contains
 * describe the whole list. OnDisable destroys the displayers and OnEnable calls Refresh again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public partial class ItemsListDisplayer<ITEM, EVENT, DISPLAYER> :
        MonoBehaviour,
        IEnumerable<ITEM>, IItemsList<ITEM, EVENT, DISPLAYER>
        where EVENT : UnityEvent<ITEM>, new()
        where DISPLAYER : ItemDisplayer<ITEM, EVENT>
    {
        [Header("Items")]
        [SerializeField]
        protected List<ITEM> items = null;
        /// <summary>
        /// Counts all items, unlike Length, which counts displayers in the current window.
        /// </summary>
        public int ItemCount
        {
            get
            {
                return items != null ?
                    items.Count :
                    0;
            }
        }
        public List<ITEM> Items
        {
            get
            {
                return items;
            }
            set
            {
                // Keeps the given list itself, so later edits to it show only after the next
                // Refresh.
                items = value;
                if (isActiveAndEnabled)
                {
                    Refresh();
                }
            }
        }

        public int MaxLength
        {
            get
            {
                return maxLength;
            }
            set
            {
                // Negative values become 0. A change refreshes even while the component is
                // inactive.
                value = Mathf.Max(0, value);
                if (value != maxLength)
                {
                    maxLength = value;
                    Refresh();
                }
            }
        }
        public bool Reversed
        {
            get
            {
                return reversed;
            }
            set
            {
                if (value != reversed)
                {
                    reversed = value;
                    Refresh();
                }
            }
        }
        public bool LastItems
        {
            get
            {
                return lastItems;
            }
            set
            {
                if (value != lastItems)
                {
                    lastItems = value;
                    Refresh();
                }
            }
        }
        public int Offset
        {
            get
            {
                return offset;
            }
            set
            {
                // Example: 10 items and maxLength 4 give OffsetMax 6, so setting 9 stores 6.
                value = Mathf.Clamp(value, 0, OffsetMax);
                if (value != offset)
                {
                    offset = value;
                    Refresh();
                }
            }
        }
        public int OffsetMax
        {
            get
            {
                // How far the window can slide; 0 when every item fits.
                return Mathf.Max(0, ItemCount - maxLength);
            }
        }

        public int Length
        {
            get
            {
                return displayers.Count;
            }
        }
        public IEnumerable<DISPLAYER> Displayers
        {
            get
            {
                return displayers;
            }
        }
        public IEnumerable<ITEM> DisplayedItems
        {
            get
            {
                return this;
            }
        }

        public UnityEvent ValueChangeEvent
        {
            get
            {
                return onRefresh;
            }
        }

        [Header("Displayers")]
        [SerializeField]
        private DISPLAYER displayerPrefab = null;

        [Header("Container (Optional)")]
        [SerializeField]
        private Transform container = null;

        [SerializeField]
        private bool reversed = false;
        [SerializeField]
        private bool lastItems = false;
        [SerializeField]
        private int offset = 0;

        private bool refreshing = false;

        [Header("Options")]
        [SerializeField]
        private int maxLength = 50;

        [Header("Events")]
        public UnityEvent onRefresh = new UnityEvent();

        public IEnumerator<ITEM> GetEnumerator()
        {
            for (int i = 0; i < displayers.Count; i++)
            {
                yield return displayers[i].Item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Searches all items, not only the displayed window.
        /// </summary>
        public bool Contains(ITEM item)
        {
            return items != null && items.Contains(item);
        }

        public void SetItems(IEnumerable<ITEM> value)
        {
            if (value == null)
            {
                SetEmpty();
            }
            else
            {
                // Copies value into a new list only when the content differs, so an equal sequence
                // causes no rebuild and the caller's collection stays separate.
                if (!items.ContentEquals(value))
                {
                    Items = new List<ITEM>(value);
                }
            }
        }
        public void SetEmpty()
        {
            // Clears through Items only when IsNullOrEmpty reports something to drop.
            if (!items.IsNullOrEmpty())
            {
                Items = null;
            }
        }
        /// <summary>
        /// Creates the list on first use and changes it in place, so a list passed to Items also
        /// gains the item.
        /// </summary>
        public void Add(ITEM item)
        {
            if (items == null)
            {
                items = new List<ITEM>();
            }

            items.Add(item);

            if (isActiveAndEnabled)
            {
                Refresh();
            }
        }
        public void Remove(ITEM item)
        {
            if (items != null)
            {
                // List.Remove drops the first equal entry; Refresh runs even if nothing matched.
                items.Remove(item);

                if (isActiveAndEnabled)
                {
                    Refresh();
                }
            }
        }
        public void RemoveAll()
        {
            Items = null;
        }
        public void MoveOffset(int increment)
        {
            // Goes through Offset, so the result is clamped: offset 5 plus 3 with OffsetMax 6
            // gives 6.
            Offset += increment;
        }

        protected virtual void OnValidate()
        {
            // Inspector edits cause a rebuild only in play mode.
            if (Application.isPlaying && isActiveAndEnabled)
            {
                Refresh();
            }
        }
        protected virtual void Awake()
        {
            if (container == null)
            {
                container = transform;
            }
        }
        protected virtual void OnEnable()
        {
            Refresh();
        }
        protected virtual void OnDisable()
        {
            Clear();
        }

        #region PublicFunctions
        protected List<DISPLAYER> displayers = new List<DISPLAYER>();

        #region ProtectedFunctions
        /// <summary>
        /// Returns the window as begin inclusive and end exclusive, stepping by -1 when reversed;
        /// items must not be null. lastItems anchors the window at the end of the shown order, and
        /// offset moves it away from that anchor.
        /// </summary>
        private void GetBeginEndIndices(out int begin, out int end)
        {
            int count = items.Count;
            if (reversed)
            {
                begin = count - 1;
                end = -1;
                // With 10 items and maxLength 4: lastItems gives begin 3, end -1 (items 3..0);
                // otherwise begin 9, end 5 (items 9..6).
                if (count > maxLength)
                {
                    if (lastItems)
                    {
                        begin = maxLength - 1;
                    }
                    else
                    {
                        end = begin - maxLength;
                    }
                }
            }
            else
            {
                begin = 0;
                end = count;
                // With 10 items and maxLength 4: lastItems gives begin 6, end 10; otherwise begin
                // 0, end 4.
                if (count > maxLength)
                {
                    if (lastItems)
                    {
                        begin = end - maxLength;
                    }
                    else
                    {
                        end = maxLength;
                    }
                }
            }

            // Clamped again because OffsetMax shrinks when items are removed. With offset 2, the
            // windows above become 2..6, 4..8, 7..3 and 5..1.
            int clampedOffset = Mathf.Clamp(offset, 0, OffsetMax);
            if (reversed == lastItems)
            {
                begin += clampedOffset;
                end += clampedOffset;
            }
            else
            {
                begin -= clampedOffset;
                end -= clampedOffset;
            }
        }
        /// <summary>
        /// Displayers destroyed elsewhere are skipped. The list empties at once, though Destroy
        /// completes at the end of the frame.
        /// </summary>
        protected virtual void Clear()
        {
            foreach (var displayer in displayers)
            {
                if (displayer != null)
                {
                    Object.Destroy(displayer.gameObject);
                }
            }

            displayers.Clear();
        }
        #endregion ProtectedFunctions
        #endregion PublicFunctions
    }
}
