/*
 * Makes a displayed Transform raise onDisplayedItemChange again when it moves or is reparented,
 * not only when it is swapped. Update compares the parent and localToWorldMatrix each frame with
 * cached copies. OnDisplayedItemChange refreshes that cache first, so the next Update adds no
 * duplicate event.
 */
using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to diplay a transform.
    [DisallowMultipleComponent]
    public class TransformDisplayer : ItemDisplayer<Transform, TransformEvent>
    {
        private Transform lastItemParent;
        /// <summary>
        /// The world matrix changes with position, rotation or scale, including changes inherited
        /// from a moving ancestor.
        /// </summary>
        private Matrix4x4 lastItemMatrix = Matrix4x4.identity;

        private void Update()
        {
            var item = Item;
            if (item == null)
            {
                return;
            }

            var parent = item.parent;
            var matrix = item.localToWorldMatrix;
            // The parent check catches a reparenting that leaves the world matrix unchanged.
            if (parent != lastItemParent || matrix != lastItemMatrix)
            {
                lastItemParent = parent;
                lastItemMatrix = matrix;
                onDisplayedItemChange.Invoke(item);
            }
        }

        protected override void OnDisplayedItemChange()
        {
            var item = Item;
            if (item != null)
            {
                lastItemParent = item.parent;
                lastItemMatrix = item.localToWorldMatrix;
            }

            base.OnDisplayedItemChange();
        }
    }
}
