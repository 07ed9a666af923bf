using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script used for displaying temporary text. 
/// </summary>
public class GenerateText : MonoBehaviour {
    // the text to display
    private Text text;
    public float lifeTime;
    // upward movement speed
    public float speed;

    private GameController gc;

    // Use this for initialization
    void Start () {
        this.Init();
        // The method name string must match DeleteText exactly, or nothing is removed. The object
        // is destroyed lifeTime seconds after Start.
        Invoke("DeleteText", lifeTime);
    }

    // initialize components
    private void Init() {
        // This needs an active object named "System" in the scene; otherwise Find returns null and
        // the call throws.
        gc = GameObject.Find("System").GetComponent<GameController>();
        text = GetComponent<Text>();
    }

    // destroy own game object
    private void DeleteText() {
        Destroy(this.gameObject);
    }

    // make text go up
    void Update () {
        // Multiplying by deltaTime makes speed units per second, independent of frame rate.
        transform.Translate(Vector3.up * speed * Time.deltaTime);
	}
}
