using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class CopyGameObjectStatus : MonoBehaviour
{
    [SerializeField] private GameObjectStatusTrigger target;
    private GameObjectStatusTrigger listenedTarget;

    public GameObjectStatusTrigger Target {
        get { return target; }
        set {
            if (value != listenedTarget) {
                UnregisterListeners();
                target = value;

                if (Application.isPlaying)
                    RegisterListeners();
            }
        }
    }

#if UNITY_EDITOR
    void OnValidate()
    {
        Target = target;
    }
#endif

    void Awake()
    {
        RegisterListeners();
    }

    void OnDestroy()
    {
        UnregisterListeners();
    }

    void RegisterListeners()
    {
        if (target != null) {
            target.onEnable.AddListener(HandleEnable);
            target.onDisable.AddListener(HandleDisable);
            listenedTarget = target;
        }

        gameObject.SetActive(target != null && target.isActiveAndEnabled);
    }

    void UnregisterListeners()
    {
        if (listenedTarget != null) {
            listenedTarget.onEnable.RemoveListener(HandleEnable);
            listenedTarget.onDisable.RemoveListener(HandleDisable);
            listenedTarget = null;
        }
    }

    void HandleEnable()
    {
        if (this != null)
            gameObject.SetActive(true);
    }

    void HandleDisable()
    {
        if (this != null)
            gameObject.SetActive(false);
    }
}
