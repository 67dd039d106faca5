/*
 * Handles a click on one carousel item, identified by the sibling index of this object's parent
 * within the content. When the carousel is not autoscrolling, clicking the centred item loads its
 * scene and clicking any other item scrolls to it. While autoscrolling, the first click centres
 * this item and pauses autoscroll. A second click within timerWaitForActionUser seconds passes the
 * selected index to SetScene; once the delay ends, the armed state resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MagneticScrollView_Item : MonoBehaviour
{
    [SerializeField]
    private string sceneName;

    private Button btn;
    private MagneticScrollView magneticScrollView;
    
    /// <summary>
    /// Set by the first click during autoscroll; while true, the next click goes to scene selection
    /// instead of centring.
    /// </summary>
    private bool isValidate;

    void Start()
    {
        magneticScrollView = GetComponentInParent<MagneticScrollView>();
        btn = GetComponent<Button>();

        btn.onClick.AddListener(OnClick);
    }

    void OnClick()
    {

        if (!magneticScrollView.inMotionAtStart)
        {
            int indexItemSelected = magneticScrollView.GetSelected();
            // The parent is the direct child of the content, so its sibling index uses the same
            // numbering that GetSelected returns.
            int indexItemClicked = transform.parent.GetSiblingIndex();

            if (indexItemSelected == indexItemClicked)
            {
                if (!string.IsNullOrEmpty(sceneName))
                {
                    magneticScrollView.popupChargement.SetActive(true);
                    SceneManager.LoadScene(sceneName);
                }
            }
            else
            {
                magneticScrollView.SetTarget(indexItemClicked);
            }

        }else
        {
            if (isValidate == false)
            {
                StopCoroutine(WaitForEndDelay());

                int indexScroll = transform.parent.GetSiblingIndex();
                magneticScrollView.SetTarget(indexScroll);
                // The index is forced, not measured, because the content has not moved yet when
                // SetTarget only sets targets.
                magneticScrollView.SetSelected(indexScroll);
                magneticScrollView.ValidationStep();
                
                isValidate = true;
                StartCoroutine(WaitForEndDelay());
            }
            else
            {
                int indexSelector = magneticScrollView.GetSelected();
                magneticScrollView.SetSelected(indexSelector);
                magneticScrollView.SetScene(sceneName, indexSelector);
                // Resetting here makes the following click start a new two-click sequence.
                isValidate = false;
            }
        }
    }
    
    IEnumerator WaitForEndDelay()
    {
        yield return new WaitForSeconds(magneticScrollView.timerWaitForActionUser);
        isValidate = false;
    }
}
