/*
 * One camera bound whose value applies only while isActive is true.
 */
using UnityEngine;
using System;

[Serializable]
public class CameraLimit {
	public bool isActive;
	public float value;
}
