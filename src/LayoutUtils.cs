/*
 * Estimates, outside the normal layout pass, the height an element will receive from its parent
 * layout; the aspect-based width components use this estimate. EvaluateHeightOf dispatches on the
 * parent's LayoutGroup type and recurses up the parent chain for vertical and horizontal groups.
 * Elements without a layout group parent, or that ignore layout, fall back to their
 * ContentSizeFitter setting or their current rect height.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layout utilities used for evaluating layout size reconstruction for elements that are changing by its size
/// </summary>
public static class LayoutUtils {
    /// <summary>
    /// True when any ILayoutIgnorer on the object, such as a LayoutElement, has ignoreLayout set.
    /// </summary>
    public static bool IsIgnoringLayout(this RectTransform rt) {
        ILayoutIgnorer[] ignorers = rt.GetComponents<ILayoutIgnorer>();

        foreach(ILayoutIgnorer ignorer in ignorers) { 
            if(ignorer.ignoreLayout) {
                return true;
            }
        }

        return false;
    }

    #region Height evaluation
    /// <summary>
    /// Evaluate the height of a rect transform from the parent layout.
    /// </summary>
    public static float EvaluateHeightOf(RectTransform rt) {
        RectTransform parent = rt.parent as RectTransform;
        LayoutGroup lGroup = parent != null ? parent.GetComponent<LayoutGroup>() : null;

        if (lGroup == null || rt.IsIgnoringLayout()) {
            return EvaluateHeightIgnoringLayoutOf(rt);
        }

        lGroup.CalculateLayoutInputHorizontal();
        lGroup.CalculateLayoutInputVertical();

        if (lGroup is VerticalLayoutGroup) {
            return EvaluateHeightOfVerticalGroupElement(rt, parent, lGroup as VerticalLayoutGroup);
        } else if (lGroup is HorizontalLayoutGroup) {
            return EvaluateHeightOfHorizontalGroupElement(rt, parent, lGroup as HorizontalLayoutGroup);
        } else if(lGroup is GridLayoutGroup) {
            // Every grid cell gets the group's fixed cell height.
            return (lGroup as GridLayoutGroup).cellSize.y;
        } else {
            // Any other LayoutGroup subclass falls back to the element's current rect height.
            return rt.rect.height;
        }
    }

    /// <summary>
    /// MinSize returns the resolved min height, and PreferredSize returns the larger of min and
    /// preferred. Without an enabled fitter, or with an unconstrained axis, the current rect height
    /// is returned.
    /// </summary>
    private static float EvaluateHeightIgnoringLayoutOf(RectTransform rt) {
        ContentSizeFitter csf = rt.GetComponent<ContentSizeFitter>();

        if (csf != null && csf.enabled) {
            switch (csf.verticalFit) {
                case ContentSizeFitter.FitMode.MinSize:
                    return LayoutUtility.GetLayoutProperty(rt, e => { return e.minHeight; }, 0);
                case ContentSizeFitter.FitMode.PreferredSize:
                    return LayoutUtility.GetLayoutProperty(rt, e => { return Mathf.Max(e.minHeight, e.preferredHeight); }, 0);
            }
        }

        return rt.rect.height;
    }

    /// <summary>
    /// Resolves the parent HorizontalLayoutGroup itself, falling back as EvaluateHeightOf does when
    /// there is none.
    /// </summary>
    private static float EvaluateHeightOfHorizontalGroupElement(RectTransform element) {
        RectTransform parent = element.parent as RectTransform;
        HorizontalLayoutGroup hGroup = parent != null ? parent.GetComponent<HorizontalLayoutGroup>() : null;

        if (hGroup == null || element.IsIgnoringLayout()) {
            return EvaluateHeightIgnoringLayoutOf(element);
        }

        return EvaluateHeightOfHorizontalGroupElement(element, parent, hGroup);
    }

    /// <summary>
    /// The cross-axis size is the parent's evaluated height minus vertical padding when height is
    /// force-expanded or the element is flexible; otherwise it is the preferred height, and never
    /// less than the min height. Example: a parent height of 100 with padding 10+10 gives a
    /// flexible child 80.
    /// </summary>
    private static float EvaluateHeightOfHorizontalGroupElement(RectTransform element, RectTransform parent, HorizontalLayoutGroup hGroup) {
        float minSize = LayoutUtility.GetLayoutProperty(element as RectTransform, e => { return e.minHeight; }, 0);
        float flexibleSize = LayoutUtility.GetLayoutProperty(element as RectTransform, e => { return e.flexibleHeight; }, 0);
        float parentInnerHeight = EvaluateHeightOf(parent) - hGroup.padding.vertical;
        float finalSize;

        if (hGroup.childForceExpandHeight || flexibleSize > 0) {
            finalSize = parentInnerHeight;
        } else {
            finalSize = LayoutUtility.GetLayoutProperty(element, e => { return e.preferredHeight; }, 0);
        }

        return finalSize > minSize ? finalSize : minSize;
    }

    /// <summary>
    /// Resolves the parent VerticalLayoutGroup itself, falling back when there is none.
    /// </summary>
    private static float EvaluateHeightOfVerticalGroupElement(RectTransform element) {
        RectTransform parent = element.parent as RectTransform;
        VerticalLayoutGroup vGroup = parent != null ? parent.GetComponent<VerticalLayoutGroup>() : null;

        if (vGroup == null || element.IsIgnoringLayout()) {
            return EvaluateHeightIgnoringLayoutOf(element);
        }

        return EvaluateHeightOfVerticalGroupElement(element, parent, vGroup);
    }

    /// <summary>
    /// Sums the min, preferred and flexible heights of all participating children plus padding and
    /// spacing, then places the parent's evaluated height on that scale to get the element's share.
    /// </summary>
    private static float EvaluateHeightOfVerticalGroupElement(RectTransform element, RectTransform parent, VerticalLayoutGroup vGroup) {
        float elemMinSize = 0;
        float elemSize = 0;
        float elemFlexSize = 0;
        RectOffset paddings = vGroup.padding;
        float parentMinHeight = paddings.vertical;
        float parentPrefHeight = parentMinHeight;
        float parentFlexHeight = 0;
        bool foundElement = false;
        int childrenUsedForLayout = 0;

        for (int i = parent.childCount-1; i >= 0; i--) {
            RectTransform child = parent.GetChild(i) as RectTransform;

            if(child == null || child.IsIgnoringLayout()) {
                continue;
            }

            childrenUsedForLayout++;

            float minHeight = LayoutUtility.GetLayoutProperty(child, e => { return e.minHeight; }, 0);
            // Preferred is raised to at least min.
            float prefHeight = Mathf.Max(minHeight, LayoutUtility.GetLayoutProperty(child, e => { return e.preferredHeight; }, 0));
            float flexHeight = LayoutUtility.GetLayoutProperty(child, e => { return e.flexibleHeight; }, 0);

            // Negative values mean unset and are not summed.
            if (minHeight > 0) {
                parentMinHeight += minHeight;
            }
            if(prefHeight > 0) {
                parentPrefHeight += prefHeight;
            }
            if(flexHeight > 0) {
                parentFlexHeight += flexHeight;
            }

            if (child == element) {
                foundElement = true;

                if (minHeight > 0) {
                    elemMinSize = minHeight;
                }
                if (prefHeight > 0) {
                    elemSize = prefHeight;
                }
                if (flexHeight > 0) {
                    elemFlexSize = flexHeight;
                }
            } 
        }

        if(!foundElement) { //well, not our parent then...
            return element.rect.height;
        }

        // One spacing sits between each pair of participating children; a single child gets none.
        float totalSpacing = (childrenUsedForLayout-1)*vGroup.spacing;
        parentMinHeight += totalSpacing;
        parentPrefHeight += totalSpacing;

        // Recursion climbs the hierarchy, evaluating each ancestor's height again on every call.
        float parentHeight = EvaluateHeightOf(parent);
        if (parentHeight <= parentMinHeight) {
            return elemMinSize;
        }

        // After this, the interpolation below only runs when preferred exceeds min, so its
        // denominator is positive.
        if(parentPrefHeight < parentMinHeight) {
            parentPrefHeight = parentMinHeight;
        }

        if(parentHeight < parentPrefHeight) {
            // Example: a parent min of 100, a preferred of 200 and a parent height of 150 give
            // 0.5, so an element with min 20 and preferred 60 gets 40.
            return Mathf.Lerp(elemMinSize, elemSize, (parentHeight - parentMinHeight) / (parentPrefHeight - parentMinHeight));
        }

        if(elemFlexSize > 0) {
            // Spare space beyond preferred is shared by flexible weight; a weight of 1 out of 2
            // with 100 spare adds 50.
            return elemSize + (elemFlexSize / parentFlexHeight) * (parentHeight - parentPrefHeight);
        }

        return elemSize;
    }
    #endregion
}
