/*
 * Masks listed words with asterisks in a displayed name and in a text input field. Start begins
 * loading a '|'-separated word list from StreamingAssets in a coroutine, hooks OnValueChanged to
 * the input field, and checks the shown name. Loading finishes later, so the name is checked again
 * once the list arrives; until then SentiWords is null and both checks return without changes.
 */
using System.Collections;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SensitiveWords : MonoBehaviour {

    /// <summary>
    /// Null until LoadWWW finishes; entries can be empty when the file has adjacent or trailing
    /// separators.
    /// </summary>
    string[] SentiWords;

    public InputField InputField;
    public Text nameinfo;

	// Use this for initialization
	void Start () {
        getlist();

        if (InputField != null)
        {
            InputField.onValueChanged.AddListener(OnValueChanged);
        }

        if (nameinfo != null)
        {
            changeName(nameinfo.text);
        }
    }


    void getlist()
    {
        StartCoroutine("LoadWWW");
    }

    IEnumerator LoadWWW()
    {

        print("dddddddddd");

        WWW www;
        if (Application.platform == RuntimePlatform.Android)
        {
            www = new WWW(Application.streamingAssetsPath + "/Senticaswords.txt");
        }
        else
        {
            www = new WWW("file://" + Application.streamingAssetsPath + "/Senticaswords.txt");
        }

        yield return www;
        print(www);

        if (!www.Equals(string.Empty) && !www.Equals(null))
        {

            SentiWords = www.text.Split('|');
            print(SentiWords);
        }
        www.Dispose();

        //词库加载完后再检测已显示的名字
        if (nameinfo != null)
        {
            changeName(nameinfo.text);
        }


    }



    /// <summary>
    /// Decodes Base64 into UTF-8 text; Convert.FromBase64String throws FormatException on malformed
    /// input.
    /// </summary>
    string UnBase64String(string value)
    {

        byte[] bytes = Convert.FromBase64String(value);

        return Encoding.UTF8.GetString(bytes);

    }

    public void changeName(string info)
    {
        print(info);

        if (info == null)
        {
            return;
        }



        if (SentiWords == null)
        {

            return;

        }





        foreach (string item in SentiWords)
        {
            // The empty-entry check matters because Contains returns true for an empty string.
            // Each hit replaces every occurrence with one asterisk per char, so a three-char word
            // becomes "***", and info is updated so later words are checked against the masked
            // text.
            if (info.Contains(item) && !item.Equals(string.Empty))
            {
                print("包含敏感词汇:" + item + ",需要进行替换");

                string newinfo = info;

                //开始替换为 *****
                int charLength = item.ToCharArray().Length;

                string relace = string.Empty;
                for (int i = 0; i < charLength; i++)
                {
                    relace += "*";
                }
                
                newinfo = newinfo.Replace(item, relace);
                info = newinfo;

                nameinfo.text = newinfo;
            }


        }

    }


    //我们可以通过InputField类的onValueChange()获取。
    public void OnValueChanged(string t)
    {



        if (SentiWords == null)
        {

            return;

        }

        //检测输入字符
        foreach (string item in SentiWords)
        {
            if (t.Contains(item) && !item.Equals(string.Empty))//如果输入的字符包含了敏感词汇的话
            {

                //开始替换为 *****
                int charLength = item.ToCharArray().Length;

                string relace = string.Empty;
                for (int i = 0; i < charLength; i++)
                {
                    relace += "*";
                }

                // Masks the field's current text, replacing every occurrence of the word, and
                // writes it back.
                var inputText = InputField.text;
                inputText = inputText.Replace(item, relace);
                InputField.text = inputText;

            }


        }

    }



}
