using UnityEngine;

public class Score : MonoBehaviour {
	public UILabel numberLabel;

	public int currentValue;
	private float workValue;

	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame closes half the remaining gap, so from 0 toward 100 it shows 50, 75, 87 and
		// then snaps once within one.
		workValue += (currentValue - workValue) * .5f;

		// Snaps to the target once it is within one below it; a value dropping below the shown
		// number jumps there at once.
		if (currentValue - 1 <= workValue) {
			workValue = currentValue;
		}

		numberLabel.text = ((int)workValue).ToString();
	}
}
