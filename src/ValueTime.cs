/*
 * Pairs one scalar value with its time; item caches are lists of these.
 */
using UnityEngine;

public class ValueTime {
	public float Value;
	public float Time;
	public ValueTime() {
	}
	public ValueTime(float value, float time) {
		Value = value;
		Time = time;
	}
}
