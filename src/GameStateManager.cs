using UnityEngine;

public class GameStateManager : MonoBehaviour
{

    /// <summary>
    /// Unused by the code here.
    /// </summary>
    private InputManager _InputManager;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
