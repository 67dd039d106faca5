/*
 * While the pointer is held down, eases a ScrollRect's velocity towards a set velocity on every
 * frame. An axis whose set velocity is zero is left alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public UnityEngine.UI.ScrollRect target;
    public Vector2 velocity;

    private bool pressed;

    private void OnEnable() {
        pressed = false;
    }

    private void OnDisable() {
        pressed = false;
    }

    public void OnPointerDown(PointerEventData eventData) {
        pressed = true;
    }

    public void OnPointerUp(PointerEventData eventData) {
        pressed = false;
    }

    private void Update() {
        if (!pressed || target == null) {
            return;
        }

        var initialVelocity = target.velocity;
        var newVelocity = initialVelocity;

        if (velocity.x != 0.0f) {
            // Mathf.Lerp clamps t to 1, and unscaled time keeps this working when timeScale is 0.
            // For example, going from 0 towards 100 in 1/60 s steps, t ≈ 0.17 gives about 16.7.
            newVelocity.x = Mathf.Lerp(initialVelocity.x, velocity.x, 10.0f * Time.unscaledDeltaTime);
            if (velocity.x > 0.0f) {
                // Never slows a scroll that already runs faster in the same direction: a velocity
                // of 200 heading towards 100 stays 200.
                newVelocity.x = Mathf.Max(initialVelocity.x, newVelocity.x);
            } else {
                newVelocity.x = Mathf.Min(initialVelocity.x, newVelocity.x);
            }
        }

        if (velocity.y != 0.0f) {
            newVelocity.y = Mathf.Lerp(initialVelocity.y, velocity.y, 10.0f * Time.unscaledDeltaTime);
            if (velocity.y > 0.0f) {
                newVelocity.y = Mathf.Max(initialVelocity.y, newVelocity.y);
            } else {
                newVelocity.y = Mathf.Min(initialVelocity.y, newVelocity.y);
            }
        }

        target.velocity = newVelocity;
    }
}
