/*
 * Keeps its object hidden after Start and shows it each time GameManager raises RoundStarted,
 * first invoking roundStartedEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActivateOnRoundStarted : MonoBehaviour {

	public UnityEvent roundStartedEvent;

	void Awake() {
	
		GameManager.RoundStarted += OnRoundStarted;
	}

	/// <summary>
	/// Unsubscribing stops the static event from calling back into a destroyed object.
	/// </summary>
	void OnDestroy() {

		GameManager.RoundStarted -= OnRoundStarted;
	}

	public virtual void OnRoundStarted() {
	
		roundStartedEvent.Invoke();
		
		gameObject.SetActive(true);
	}

	// Use this for initialization
	void Start () {
	
		Hide();
	}

	public void Hide() {
	
		gameObject.SetActive(false);
	}
}
