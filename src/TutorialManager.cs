/*
 * Holds empty Start and Update methods, so attaching the component adds no behaviour.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{



	void Start ()
    {
        
	}
	
	void Update ()
    {
	
	}
}
