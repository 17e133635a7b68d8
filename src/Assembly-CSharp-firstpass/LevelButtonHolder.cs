/*
 * Holds the inspector references to one level button's label, background, borders and three stars.
 * LevelByBlock sets these after it instantiates the prefab.
 */
using DarkTonic.MasterAudio;
using Stores;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LevelButtonHolder : MonoBehaviour
{

    public Button button;
    public TextMeshProUGUI txtLevelNo;

    public RectTransform rectBackground;
    public Image imgDashedBorder;
    public Image imgLineBorder, imgLeftStar, imgMiddleStar, imgRightStar;
}
