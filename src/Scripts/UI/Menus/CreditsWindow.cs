/*
 * Credits panel that, when shown, jumps its scroll view to the top and slowly auto-scrolls it to
 * the bottom. The scrolling pauses while the user drags and resumes two seconds after the drag
 * ends. Objects hidden through addObjectThatNeedClosing are reactivated once the panel's hide
 * animation finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using DoozyUI;
using UnityEngine.UI;
using DG.Tweening;

public class CreditsWindow : MonoBehaviour
{
    [HideInInspector] public List<GameObject> closedForThis = new List<GameObject>();

	public UIElement uiMyElement;
	public Button btnClose;
	public ScrollRect scrollRect;

	private Tweener scrolTweener;
	
	public static CreditsWindow Instance;

	private void Awake()
	{
		Instance = this;
		btnClose.onClick.AddListener(()=> {hide();});
	}

	void Start ()
	{
		uiMyElement.OnOutAnimationsFinish.AddListener(
			()=> {
				foreach (GameObject obj in closedForThis)
				{
					obj.SetActive(true);
				}
				
				closedForThis.Clear();
			});
	}
	
	public void onScrollDragBegin()
	{
		if (scrolTweener != null)
		{
			scrolTweener.Kill();
		}
	}

	public void onScrollDragEnd()
	{
		if (IsInvoking("startAnimatingScroll"))
		{
			CancelInvoke("startAnimatingScroll");
		}

		// Cancelling any pending call first means only the last drag end counts, so repeated drags
		// keep pushing the resume back.
		Invoke("startAnimatingScroll", 2);

	}

	private void updateInfo()
	{
		if (scrolTweener != null)
		{
			scrolTweener.Kill();
		}

		scrollRect.verticalNormalizedPosition = 1;
		startAnimatingScroll();
	}

	private void startAnimatingScroll()
	{
		// The duration scales with the distance left: 30 s from the top, 15 s from halfway.
		// SetUpdate(true) keeps the tween running when timeScale is 0.
		scrolTweener = scrollRect.DOVerticalNormalizedPos(0, 30f * scrollRect.verticalNormalizedPosition).SetEase(Ease.Linear).SetUpdate(true);
	}
	
	public void show()
	{
		updateInfo();

		uiMyElement.transform.SetAsLastSibling();
		uiMyElement.Show(false);

		GameController.StackBackButtonCallback(() => { hide(); });
	}

	public void hide()
	{
		uiMyElement.Hide(false); 
		GameController.RemoveBackButtonCallback();
	}

	public void addObjectThatNeedClosing(GameObject obj)
	{
		obj.gameObject.SetActive(false);
		closedForThis.Add(obj);
	}
}
