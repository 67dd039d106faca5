/*
 * Drags a UI object. OnBeginDrag builds an icon through the subclass, parents it to the canvas and
 * makes it follow the pointer, while every DropTarget on the hovered object or its ancestors gets
 * enter, over and exit calls. The hovered transform and the target array are shared by the three
 * handlers, and OnDrag does nothing until OnBeginDrag has set the hovered transform. On release,
 * each target gets either a drop or an exit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Canvas canvas;

    private GameObject m_DraggingIcon;
    /// <summary>
    /// Null outside a drag, which makes OnDrag skip its work.
    /// </summary>
    private Transform m_DraggingOver;
    private DropTarget[] m_DropTargets;

    protected virtual void Start()
    {
        if (canvas == null)
        {
            canvas = GetComponentInParent<Canvas>();
        }
    }

    protected abstract bool IsDragAllowed();

    protected abstract GameObject CreateIcon();

    private Image InstantiateImageIcon(Sprite sprite)
    {
        var obj = new GameObject("DragIcon");
        var image = obj.AddComponent<Image>();
        image.sprite = sprite;
        var rt = image.rectTransform;
        // The pivot sits near the top-left, so the pointer ends up by the icon's upper-left corner
        // rather than its centre.
        rt.pivot = new Vector2(0.1f, 0.9f);
        return image;
    }

    protected Image CreateSpriteIcon(Sprite sprite, float width, float height, bool preserveAspect)
    {
        var image = InstantiateImageIcon(sprite);
        image.preserveAspect = preserveAspect;
        var rt = image.rectTransform;
        // With both anchors at one point, sizeDelta is the real size, so width and height apply
        // exactly as given.
        rt.anchorMax = rt.anchorMin;
        rt.sizeDelta = new Vector2(width, height);
        image.SetAllDirty();
        return image;
    }

    protected Image CreateSpriteIcon(Sprite sprite)
    {
        var image = InstantiateImageIcon(sprite);
        image.SetNativeSize();
        return image;
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsDragAllowed())
        {
            return;
        }

        m_DraggingIcon = CreateIcon();
        if (m_DraggingIcon != null)
        {
            Transform dragTransform = m_DraggingIcon.transform;
            dragTransform.SetParent(canvas.transform, false);
            dragTransform.SetAsLastSibling();
        }
        m_DraggingOver = this.transform;
        UpdateDropTargets(eventData);

        SetDraggedPosition(eventData);
    }

    public virtual void OnDrag(PointerEventData data)
    {
        if (m_DraggingOver == null)
        {
            return;
        }
        SetDraggedPosition(data);
    }

    private void UpdateDropTargets(PointerEventData eventData)
    {
        // The lookup includes the object itself. Exits go out before enters, and a target in both
        // the old and new arrays gets neither; for example, moving between two children of one
        // target sends nothing.
        DropTarget[] newDropTargets = m_DraggingOver.GetComponentsInParent<DropTarget>();
        if (m_DropTargets != null)
        {
            foreach (DropTarget targetItem in m_DropTargets)
            {
                if (!ArrayUtils.Contains(newDropTargets, targetItem))
                {
                    targetItem.OnDraggingExit(this, eventData);
                }
            }
        }
        foreach (DropTarget targetItem in newDropTargets)
        {
            if (m_DropTargets == null || !ArrayUtils.Contains(m_DropTargets, targetItem))
            {
                targetItem.OnDraggingEnter(this, eventData);
            }
        }
        m_DropTargets = newDropTargets;
    }

    private void SetDraggedPosition(PointerEventData eventData)
    {
        // A null pointerEnter keeps the previous hover and targets, so passing over empty space
        // sends no exits.
        if (eventData.pointerEnter != null)
        {
            var newDraggingOver = eventData.pointerEnter.transform;
            if (newDraggingOver != m_DraggingOver)
            {
                m_DraggingOver = newDraggingOver;
                UpdateDropTargets(eventData);
            }
        }
        if (m_DropTargets != null)
        {
            foreach (DropTarget targetItem in m_DropTargets)
            {
                targetItem.OnDraggingOver(this, eventData);
            }
        }

        if (m_DraggingIcon != null)
        {
            var rt = m_DraggingIcon.GetComponent<RectTransform>();
            var rectTransform = ((RectTransform) canvas.transform);
            // The icon moves only when the screen point hits the canvas plane.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(
                rectTransform,
                eventData.position,
                eventData.pressEventCamera,
                out Vector3 worldPoint
            ))
            {
                rt.position = worldPoint;
                rt.rotation = rectTransform.rotation;
                // Rotation was just reset to the canvas rotation, so the flip is reapplied each
                // frame instead of piling up.
                SetRaycastIgnored(rt);
            }
        }
    }

    private void SetRaycastIgnored(RectTransform rt)
    {
        // A half turn about Y plus a mirrored X scale leaves the image looking the same but facing
        // away, which a GraphicRaycaster that ignores reversed graphics skips. Any earlier scale
        // on the icon is overwritten.
        rt.localRotation = rt.localRotation * Quaternion.AngleAxis(180, Vector3.up);
        rt.localScale = new Vector3(-1, 1, 1);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        try
        {
            m_DraggingOver = null;
            if (m_DraggingIcon != null)
            {
                Destroy(m_DraggingIcon);
            }
            if (m_DropTargets != null)
            {
                // Each target gets exactly one closing call, chosen by its own IsDropAllowed.
                foreach (DropTarget targetItem in m_DropTargets)
                {
                    if (targetItem.IsDropAllowed(this, eventData))
                    {
                        targetItem.OnDrop(this, eventData);
                    }
                    else
                    {
                        targetItem.OnDraggingExit(this, eventData);
                    }
                }
                m_DropTargets = null;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            throw ex;
        }
    }
}
