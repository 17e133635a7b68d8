/*
 * A persistent, single-instance canvas that owns a full-screen modal button and a rect that blocks
 * all input. Init creates it from a prefab only while no Instance exists. Start keeps the first
 * copy alive across scene loads with DontDestroyOnLoad and destroys any later copy. The popup
 * windows in this document call showModalButton and hideModalButton on it.
 */
using UnityEngine;

using UnityEngine.UI;
using DoozyUI;
using I2.Loc;
using SA.Analytics.Google;
using TMPro;

public class AllTimeCanvas : MonoBehaviour
{
	public static AllTimeCanvas Instance;

	#region public 

	public static void Init (AllTimeCanvas prefab) {
		if (Instance == null) {
			// Tracking is started only on the Init call that creates the canvas.
			GA_Manager.StartTracking();
			Instantiate(prefab).gameObject.SetActive(true);
		}
	}

	#endregion

	#region private 

	[SerializeField] private Button btnModal;
	[SerializeField] private RectTransform blockingRect;

	private void Start()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}else {
			Destroy(gameObject);
			return;
		}
	}

	public void showModalButton (System.Action onClick = null) {
		btnModal.gameObject.SetActive(true);
		// Earlier listeners are cleared, so only the most recent caller's onClick runs when the
		// modal area is tapped.
		btnModal.onClick.RemoveAllListeners();
		btnModal.onClick.AddListener(() => {
			if (onClick != null) {
				onClick();
			}
		});
		// Moving it to the last sibling draws it above its siblings, so it catches taps before
		// them.
		btnModal.transform.SetAsLastSibling();
	}

	public void hideModalButton () {
		btnModal.gameObject.SetActive(false);
	}

	public void startBlockingAllActions () {
		blockingRect.gameObject.SetActive(true);
		blockingRect.transform.SetAsLastSibling();
	}

	public void stopBlockingAllActions () {
		blockingRect.gameObject.SetActive(false);
	}

	#endregion
}
