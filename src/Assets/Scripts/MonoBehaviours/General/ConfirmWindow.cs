/*
 * A single shared two-button confirm dialog. Start sets Instance and wires both buttons. ShowMsg
 * stores the texts and both callbacks, raises the AllTimeCanvas modal button and registers a
 * back-button callback. Tapping outside the dialog and pressing back both take the cancel path.
 * Each button hides the dialog first and runs its callback after. Because of that order, a
 * callback that opens this dialog again leaves the new one showing.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using I2.Loc;

public class ConfirmWindow : MonoBehaviour
{
	public UIElement myElement;
	public TextMeshProUGUI txtTitle;
	public TextMeshProUGUI txtMsg;
	public TextMeshProUGUI txtOkayButton;
	public Button btnOkay;
	public TextMeshProUGUI txtCancelButton;
	public Button btnCancel;
	private System.Action onClick;
	/// <summary>
	/// Stored by show and replaced on every call, so only the latest dialog's cancel callback runs.
	/// </summary>
	private System.Action onCancelClick;

	public static ConfirmWindow Instance;

	#region public

	private void Start()
	{
		Instance = this;
		btnOkay.onClick.AddListener(() => onOkayButtonClicked());
		btnCancel.onClick.AddListener(() => onCancelButtonClicked());
	}

	private void onOkayButtonClicked()
	{
		hide();
		if (onClick != null)
		{
			onClick();
		}
	}
    
	private void onCancelButtonClicked()
	{
		hide();
		if (onCancelClick != null)
		{
			onCancelClick();
		}
	}

	private void Update()
	{
		// The dialog is resized every frame to the message height plus 325, the same as in
		// AlertWindow.
		myElement.RectTransform.sizeDelta = new Vector2(myElement.RectTransform.sizeDelta.x, txtMsg.rectTransform.sizeDelta.y+325);
	}

	public static void ShowMsg (string msg, string title = "", string okayButtonText = "Okay", string cancelButtonText = "Cancel", System.Action onClick = null, System.Action onCancel = null) {
		Instance.show(msg, title, okayButtonText, cancelButtonText, onClick, onCancel);
	}

	#endregion

	#region private 

	private void show (string msg, string title, string okayButtonText = "Okay", string cancelButtonText = "Cancel", System.Action onClick = null, System.Action onCancel = null) {
		txtMsg.text = msg;
		txtTitle.text = title;
        txtOkayButton.text = okayButtonText == "Okay" ? LocalizationManager.GetTranslation("Okay") : okayButtonText;
        // Only the exact default strings "Okay" and "Cancel" are translated; custom labels are
        // shown as given.
        txtCancelButton.text = cancelButtonText == "Cancel" ? LocalizationManager.GetTranslation("Cancel") : cancelButtonText;
		this.onClick = onClick;
		onCancelClick = onCancel;

		// Tapping outside the dialog invokes the cancel button's handlers, so it counts as Cancel
		// rather than Okay.
		AllTimeCanvas.Instance.showModalButton(() => btnCancel.onClick.Invoke());
		myElement.transform.SetAsLastSibling();
		myElement.Show(false);
		GameController.StackBackButtonCallback(() =>
		{
			onCancelButtonClicked();
		});
	}

	private void hide () {
		AllTimeCanvas.Instance.hideModalButton();
		myElement.Hide(false);
		// Paired with the StackBackButtonCallback in show, so each hide removes the back callback
		// that its show registered.
		GameController.RemoveBackButtonCallback();
	}

	#endregion
}
