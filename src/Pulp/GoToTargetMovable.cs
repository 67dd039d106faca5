/*
 * Moves this object from its current position to a target over a fixed time, driven by a coroutine
 * kept in a field. Because the enumerator is stored, disabling pauses the move and enabling
 * resumes it, and GoToTarget called while inactive starts only at the next enable. Starting a new
 * move first stops the old one, which raises onStopGoing for it; reaching the target raises
 * onTargetReached instead.
 */
using System.Collections;
using UnityEngine;

namespace Pulp 
{
    public class GoToTargetMovable : MonoBehaviour 
    {

        // Parameters
        [Header("Parameters")]
        [SerializeField] Transform target = null;
        [SerializeField] float duration = 1;
        [SerializeField, Range(0, 1)] float decelerateFactor = .5f;

        // State
        private IEnumerator coroutine = null;
        private Transform goingToTarget = null;

        // Events

        [Header("Events")]
        public TransformEvent onStartGoing = new TransformEvent();
        public TransformEvent onStopGoing = new TransformEvent();
        public TransformEvent onTargetReached = new TransformEvent();

        // Properties

        public Transform Target 
        {
            get { return target; }
            set { target = value; }
        }

        public float Duration 
        {
            get { return duration; }
            set { duration = value; }
        }

        // Public methods

        public void GoToTarget() 
        {
            Stop();
            coroutine = GoToTargetCoroutine();
            if (isActiveAndEnabled) StartCoroutine(coroutine);
        }

        public void Stop() 
        {
            if (coroutine != null) 
            {
                StopCoroutine(coroutine);
                coroutine = null;
                OnStopGoing();
            }
        }

        // Overridden methods

        void OnEnable() 
        {
            if (coroutine != null) StartCoroutine(coroutine);
        }

        void OnDisable() 
        {
            if (coroutine != null) StopCoroutine(coroutine);
        }

        // Service methods

        void OnStartGoing() 
        {
            goingToTarget = target;
            onStartGoing.Invoke(target);
        }

        void OnStopGoing() 
        {
            if (goingToTarget != null) 
            {
                var e = goingToTarget;
                goingToTarget = null;
                onStopGoing.Invoke(e);
            }
        }

        IEnumerator GoToTargetCoroutine() 
        {
            // Target, duration and factor are read once here, so changing them mid-move has no
            // effect on it; a null target ends at once with no events.
            var target = this.target;
            if (target == null) 
            {
                coroutine = null;
                yield break;
            }
            var duration = this.duration;
            var decelerateFactor = this.decelerateFactor;

            OnStartGoing();

            var startPos = transform.position;
            // Time.time keeps running while the component is disabled, so a resumed move jumps
            // ahead in progress.
            var endTime = duration + Time.time;
            var startTime = Time.time;
            // The last frame of the loop stops just before t reaches 1, so the object is put on
            // target.position after it. A duration of 0 skips the loop and moves it there at once.
            while (endTime > Time.time) 
            {
                // Each frame eases toward a point between start and the current position, then
                // toward the target by the elapsed fraction: with factor 0 and duration 2 the
                // object is at the midpoint after 1 s, and higher factors weight the current
                // position more.
                transform.position = Vector3.Lerp(Vector3.Lerp(startPos, transform.position, decelerateFactor), target.position, (Time.time - startTime) / duration);
                yield return null;
            }
            transform.position = target.position;

            coroutine = null;
            goingToTarget = null;
            onTargetReached.Invoke(target);
        }
    }
}
