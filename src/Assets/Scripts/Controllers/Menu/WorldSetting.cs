/*
 * Holds one menu world's settings (its number, the level at which it unlocks and a list of
 * per-level costs) and the UI references that show it. Each of the three methods refreshes one
 * label from current state. updateUnlockText asks SceneController how many levels of this world
 * are unlocked, and updateWorldUnlockButtonText asks whether the world was unlocked with a pass.
 * The labels change only when these methods are called.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldSetting : MonoBehaviour
{
    [Serializable]
    public class LevelCost
    {
        public int tillLevel;
        public int cost;

        /// <summary>
        /// Returns cost as stored; tillLevel is not read here.
        /// </summary>
        public int getCost()
        {
            return cost;
        }
    }

    public int worldNo;
    public int unlocksAt;
    public LevelCost[] cost;

    public Button btnShow;
    public Button btnUnlock;
    public ScrollRect scrollRect;
    public RectTransform unlockButtonHolder;
    public RectTransform unlockButtonShine;
    public RectTransform levelsHolder;
    public Canvas worldCanvas;
    public ParticleSystem particle;
    public Material skybox;

    public TextMeshProUGUI txtWorldNo;
    public TextMeshProUGUI txtUnlock;
    public TextMeshProUGUI txtUnlockButton;

    public void setWorldNo()
    {
        txtWorldNo.text = worldNo.ToString();
    }

    public void updateUnlockText()
    {
        // Any count above zero counts as unlocked; zero or less shows the unlocksAt threshold
        // instead.
        if (SceneController.GetLevelUnlockedInWorld(worldNo) > 0)
        {
            txtUnlock.text = LocalizationManager.GetTranslation("Unlocked");
        }
        else
        {
            txtUnlock.text = Helper.GetTranslationWithParams("World Unlocks At", unlocksAt.ToString());
        }
    }

    public void updateWorldUnlockButtonText()
    {
        if (SceneController.GetWorldUnlockedWithPass(worldNo))
        {
            txtUnlockButton.text = LocalizationManager.GetTranslation("Unlocked");
        }
        else
        {
            txtUnlockButton.text = LocalizationManager.GetTranslation("Unlock With Pass");
        }
    }
}
