/*
 * A stage button that holds its stage number, half flag and label, and on click passes itself to
 * the WarpWindowController.
 */
using Lean.Touch;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class WarpSelect : MonoBehaviour
{
    public int StageNumber { get; set; }
    public bool IsHalf { get; set; }
    public Text Text { get; set; }

    [SerializeField]
    private WarpWindowController warpWindowController;

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnClick()
    {
        warpWindowController.OnClickStageButton(this);
    }
}
