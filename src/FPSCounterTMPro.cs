/*
 * Shows an average frame rate in this object's TextMeshProUGUI, rewriting it every UpdateInterval
 * seconds. Each frame adds its own rate to a running sum, and the sum is divided by the frame
 * count when the interval runs out. Both counters are reset after each update.
 */
using UnityEngine;
using TMPro;

public class FPSCounterTMPro : MonoBehaviour
{
	protected float _framesAccumulated = 0f;
	protected float _framesDrawnInTheInterval = 0f;
	protected float _timeLeft;

	protected TextMeshProUGUI _text;

	public float UpdateInterval = 0.5f;

    protected virtual void Start()
    {
	    if( GetComponent<TextMeshProUGUI>() == null )
	    {
			Debug.LogWarning("FPSCounterTMPro requires a TextMeshProUGUI component.");
			enabled = false;
			return;
	    }
	    
	    _text = GetComponent<TextMeshProUGUI>();
	    _timeLeft = UpdateInterval;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
	    _framesDrawnInTheInterval++;
	    // Adds timeScale/deltaTime for each frame. For example, with deltaTime 0.02 and timeScale
	    // 1, each frame adds 50, so 25 frames over 0.5 s show 1250/25 = 50.00. A timeScale of 0
	    // adds nothing.
	    _framesAccumulated += Time.timeScale / Time.deltaTime;
	    _timeLeft -= Time.deltaTime;

	    if( _timeLeft <= 0.0 )
	    {
		    _text.text = "FPS: " + ( _framesAccumulated / _framesDrawnInTheInterval ).ToString("f2");
		    _framesDrawnInTheInterval = 0;
		    _framesAccumulated = 0f;
		    _timeLeft = UpdateInterval;
	    }
    }
}
