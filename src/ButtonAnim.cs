/*
 * Pulses the object's x and y scale between minScale and maxScale while enabled, and resets it to
 * unit scale when disabled. Update steps the shared tempScale by speed per second, flips direction
 * at each bound, and writes it to the transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAnim : MonoBehaviour
{
    bool isActive = false;

    bool isRising = false;
    public float speed = 0.2f ;

    public float maxScale = 1.1f;
    public float minScale = 1f;
    private Vector3 tempScale = Vector3.one;
    // Use this for initialization
    void Start () {
	    // Overrides the inspector minScale with the starting x scale.
	    minScale = gameObject.transform.localScale.x;
	}
    void OnEnable()
    {
        isActive = true;
        isRising = true;
    }
    void OnDisable()
    {
        isActive = false;
        // The next enable grows from 1, not from minScale.
        tempScale = Vector3.one;
        gameObject.transform.localScale = tempScale;
        isRising = true;
    }

    // Update is called once per frame
    // Animation works only when active .
	
	void Update () {
	    if (isActive)
	    {
	        if (isRising)
	        {
	            if (tempScale.x < maxScale)
	            {

	                // At speed 0.2, going from 1 to 1.1 takes about half a second.
	                tempScale.x = tempScale.x + (Time.deltaTime *speed);
                    tempScale.y = tempScale.x;
	            }
	            else
	            {

	                isRising = false;
	            }
	        }
	        else
	        {
	            if (tempScale.x > minScale)
	            {

                    tempScale.x = tempScale.x - (Time.deltaTime * speed);
                    tempScale.y = tempScale.x;

                }
	            else
	            {

	                isRising = true;
	            }
	        }

	        gameObject.transform.localScale = tempScale;
	    }
	}
}
