using UnityEngine;

/// <summary>
/// Base of the game's one-per-scene controllers (GameController).
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
}
