/*
 * Shows and hides a settings button via its DoozyUI element and tracks objects to restore
 * afterwards. On click, the registered objects and this button are passed to SettingsWindow, which
 * is then shown. When this element's hide animation ends, registered objects that still exist are
 * reactivated and the list is cleared. Instance holds the last copy to run Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using System.Collections.Generic;

public class SettingsButton : MonoBehaviour
{
    public UIElement uiMyElement;
    public Button btnSettings;
    public static SettingsButton Instance;

    [HideInInspector]
    public List<GameObject> closedForThis = new List<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        uiMyElement.OnOutAnimationsFinish.AddListener(() =>
        {
            foreach(GameObject go in closedForThis)
            {
                if(go != null)
                {
                    go.SetActive(true);
                }
            }
            closedForThis.Clear();
        });

        btnSettings.onClick.AddListener(() =>
        {
            foreach (GameObject go in closedForThis)
            {
                SettingsWindow.Instance.addObjectThatNeedClosing(go);
            }

            SettingsWindow.Instance.addObjectThatNeedClosing(gameObject);
            SettingsWindow.Instance.show();
        });
    }    

    void updateInfo()
    {
        
    }

    public void show()
    {
        updateInfo();

        // As the last sibling, the element is drawn on top of its siblings.
        uiMyElement.transform.SetAsLastSibling();
        uiMyElement.Show(false);
    }

    public void hide()
    {        
        uiMyElement.Hide(false);
    }

    public void addObjectThatNeedClosing(GameObject obj)
    {
        closedForThis.Add(obj);
    }
}
