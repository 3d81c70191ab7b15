/*
 * Extends ProgressBar; its Awake override and three-value UpdateProgress both have empty bodies.
 */
using UnityEngine;

public class ComplexProgressBar : ProgressBar {

	// Use this for initialization
	protected override void Awake () {

	}

	public void UpdateProgress(float _barValue, float _overBarValue, float _cursorValue) {
	}
}
