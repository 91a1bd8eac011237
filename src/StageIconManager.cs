/*
 * Only holds a list of StageIcon components; it starts empty and defines no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageIconManager : MonoBehaviour {
	public List<StageIcon> stageIconList = new List<StageIcon>();
}
