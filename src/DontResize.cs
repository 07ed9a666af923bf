/*
 * Records the RectTransform's size and world position on Awake and, on any later frame where the
 * position differs, restores both.
 */
using UnityEngine;
using UnityEngine.UI;

public class DontResize : MonoBehaviour 
{
	Vector2 size;
	Vector3 position;

	void Awake ()
	{
		size = this.gameObject.GetComponent<RectTransform>().sizeDelta;
		position = this.gameObject.GetComponent<RectTransform>().position;
	}

	void Update ()
	{
		if (position != this.gameObject.GetComponent<RectTransform>().position)
		{
			this.gameObject.GetComponent<RectTransform>().sizeDelta = size;
			this.gameObject.GetComponent<RectTransform>().position = position;
		}
	}
}
