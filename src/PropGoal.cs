/*
 * A component type whose Start and Update methods are empty.
 */
using UnityEngine;

public class PropGoal : MonoBehaviour {

	void Start () {}
	
	void Update () {}
}
