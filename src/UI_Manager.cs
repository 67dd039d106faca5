/*
 * Runs the configurator's overlay UI as a scene-wide singleton that other scripts reach through
 * instance. It waits for Camera_Manager before setting up its canvas and return button. On start
 * it spawns the render camera if needed, plus the RT canvas. The return button steps back one zoom
 * level. It fades whichever arrow group matches the current zoom, one fade at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Manager : MonoBehaviour
{
    public static UI_Manager instance;

    [Header("Configurator")]

    public Canvas canvas;
    public GameObject camCanvas;
    public GameObject CanvasRTPanel;
    public Button returnButton;
    public PopupInfo popupInfo;
    public PopupCadenas popupCadenas;

    public GameObject selectMachine;
    public CanvasGroup arrowCircle, arrow180, arrow360;
    /// <summary>
    /// Product zoom wins over machine zoom, and with neither set the circle arrows are used. It is
    /// read on every access, so a zoom change during a fade switches which group the fade writes
    /// to.
    /// </summary>
    public CanvasGroup CurrentCanvas 
    { 
        get
        {
            if (MachineManager.instance.ProduitZoom)
                return arrow360;
            else if (MachineManager.instance.MachineZoom)
                return arrow180;
            else
                return arrowCircle;
        }
    }
    IEnumerator fadeCoroutine;
    public float speedFade = 2.5f;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Checks once per frame until Camera_Manager has assigned its instance, and only then touches
    /// the UI and wires the button.
    /// </summary>
    IEnumerator Start()
    {
        while (Camera_Manager.instance == null)
        {
            yield return null;
        }

        camCanvas.SetActive(true);
        popupInfo.gameObject.SetActive(false);
        returnButton.gameObject.SetActive(false);
        returnButton.onClick.AddListener(ReturnButton);
    }

    public void StartConfigurator()
    {
        // The render camera is spawned only when none is registered, but a new RT canvas is
        // instantiated under SystemManager on every call.
        if (Camera_Manager.instance.cameraRender == null)
        {
            Instantiate(Camera_Manager.instance.cameraRenderPrefab, MachineManager.instance.cameraStartPostion, Quaternion.Euler(MachineManager.instance.cameraStartRotation));
        }
   
        Instantiate(SystemManager.instance.canvasRTPrefab, SystemManager.instance.transform);
        CanvasRTPanel.SetActive(true);
    }

    public void EndConfigurator()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Product zoom goes back to the machine and machine zoom goes back to the carousel, each
    /// logged to analytics. At carousel level nothing happens.
    /// </summary>
    void ReturnButton()
    {
        if (MachineManager.instance.ProduitZoom)
        {
            MachineManager.instance.ReturnOnMachine();
            ZenlevikAnalytics.instance.ReturnTo(MachineManager.instance.SelectedMachineBehaviour.machineName); 
        }
        else if (MachineManager.instance.MachineZoom)
        {
            MachineManager.instance.ReturnOnCircle();
            ZenlevikAnalytics.instance.ReturnTo("Carousel");
        }
    }

    #region Arrow
    public void FadeArrow(bool fadeIn)
    {
        // Stopping the running fade first keeps two coroutines from writing alpha at once, and the
        // new fade starts from whatever alpha was reached.
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        if (fadeIn)
            fadeCoroutine = FadeIn();
        else
          fadeCoroutine = FadeOut();
            
        StartCoroutine(fadeCoroutine);
    }

    IEnumerator FadeIn()
    {
        float alphaFade = CurrentCanvas.alpha;

        // With speedFade 2.5 at 60 fps, alpha rises about 0.042 per frame, so a fade from 0 takes
        // about 0.4 s.
        while (alphaFade < 1f)
        {
            alphaFade += speedFade * Time.deltaTime;
            CurrentCanvas.alpha = alphaFade;
            yield return null;
        }

        // Sets alpha to exactly 1, since the last step can overshoot.
        CurrentCanvas.alpha = 1f;
    }
    IEnumerator FadeOut()
    {
        float alphaFade = CurrentCanvas.alpha;
        while (alphaFade > 0)
        {
            alphaFade -= speedFade * Time.deltaTime;
            CurrentCanvas.alpha = alphaFade;
            yield return null;
        }

        // Sets alpha to exactly 0, since the last step can go below zero.
        CurrentCanvas.alpha = 0;
    }
    #endregion
    
}
