/*
 * Decides, per level load, whether to show a tutorial popup and holds back player input until that
 * popup is done. Start runs the small-jump requirement check, shows the phone-posture overlay,
 * wires the buttons and sets the static HideTutorial for this attempt. showTutorial runs when
 * PlayerActiveStateChanged(true) is called. It picks the holder for the level's type, records in
 * PlayerPrefs that the type has been shown, and opens the window after 0.3 seconds. On a type's
 * first showing, the close controls start hidden, and animationEnded reveals them later.
 */
using DarkTonic.MasterAudio;
using DoozyUI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
	public enum Type
	{
		None,
		Move,
		Jump,
		LongJump,
		JumpFall,
		WallJump,
		WallClimb,
		WallStickNSlide,
		RightNWrong,
        SmallJump
	}

	/// <summary>
	/// Static, so the value carries over between level loads. Start clears it on a fresh entry and
	/// sets it on a restart whose AttemptCount is 1.
	/// </summary>
	private static bool HideTutorial = false;

	public CanvasGroup canvasGroup;
	public GameObject postureHolder;
	public Button postureHolderButton;
	private float postureShownAt;
	/// <summary>
	/// Taps on the posture overlay are ignored for 0.5 seconds of unscaled time, so a touch still
	/// held down cannot dismiss it at once.
	/// </summary>
	private const float POSTURE_SHOWN_MINIMUM_DURATION = 0.5f;

	private Type type;
	public UIElement tutorialWindow;
	public Button btnTutorialWindowClose;
	public Transform tutorialWindowCloseButtonHolder;
	public TMPro.TextMeshProUGUI txtTitle;
	public TMPro.TextMeshProUGUI txtDirection;
	public Toggle tglDontShow;
	private GameObject currentHolder;
	public GameObject moveHolder;
	public GameObject jumpHolder;
	public GameObject longJumpHolder;
	public GameObject jumpFallHolder;
	public GameObject wallJumpHolder;
	public GameObject wallClimbHolder;
	public GameObject wallStickNSlideHolder;
	public GameObject rightNWrongHolder;
    public GameObject smallJumpHolder;

    	
	public static bool ForceRightNWrongTutorial;
	private const string SHOW_RIGHT_N_WRONG = "right_n_wrong";

	/// <summary>
	/// Prefix for a key per tutorial type: the enum name is appended, so Jump uses the key
	/// "thsb_Jump".
	/// </summary>
	private const string HAS_SHOWN_BEFORE = "thsb_";
	private Vector3 initialPlayerPos;
	private bool showedThumbAnimation;

	public static TutorialController Instance;

	#region public

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// Runs only on the first attempt of a level that needs the small-jump tutorial, and only
		// while the completion stat for build index (1, 21) is 0. Players with a purchase may
		// cancel and keep playing; everyone else gets only the alert, which returns to Main.
		if(LevelSpecifics.Instance.smallJumpTutorialNeeded && LevelController.AttemptCount == 1 && SceneController.GetLevelCompletionStat(SceneController.GetBuildIndex(1, 21)) == 0){
			LevelController.PauseGame();
			if(ShopWindow.HasMadePurchase()){
				ConfirmWindow.ShowMsg(LocalizationManager.GetTranslation("Small Jump Tutorial Requirement"), string.Empty, "Okay", "Cancel", () => {
					GameController.Instance.newWorldUnlockNumber = 1;
					SceneController.LoadScene("Main");
				}, () => {
					LevelController.UnPauseGame();
				});
			}else {
				AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Small Jump Tutorial Requirement"), string.Empty, "Okay", () => {
					GameController.Instance.newWorldUnlockNumber = 1;
					SceneController.LoadScene("Main");
				});
			}
		}
		type = LevelSpecifics.Instance.tutorialType;
		// This is the start position that resetMoveTutorial measures against.
		initialPlayerPos = PlayerController.Instance.trans.position;

		// Shown only on a level's first entry, never on a restart, and not on big tablets. The
		// game stays paused until the overlay is dismissed.
		if (LevelSpecifics.Instance.showMobileHoldingPose && !LevelController.IsRestartedLevel && !Helper.IsBigTablet())
		{
			LevelController.PauseGame();

			postureHolder.gameObject.SetActive(true);
			postureShownAt = Time.unscaledTime;
		}
		postureHolderButton.onClick.AddListener(() => {
			if (Time.unscaledTime > postureShownAt + POSTURE_SHOWN_MINIMUM_DURATION) {
				postureHolder.gameObject.SetActive(false);
				LevelController.UnPauseGame();
				// Outside the editor, input is disabled again when the overlay is dismissed.
				if (!Application.isEditor) {
					InputController.InputDisabled = true;
				}
			}
		});
		btnTutorialWindowClose.onClick.AddListener(() =>
		{
			// With the don't-show toggle on, tutorials are hidden for the session. For the
			// right-and-wrong holder, the choice is also saved to PlayerPrefs, so the forced
			// version is skipped from then on.
			if (tglDontShow.isOn)
			{
				HideTutorial = true;
				if(currentHolder == rightNWrongHolder){
					PlayerPrefs.SetInt(SHOW_RIGHT_N_WRONG, 0);
				}
			}
			tutorialWindow.Hide(false);
		});
        
        // A fresh entry shows tutorials again, and a restart with AttemptCount 1 hides them. Any
        // other restart keeps the previous value.
        if (!LevelController.IsRestartedLevel)
        {
			HideTutorial = false;
		}
		else if (LevelController.IsRestartedLevel && LevelController.AttemptCount == 1)
		{
			HideTutorial = true;
        }

		// The forced right-and-wrong tutorial is used only on levels without a tutorial of their
		// own, and only if the player has not opted out. Otherwise the flag is cleared so it does
		// not carry over to a later level.
		if(ForceRightNWrongTutorial && type == Type.None && PlayerPrefs.GetInt(SHOW_RIGHT_N_WRONG, 1) == 1){
			HideTutorial = false;
			InputController.InputDisabled = true;
		}else {
			ForceRightNWrongTutorial = false;
		}

		// Input is disabled up front on the first three attempts, ahead of the showTutorial call.
		if (type != Type.None && !HideTutorial && LevelController.AttemptCount <= 3)
		{
			InputController.InputDisabled = true;
		}
	}

	public void showTutorial (bool force = false) {
		if (!force) {
			// For example, at attempt 4, or at attempt 3 with HideTutorial already set, this
			// re-enables input, sets HideTutorial and returns. At attempt 3 with HideTutorial
			// clear, the tutorial is still shown.
			if (HideTutorial || LevelController.AttemptCount > 3) {
				InputController.InputDisabled = false;
				if (LevelController.AttemptCount >= 3) {
					HideTutorial = true;
				}
				return;
			}
		}

		if(force){
			// A forced showing sets HideTutorial, so later automatic calls skip the popup.
			HideTutorial = true;
		}

		bool shouldShow = false;
        if (type == Type.Move)
        {
            currentHolder = moveHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Move");
            txtDirection.text = LocalizationManager.GetTranslation("Tutorial Move Text");
            shouldShow = true;
        }
		else if (type == Type.Jump)
		{
			currentHolder = jumpHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Jump");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Jump Text");
            shouldShow = true;
        }
		else if (type == Type.LongJump)
		{
			currentHolder = longJumpHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Long Jump");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Long Jump Text");
            shouldShow = true;
        }
		else if (type == Type.JumpFall)
		{
			currentHolder = jumpFallHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Jump Fall");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Jump Fall Text");
            shouldShow = true;
        }
		else if (type == Type.WallJump)
		{
			currentHolder = wallJumpHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Wall Jump");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Wall Jump Text");
            shouldShow = true;
        }
		else if (type == Type.WallClimb)
		{
			currentHolder = wallClimbHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Wall Climb");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Wall Climb Text");
            shouldShow = true;
        }
		else if (type == Type.WallStickNSlide)
		{
			currentHolder = wallStickNSlideHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Wall Stick & Slide");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Wall Stick & Slide Text");
            shouldShow = true;
        }
        else if (type == Type.RightNWrong || ForceRightNWrongTutorial)
        {
            currentHolder = rightNWrongHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Right & Wrong Way");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Right & Wrong Text");
            shouldShow = true;
		}
		else if (type == Type.SmallJump)
        {
            currentHolder = smallJumpHolder;
			txtTitle.text = LocalizationManager.GetTranslation("Small Jump");
			txtDirection.text = LocalizationManager.GetTranslation("Tutorial Small Jump Text");
            shouldShow = true;
        }

		if (shouldShow)
		{
			InputController.InputDisabled = true;
			if (SettingsWindow.IsLeftHanded()) {
				// For left-handed players, the holder's graphics are mirrored horizontally.
				currentHolder.transform.localScale = new Vector3(-1, 1, 1);
			}
			tutorialWindow.OnInAnimationsFinish.AddListener(() =>
			{
				currentHolder.SetActive(true);
			});
			tutorialWindow.OnOutAnimationsFinish.AddListener(() =>
			{
				// When the window finishes animating out, input is re-enabled. On a fresh Move
				// level, the thumb hint also plays, but only once.
				InputController.InputDisabled = false;
				tutorialWindow.gameObject.SetActive(false);
				if ((type == Type.Move && !LevelController.IsRestartedLevel) && !showedThumbAnimation)
				{
					showThumbAnimation();
				}
			});
			tutorialWindow.gameObject.SetActive(true);

			// The old flag is read before it is overwritten. On a type's first showing,
			// closeEnabled is false unless the popup was forced, so the direction text, toggle and
			// close button start hidden.
			bool hasShownBefore = PlayerPrefs.GetInt(HAS_SHOWN_BEFORE + type, 0) == 1;
			PlayerPrefs.SetInt(HAS_SHOWN_BEFORE + type, 1);
			PlayerPrefs.Save();
            bool closeEnabled = hasShownBefore || force || ForceRightNWrongTutorial;
			tglDontShow.gameObject.SetActive(closeEnabled);
			if (force) {
				tglDontShow.isOn = true;
			}
			txtDirection.gameObject.SetActive(closeEnabled);
			btnTutorialWindowClose.gameObject.SetActive(closeEnabled);
			ForceRightNWrongTutorial = false;


			// Invoke calls the method by its name, so renaming _showTutorialWindow breaks the
			// delayed show.
			Invoke("_showTutorialWindow", 0.3f);
		}
	}

	private void _showTutorialWindow()
	{
		tutorialWindow.Show(false);
	}

	public bool isTutorialLevel()
	{
		return LevelSpecifics.Instance.tutorialType != Type.None;
	}

	#endregion

	#region private 

	private void showThumbAnimation () {
		showedThumbAnimation = true;
		InputController.Instance.showThumbAnimation();
	}

	private void resetMoveTutorial () {
		if (type == Type.Move && PlayerController.Instance.isActive) {
			// On a Move level, if the player has moved more than 1 unit horizontally from the
			// start when the finger lifts, the game pauses. The alert's button then restarts the
			// level after 0.4 seconds.
			if (Mathf.Abs(PlayerController.Instance.trans.position.x - initialPlayerPos.x) > 1) {
				LevelController.PauseGame();
				AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Tutorial Move Text"), LocalizationManager.GetTranslation("Move"), LocalizationManager.GetTranslation("Restart"), () => {
					Helper.DelayedFunc(() => {
						LevelController.RestartLevel(0, false);
					}, 0.4f);
				});
			}
		}
	}

	public void animationEnded () {	// called by animation when done
		// An active close button means the controls were already enabled in showTutorial, so the
		// reveal sequence runs only on a first showing.
		if (btnTutorialWindowClose.gameObject.activeInHierarchy) {
			return;
		}

		txtDirection.gameObject.SetActive(true);
		Helper.PopTransform(txtDirection.transform,0,1.15f,0.25f,0.5f);
        // The delay is 0.05 seconds per character, capped at 2.5 seconds. For example, 30
        // characters give 1.5 seconds, and 80 characters would give 4.0 but are capped at 2.5.
        Invoke("popCloseButtonHolder",Mathf.Min(txtDirection.text.Length*0.05f, 2.5f));
	}


	private void popCloseButtonHolder()
	{
		btnTutorialWindowClose.gameObject.SetActive(true);
		Helper.PopTransform(tutorialWindowCloseButtonHolder,0,1.15f,0.25f,0.5f);
		// The toggle appears 0.5 seconds after the close button pops in.
		Helper.DelayedFunc(() => {
            tglDontShow.gameObject.SetActive(true);
        }, 0.5f);
	}

	#endregion

	#region static 

	public static void PlayerActiveStateChanged (bool val) {
		// Only a change to active triggers the tutorial; a change to inactive does nothing.
		if (val) {
			Instance.showTutorial();	
		}
	}

	public static void TouchedInvalidArea () {
		// This only sets the flag; Start and showTutorial read it on a later load.
		ForceRightNWrongTutorial = true;
	}

    public static void OnFingerLifted()
	{
		if (Instance != null && Instance.type == Type.Move) {
			Instance.resetMoveTutorial();
		}
	}

	#endregion
}
