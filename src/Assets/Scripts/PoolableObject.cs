/*
 * A pooled object that activates under a given parent and, when disabled, hands itself back to its
 * PoolManager; subclasses react to being shown in onBeingVisible.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour {
    [HideInInspector]
    public PoolManager poolManager;


    public void setActive (Transform parent) {
        this.gameObject.SetActive (true);
        this.transform.SetParent (parent, false);
    }

    public virtual void onBeingVisible () {
        
    }

    private void OnEnable()
    {
        onBeingVisible();
    }

    private void OnDisable() {
        poolManager.saveObjectForLater (this);
    }

}
