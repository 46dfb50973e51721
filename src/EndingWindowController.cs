/*
 * Sends the player to the title scene through the fade manager when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingWindowController : MonoBehaviour {

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnClick ()
    {
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }
}
