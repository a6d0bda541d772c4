/*
 * Singleton hub of parameterless UnityEvents. The first instance to Awake becomes the static
 * instance, and any later one destroys its own GameObject. Each public method invokes one event,
 * so senders and listeners share only this object.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventManager : MonoBehaviour {

	public static EventManager instance = null;

	void Awake () {
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}

		// Creates any of the four events that is still null, so Invoke and AddListener have an
		// object to work on.
		if (orientationChanged == null) {
			orientationChanged = new UnityEvent ();
		}

		if (rulesChanged == null) {
			rulesChanged = new UnityEvent ();
		}

		if (rulesDeactivated == null) {
			rulesDeactivated = new UnityEvent ();
		}

		if (debugEvent == null) {
			debugEvent = new UnityEvent ();
		}
	}

	public UnityEvent orientationChanged, rulesChanged, rulesDeactivated, debugEvent;

	public UnityEvent rulesClosedAndChanged = new UnityEvent ();

	public void OrientationChanged () {
		orientationChanged.Invoke (); 
	}

	public void OnRulesChanged () {
		rulesChanged.Invoke ();
	}

	public void OnRulesDeactivated () {
		rulesDeactivated.Invoke ();
	}

	public void OnDebugEvent () {
		debugEvent.Invoke ();
	}

	public void RulesClosedAndChanged () {
		rulesClosedAndChanged.Invoke ();
	}

}
