/*
 * A language picker window. Each language button sets the I2 Localization current language, raises
 * the language-changed event and then hides the window. show brings the element to the front and
 * pushes a back-button callback, and hide removes that callback. Objects given to
 * addObjectThatNeedClosing stay deactivated while the window is open and are reactivated after the
 * hide animation finishes.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DoozyUI;
using Stores;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LanguageWindow : MonoBehaviour
{
    public UIElement uiMyElement;
    public Button btnClose, btnEnglish, btnGerman, btnSpanish, btnRussian, btnFrench, btnPortuguese, btnChinese, btnJapanese, btnKorean;
    public static LanguageWindow Instance;
    [HideInInspector]
    public List<GameObject> closedForThis = new List<GameObject>();

    private void Awake() {
        Instance = this;
        btnClose.onClick.AddListener(() => { hide(); });
        btnEnglish.onClick.AddListener(() => { ChangeLanguage("English"); hide(); });
        btnGerman.onClick.AddListener(() => { ChangeLanguage("German"); hide(); });
        btnSpanish.onClick.AddListener(() => { ChangeLanguage("Spanish"); hide(); });
        btnRussian.onClick.AddListener(() => { ChangeLanguage("Russian"); hide(); });
        btnFrench.onClick.AddListener(() => { ChangeLanguage("French"); hide(); });
        btnPortuguese.onClick.AddListener(() => { ChangeLanguage("Portuguese (Brazil)"); hide(); });
        btnChinese.onClick.AddListener(() => { ChangeLanguage("Chinese (Simplified)"); hide(); });
        btnJapanese.onClick.AddListener(() => { ChangeLanguage("Japanese"); hide(); });
        btnKorean.onClick.AddListener(() => { ChangeLanguage("Korean"); hide(); });
    }
    private void Start() {
        // This handler is added once, in Start, so the listeners added in Awake are already in
        // place.
        uiMyElement.OnOutAnimationsFinish.AddListener(delegate {
            foreach (var item in closedForThis)
                item.SetActive(true);
            closedForThis.Clear();
        });
    }
    void updateInfo() { }
    public static void ChangeLanguage(string language) {
        Debug.Log("Changed To: " + language);
        I2.Loc.LocalizationManager.CurrentLanguage = language;
        EventListeners.OnLanguageChanged(language);
    }

    public void show() {
        updateInfo();
        // Moving the element to the last sibling draws it above the other UI under the same
        // parent.
        uiMyElement.transform.SetAsLastSibling();
        uiMyElement.Show(false);
        // The pushed callback makes the back button close the window. hide pops it again, so show
        // and hide must stay paired.
        GameController.StackBackButtonCallback(() => { hide(); });
    }

    public void hide() {
        uiMyElement.Hide(false);
        GameController.RemoveBackButtonCallback();
    }

    public void addObjectThatNeedClosing(GameObject obj){
        obj.gameObject.SetActive(false);
        closedForThis.Add(obj);
    }
}
