/*
 * Builds one block of level buttons for a world. addEverything shows the block's cost, sizes the
 * layout from its row count and starts a coroutine. The coroutine creates one button for each
 * zero-based level in [levelStart, levelEnd). Each button's stars and borders come from the
 * world's unlocked count and the level's completion stat. Clicking a button opens the level window
 * at that level's build index.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LevelByBlock : MonoBehaviour {
    /// <summary>
    /// The block's height is a base value plus a fixed amount for each row of five buttons.
    /// </summary>
    public const float MIN_HEIGHT = 120, HEIGHT_PER_ROW = 195;
    public LayoutElement layoutElement;
    public TextMeshProUGUI txtCost;
    public Transform buttonHolder;
    public GridLayoutGroup grid;
    
    public void updateSize() {
        // Only narrow displays get smaller cells and spacing. Otherwise the grid keeps its
        // inspector values.
        if (Helper.IsNarrowDisplay()) {
            grid.cellSize = new Vector2(140, 140);
            grid.spacing = new Vector2(33, 33);
        }
    }

    public void addEverything(int cost, int levelStart, int levelEnd, int worldNo, LevelButtonHolder levelBtnHolderPrefab) {
        txtCost.text = Helper.GetZeroPaddedNumber(cost) + " <sprite=1>";
        // The row count uses integer division by 5. For levels 0 to 10 that gives 10/5 = 2, so the
        // height is 120 + 195*2 = 510. A range of 12 also gives 2 rows.
        layoutElement.minHeight = MIN_HEIGHT + HEIGHT_PER_ROW * ((levelEnd - levelStart) / 5);
        StartCoroutine(createLevelButton(levelStart, levelEnd, worldNo, levelBtnHolderPrefab, buttonHolder));
    }

    IEnumerator createLevelButton(int levelStart, int levelEnd, int worldNo, LevelButtonHolder levelBtnHolderPrefab, Transform levelButtonHolder) {
        // Waits one frame before creating the buttons.
        yield return null;
        int levelUnlockedTill = SceneController.GetLevelUnlockedInWorld(worldNo);

        for (int j = levelStart; j < levelEnd; j++) {
            LevelButtonHolder levelButtonHolderScript = Instantiate(levelBtnHolderPrefab, levelButtonHolder);
            // j is zero-based and the label shows j+1 padded to two digits. For example, j=4 gives
            // "05" and j=9 gives "10".
            var buttonName = (j < 9 ? "0" : string.Empty) + (j + 1);
            levelButtonHolderScript.txtLevelNo.text = buttonName;
            // The click handler parses this name back into the level number, so it must stay
            // numeric.
            levelButtonHolderScript.button.name = buttonName;
            levelButtonHolderScript.name = buttonName;

            int levelCompletionStat = SceneController.GetLevelCompletionStat(SceneController.GetBuildIndex(worldNo, j+1));
            // Translucent white, used for stars that have not been earned.
            Color shinnyColor = new Color(1, 1, 1, 0.3f);
            // A level is locked when its one-based number exceeds the unlocked count. All three
            // stars are dimmed and the dashed border is hidden.
            if (levelUnlockedTill<(j+1)) {
                levelButtonHolderScript.imgLeftStar.color = shinnyColor;
                levelButtonHolderScript.imgMiddleStar.color = shinnyColor;
                levelButtonHolderScript.imgRightStar.color = shinnyColor;
                levelButtonHolderScript.imgDashedBorder.gameObject.SetActive(false);
                // The first locked level gets a grey line border. With 3 levels unlocked, that is
                // j=3 (level 4). Other locked levels lose the border and have their background
                // offsets zeroed.
                if (levelUnlockedTill != 0 && levelUnlockedTill == j) {
                    levelButtonHolderScript.imgLineBorder.gameObject.SetActive(true);
                    levelButtonHolderScript.imgLineBorder.color = new Color(0.545f, 0.545f, 0.545f, 0.8f);
                } else {
                    levelButtonHolderScript.imgLineBorder.gameObject.SetActive(false);
                    levelButtonHolderScript.rectBackground.offsetMax = Vector2.zero;
                    levelButtonHolderScript.rectBackground.offsetMin = Vector2.zero;
                }
            } else if (levelCompletionStat == 0) {
                levelButtonHolderScript.imgLeftStar.color = shinnyColor;
                levelButtonHolderScript.imgMiddleStar.color = shinnyColor;
                levelButtonHolderScript.imgRightStar.color = shinnyColor;
                levelButtonHolderScript.imgLineBorder.gameObject.SetActive(false);
                levelButtonHolderScript.imgDashedBorder.gameObject.SetActive(true);
            } else if (levelCompletionStat == 1) {
                // One star: only the left star keeps full colour.
                levelButtonHolderScript.imgMiddleStar.color =
                    levelButtonHolderScript.imgRightStar.color = shinnyColor;
                levelButtonHolderScript.imgLineBorder.gameObject.SetActive(true);
                levelButtonHolderScript.imgDashedBorder.gameObject.SetActive(false);
            } else if (levelCompletionStat == 2) {
                levelButtonHolderScript.imgRightStar.color = shinnyColor;
                levelButtonHolderScript.imgLineBorder.gameObject.SetActive(true);
                levelButtonHolderScript.imgDashedBorder.gameObject.SetActive(false);
            } else if (levelCompletionStat == 3) {
                levelButtonHolderScript.imgLineBorder.gameObject.SetActive(true);
                levelButtonHolderScript.imgDashedBorder.gameObject.SetActive(false);
            }

            levelButtonHolderScript.button.onClick.AddListener(delegate {
                LevelController.IsRestartedLevel = false;
                LevelController.AttemptCount = 1;
                // The level number is parsed from the button name and the world comes from
                // MenuController's currentWorld, not from worldNo. An index of -1 opens nothing.
                int index = SceneController.GetBuildIndex(MenuController.Instance.currentWorld, int.Parse(levelButtonHolderScript.button.name));
                if(index != -1)
                {
                    MenuController.Instance.deactivate();
                    MenuController.Instance.levelWindow.show(index);
                }
            });
        }
    }

}
