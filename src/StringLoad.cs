using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIの文字列を呼び出すスクリプト
/// </summary>
public class StringLoad : MonoBehaviour
{

    // 言語のID
    [SerializeField]
    private Str stringId;

	// Use this for initialization
	void Start ()
    {

        Text t = GetComponent<Text>();
        if (t != null)
        {
            // Runs in Start so the StringData singleton has already loaded in Awake; text is set
            // once and does not follow later language changes.
            t.text = StringData.Get(stringId);
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
