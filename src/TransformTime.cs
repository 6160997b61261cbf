/*
 * Pairs a transform with its time in the sequence; sequence caches are lists of these.
 */
using UnityEngine;

public class TransformTime {
	public TransformObject Transform;
	public float Time;
	public TransformTime() {
	}
	public TransformTime(TransformObject transformObject, float time) {
		Transform = transformObject;
		Time = time;
	}
}
