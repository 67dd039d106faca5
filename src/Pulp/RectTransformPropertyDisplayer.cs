/*
 * Property displayers for a displayed RectTransform: each reads one layout property and sends it
 * through onDisplay when the displayed item changes, or raises onNullItem when there is none. Most
 * also offer a Set that writes the same property back to the displayed RectTransform. Set does
 * nothing while no item is displayed. Each handler first returns if its own component has been
 * destroyed, since Unity's overloaded equality makes a destroyed component equal null.
 */
using UnityEngine;

using Pulp;

#region Pulp

namespace Pulp
{
    public abstract class RectTransformPropertyDisplayer : PropertyDisplayer<RectTransform, RectTransformEvent, RectTransformDisplayer>
    { }


    /// <summary>
    /// Works in the anchors' space, so the same value lands at a different place when the anchors
    /// change.
    /// </summary>
    public class DisplayRectTransformAnchoredPosition : RectTransformPropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        //==============================================================================================================================
        public void Set(Vector2 value)
        {
            // anchoredPosition is the pivot's position relative to the anchor reference point; Set
            // moves the rectangle without resizing it.
            RectTransform rect = Item;
            if (rect != null)
                rect.anchoredPosition = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.anchoredPosition);
        }
    }


    public class DisplayRectTransformAnchoredPosition3D : RectTransformPropertyDisplayer
    {
        /// <summary>
        /// Uses a Vector3Event because the z coordinate is included.
        /// </summary>
        public Vector3Event onDisplay = new Vector3Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();
        

        //==============================================================================================================================
        public void Set(Vector3 value)
        {
            // anchoredPosition3D also carries the z coordinate, which anchoredPosition drops.
            RectTransform rect = Item;
            if (rect != null)
                rect.anchoredPosition3D = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.anchoredPosition3D);
        }
    }


    public class DisplayRectTransformAnchorMax : RectTransformPropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();
        
        //==============================================================================================================================
        public void Set(Vector2 value)
        {
            // anchorMax is the upper-right anchor in normalised parent coordinates, where (1, 1)
            // is the parent's top-right corner; values outside 0 to 1 are passed through unchecked
            // here.
            RectTransform rect = Item;
            if (rect != null)
                rect.anchorMax = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.anchorMax);
        }
    }


    public class DisplayRectTransformAnchorMin : RectTransformPropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        //==============================================================================================================================
        public void Set(Vector2 value)
        {
            // anchorMin is the lower-left anchor in the same normalised space; equal anchorMin and
            // anchorMax pin the rect to one point, while different ones make it stretch with the
            // parent.
            RectTransform rect = Item;
            if (rect != null)
                rect.anchorMin = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.anchorMin);
        }
    }


    public class DisplayRectTransformOffsetMax : RectTransformPropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        //==============================================================================================================================
        public void Set(Vector2 value)
        {
            // offsetMax is the offset of the upper-right corner from the upper-right anchor.
            // Example: anchors (0,0) to (1,1) with offsetMax (-10, -10) leave a 10-unit margin at
            // the top and right of the parent.
            RectTransform rect = Item;
            if (rect != null)
                rect.offsetMax = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.offsetMax);
        }
    }


    public class DisplayRectTransformOffsetMin : RectTransformPropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        //==============================================================================================================================
        public void Set(Vector2 value)
        {
            // offsetMin is the lower-left corner's offset from the lower-left anchor; with fully
            // stretched anchors, offsetMin (10, 10) leaves a 10-unit margin at the bottom and
            // left.
            RectTransform rect = Item;
            if (rect != null)
                rect.offsetMin = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.offsetMin);
        }
    }


    public class DisplayRectTransformPivot : RectTransformPropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        //==============================================================================================================================
        public void Set(Vector2 value)
        {
            // pivot is normalised within the rect itself: (0.5, 0.5) is the centre and (0, 0) the
            // lower-left corner; rotation and scale happen around it.
            RectTransform rect = Item;
            if (rect != null)
                rect.pivot = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.pivot);
        }
    }
    
    
    /// <summary>
    /// rect is computed by Unity from anchors, offsets and the parent's size and cannot be
    /// assigned, so this displayer has no Set.
    /// </summary>
    public class DisplayRectTransformRect : RectTransformPropertyDisplayer
    {
        public RectEvent onDisplay = new RectEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.rect);
        }
    }
    

    public class DisplayRectTransformSizeDelta : RectTransformPropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        //==============================================================================================================================
        public void Set(Vector2 value)
        {
            // sizeDelta is the rect's size minus the distance between the anchors. Example:
            // anchors both at (0.5, 0.5) and sizeDelta (100, 50) give a 100 x 50 rect; anchors x
            // from 0 to 1 in a 400-wide parent with sizeDelta.x -20 give width 380.
            RectTransform rect = Item;
            if (rect != null)
                rect.sizeDelta = value;
        }

        //==============================================================================================================================
        protected override void OnDisplayedItemChange(RectTransform item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.sizeDelta);
        }
    }
}

#endregion
