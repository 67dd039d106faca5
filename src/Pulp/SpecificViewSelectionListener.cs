using UnityEngine;
using UnityEngine.Events;

namespace Pulp {
    public class SpecificViewSelectionListener : MonoBehaviour
    {
        [Header("Target")]
        [SerializeField] private ViewStack viewStack;
        [SerializeField] private GameObject view;
        private ViewStack registeredViewStack;

        private bool selected;

        [Header("Events")]
        public UnityEvent onViewSelected = new UnityEvent();
        public UnityEvent onViewDeselected = new UnityEvent();

        public ViewStack ViewStack {
            get { return viewStack; }
            set {
                if (value == viewStack)
                    return;

                viewStack = value;
                if (isActiveAndEnabled)
                    StartListening();
            }
        }

        public GameObject View {
            get { return view; }
            set {
                if (value != view) {
                    view = value;
                    if (isActiveAndEnabled && viewStack != null)
                        OnSelectedViewChanged();
                }
            }
        }

        #if UNITY_EDITOR
        void OnValidate()
        {
            // Just to give a checkbox in the inspector
        }
        #endif

        void OnEnable() {
            StartListening();
        }

        void OnDisable() {
            StopListening();
        }

        void StartListening() {
            StopListening();

            if (viewStack != null) {
                viewStack.onSelectedViewChanged.AddListener(OnSelectedViewChanged);
                registeredViewStack = viewStack;
                OnSelectedViewChanged(true);
            }
        }

        void StopListening() {
            if (registeredViewStack != null) {
                registeredViewStack.onSelectedViewChanged.RemoveListener(OnSelectedViewChanged);
                registeredViewStack = null;

                if (selected) {
                    selected = false;
                    onViewDeselected.Invoke();
                }
            }
        }

        public void OnSelectedViewChanged()
        {
            OnSelectedViewChanged(false);
        }

        public void OnSelectedViewChanged(bool forceTrigger)
        {
            if (viewStack.SelectedView == view) {
                selected = true;
                onViewSelected.Invoke();
            }
            else if (selected || forceTrigger) {
                selected = false;
                onViewDeselected.Invoke();
            }
        }
    }
}
