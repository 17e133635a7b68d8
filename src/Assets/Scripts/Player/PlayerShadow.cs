/*
 * Keeps a shadow object, detached from its parent, at the player's position each frame, and shows
 * it only while the player is active, alive and short of the end point.
 */
using UnityEngine;

public class PlayerShadow : MonoBehaviour

{
    public Transform shadowTrans;

    public static PlayerShadow Instance;

    private void Awake()
    {
        Instance = this;
        // Unparented so the shadow moves only by the copy made in LateUpdate.
        shadowTrans.parent = null;
    }

    private void LateUpdate()
    {
        shadowTrans.position = PlayerController.Instance.trans.position;
    }

    public static void PlayerActiveStateChanged(bool val)
    {
        if (Instance == null)
        {
            return;
        }
        if (val == false || PlayerController.IsDead || PlayerController.EndPointReached)
        {
            Instance.shadowTrans.gameObject.SetActive(false);
        }
        else
        { 
            Instance.shadowTrans.gameObject.SetActive(true);
        }
    }
}
