/*
 * A single shared message box with one button. ShowMsg goes through the static Instance, which
 * Start sets, so the window must have started before ShowMsg is called. show fills the texts and
 * stores the callback. It then raises the AllTimeCanvas modal button, wired to the okay button,
 * and hands GameController a back-button callback. Tapping okay, tapping the modal area and
 * pressing back all end in onButtonClicked, which hides the window (unless NonDismissable) and
 * then runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using I2.Loc;

public class AlertWindow : MonoBehaviour
{
	public UIElement myElement;
	public TextMeshProUGUI txtTitle;
	public TextMeshProUGUI txtMsg;
	public TextMeshProUGUI txtOkayButton;
	public Button btnOkay;
	private System.Action onClick;

	public static AlertWindow Instance;

	#region public

	/// <summary>
	/// Static, so one setting covers every call. While true, clicking still runs the callback, but
	/// the window, the modal button and the back callback all stay in place.
	/// </summary>
	public static bool NonDismissable = false;

	private void Start()
	{
		Instance = this;
		btnOkay.onClick.AddListener(() => onButtonClicked());
	}

	private void onButtonClicked()
	{
		if (!NonDismissable)
		{
			hide();
		}
		if (onClick != null)
		{
			onClick();
		}
	}

	private void Update()
	{
		// The window is resized every frame to the message's height plus 325. For example, a
		// message 200 high gives a window 525 high.
		myElement.RectTransform.sizeDelta = new Vector2(myElement.RectTransform.sizeDelta.x, txtMsg.rectTransform.sizeDelta.y+325);
	}

	public static void ShowMsg (string msg, string title = "", string okayButtonText = "Okay", System.Action onClick = null) {
		Instance.show(msg, title, okayButtonText, onClick);
	}

	#endregion

	#region private 

	private void show (string msg, string title, string okayButtonText = "Okay", System.Action onClick = null) {
		txtMsg.text = msg;
		txtTitle.text = title;
        // Only the exact default "Okay" is swapped for its translation; any other text is shown as
        // given.
        txtOkayButton.text = okayButtonText == "Okay" ? LocalizationManager.GetTranslation("Okay") : okayButtonText;
		this.onClick = onClick;
		
		// A tap on the modal area invokes the okay button's handlers, so tapping outside acts the
		// same as pressing Okay.
		AllTimeCanvas.Instance.showModalButton(() => btnOkay.onClick.Invoke());
		myElement.transform.SetAsLastSibling();
		myElement.Show(false);
		GameController.StackBackButtonCallback(() =>
		{
			onButtonClicked();
		});
	}

	private void hide () {
		AllTimeCanvas.Instance.hideModalButton();
		myElement.Hide(false);
		GameController.RemoveBackButtonCallback();
	}

	#endregion
}
