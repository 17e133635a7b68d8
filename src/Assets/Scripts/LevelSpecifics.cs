/*
 * Holds the current level's inspector settings and publishes this instance and the main camera's
 * starting position through static fields.
 */
using UnityEngine;

public class LevelSpecifics : MonoBehaviour {
    public static LevelSpecifics Instance;
    public static Vector3 InitialCamPos;

    public bool showMobileHoldingPose;
    public TutorialController.Type tutorialType;
    public bool smallJumpTutorialNeeded;
    public bool showLeftHandedMsg;
    public float secondStarTime;
    public float thirdStarTime;
    public bool maxSpeedDisabled = false;
    public LevelController.World worldType;

    void Awake() {
        Instance = this;
        // Recorded once per Awake, so each loaded level overwrites it.
        InitialCamPos = Camera.main.transform.position;
    }
}
