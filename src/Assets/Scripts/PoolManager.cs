/*
 * Keeps a stack of inactive PoolableObject instances under this transform, prefilled in Start.
 * retrieveObject pops the newest one, and disabled objects come back through saveObjectForLater.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour {
    public PoolableObject prefab;

    private List<PoolableObject> pooledObjects = new List<PoolableObject>();

    public int initializedObject = 10;

    // Use this for initialization
    void Start () {
        for (int i=0;i<initializedObject;i++)
            createNew ();
    }

    public void createNew () {
        PoolableObject obj = Instantiate<PoolableObject>(prefab);
        obj.poolManager = this;
        saveObjectForLater (obj);
    }

    public void saveObjectForLater (PoolableObject obj) {
        // SetActive(false) below fires the object's OnDisable, which calls back into this method;
        // the check keeps one entry per object.
        if (!pooledObjects.Contains (obj)) {
            pooledObjects.Add(obj);
        }
        obj.gameObject.SetActive(false);
        obj.transform.SetParent (this.transform, false);
    }

    public PoolableObject retrieveObject () {
        if (pooledObjects.Count == 0) {
            createNew();
        }
        // The object is still inactive and parented to the pool; callers show it with setActive.
        PoolableObject retObj = pooledObjects[pooledObjects.Count - 1];
        pooledObjects.Remove (retObj);

        return retObj;
    }
}
