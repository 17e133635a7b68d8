/*
 * A single-instance message window with no button. It stays up until HideMsg is called, because
 * the modal button it raises is given a handler that does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using I2.Loc;

public class BlockingMSGWindow : MonoBehaviour
{
	public UIElement myElement;
	public TextMeshProUGUI txtMsg;

	public static BlockingMSGWindow Instance;

	#region public

	private void Start()
	{
		Instance = this;
	}

	public static void ShowMsg (string msg) {
		Instance.show(msg);
	}

	public static void HideMsg () {
		Instance.hide();
	}

	#endregion

	#region private 

	private void show (string msg) {
		txtMsg.text = msg;

		AllTimeCanvas.Instance.showModalButton(() => {
			// nothing
		});
		myElement.transform.SetAsLastSibling();
		myElement.Show(false);
	}

	private void hide () {
		// When the window is not visible, nothing happens. This leaves the shared modal button
		// alone when HideMsg is called without a prior ShowMsg.
		if (myElement.isVisible) {
			AllTimeCanvas.Instance.hideModalButton();
			myElement.Hide(true);
		}
	}

	#endregion
}
