using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the title screen for intervalSwitchScene seconds, then switches to the game scene.
/// </summary>
public class JapanTitleManager : MonoBehaviour
{   
    [SerializeField]
    private float intervalSwitchScene = 3f;

    // Start is called before the first frame update
    void Start()
    {
        this.StartCoroutine(this.WaitStart());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator WaitStart()
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 holds the title screen
        // indefinitely.
        yield return new WaitForSeconds(this.intervalSwitchScene);
        SceneFadeManager.GetInstance().MoveScene(TitleManager.SCENE_GAME);
    }
}
