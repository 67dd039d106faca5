/*
 * Picks the RequestExecutor's domainUrl at startup: editorUrl inside the Editor and executableUrl
 * in other players.
 */
using UnityEngine;

[RequireComponent(typeof(RequestExecutor))]
public class RequestExecutorUrlConfigurator : MonoBehaviour
{
    private RequestExecutor requestExecutor;
    public string editorUrl = string.Empty;
    public string executableUrl = string.Empty;

    private void Awake()
    {
        this.requestExecutor = GetComponent<RequestExecutor>();

        // On WebGL builds domainUrl is left as set on the executor.
        if (Application.platform != RuntimePlatform.WebGLPlayer)
        {
            this.requestExecutor.domainUrl = (Application.isEditor) ? editorUrl : executableUrl;
        }
    }
}
