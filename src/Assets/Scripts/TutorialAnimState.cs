/*
 * Animator state hook that tells TutorialController when the state's animation has played through
 * once, and again when the state exits.
 */
using UnityEngine;


public class TutorialAnimState : StateMachineBehaviour {


    private bool playedOnce;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        playedOnce = false;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // normalizedTime passes 1 after the first full cycle; playedOnce, reset on enter, stops
        // repeat calls while the state loops.
        if (!playedOnce && stateInfo.normalizedTime > 1) {
            playedOnce = true;
            TutorialController.Instance.animationEnded();
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        TutorialController.Instance.animationEnded();
    }
}
