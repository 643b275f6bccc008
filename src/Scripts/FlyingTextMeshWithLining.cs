/*
 * Shows queued player messages one at a time on every child TextMesh. Each message slides 20 units
 * sideways over 2 seconds, and then the text is cleared and the object returns to where it stood
 * at Awake. primeAText sets a text off-screen for a single frame, and only while no message is
 * queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyingTextMeshWithLining : MonoBehaviour, PlayerNotifier {

	private const float flyingTime = 2.0f;
	private const float flyingDistance = 20.0f;
	private readonly Vector3 hidingOffset = new Vector3(10000, 10000, 0);

	private Queue<string> messages = new Queue<string>();
	private Vector3 startPosition;

	void Awake() {
		startPosition = transform.localPosition;
	}

	public void notifyPlayer(string message) {
		messages.Enqueue(message);
		// Only the first message into an empty queue starts the coroutine. The running coroutine
		// then drains any later messages, so two coroutines never move the text at once.
		if (messages.Count == 1) {
			StartCoroutine(flyMessages());
		}
	}

	public void primeAText(string text) {
		if (messages.Count > 0) {
			return;
		}
		transform.localPosition = startPosition + hidingOffset;
		setText(text);
		StartCoroutine(clearPrimedText());
	}

	IEnumerator clearPrimedText() {
		yield return null;
		// If a message arrived during that frame, its flight is left alone instead of being
		// cleared.
		if (messages.Count == 0) {
			setText(string.Empty);
			transform.localPosition = startPosition;
		}
	}

	IEnumerator flyMessages() {
		while (messages.Count > 0) {
			setText(messages.Peek());
			for (float t = 0; t < flyingTime; t += Time.deltaTime) {
				// The offset runs from +10 at t = 0 through 0 at t = 1 to about -10 as t nears 2.
				transform.localPosition = startPosition + new Vector3(flyingDistance * (0.5f - t / flyingTime), 0, 0);
				yield return null;
			}
			// The message is dequeued only after its flight, so the queue stays non-empty while
			// one is showing.
			messages.Dequeue();
		}
		setText(string.Empty);
		transform.localPosition = startPosition;
	}

	private void setText(string text) {
		foreach (TextMesh textMesh in GetComponentsInChildren<TextMesh>()) {
			textMesh.text = text;
		}
	}
}
