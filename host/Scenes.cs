using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UIButton = UnityEngine.UI.Button;

/// <summary>
/// The five scenes: what the scripts need beyond what reflection fills (see SceneBuilder). Roots are made
/// in drawing order; non-drawing roots come first, in the order their Start calls must run.
/// </summary>
public partial class SceneBuilder
{
    /// <summary>Fills the fields, adds the listeners and hides what starts hidden (before any Awake).</summary>
    private void Finish(params string[] hidden)
    {
        FillAll();
        WireAll();
        foreach (string key in hidden)
        {
            named[key].SetActive(false);
        }
    }

    private static void Activate(IEnumerable<GameObject> roots)
    {
        foreach (GameObject go in roots)
        {
            go.SetActive(true);
        }
    }

    /// <summary>An InputField with its placeholder and text, and the listeners the scene wires.</summary>
    private InputField InputBox(GameObject parent, string name, UnityAction<string> onValueChanged, UnityAction<string> onEndEdit)
    {
        GameObject go = Named(name, parent);
        InputField input = go.AddComponent<InputField>();
        input.placeholder = Make("Placeholder", go).AddComponent<Text>();
        input.textComponent = Make("Text", go).AddComponent<Text>();
        input.onValueChanged.AddPersistentListener(onValueChanged);
        input.onEndEdit.AddPersistentListener(onEndEdit);
        return input;
    }

    /// <summary>The how-to prefab: TutorialManager and pages tutorial01..04 with their buttons (no scene references).</summary>
    private GameObject HowTo()
    {
        GameObject root = Prefab("HowTo");
        TutorialManager tm = root.AddComponent<TutorialManager>();
        UnityAction[][] buttons =
        {
            new UnityAction[] { tm.OnClickNextTo2, tm.OnClickBack },
            new UnityAction[] { tm.OnClickNextTo3, tm.OnClickBackTo1 },
            new UnityAction[] { tm.OnClickNextTo4, tm.OnClickBackTo2 },
            new UnityAction[] { tm.OnClickBack, tm.OnClickNextTo3 },
        };
        for (int i = 1; i <= 4; i++)
        {
            GameObject page = Make("tutorial0" + i, root);
            page.AddComponent<Image>().sprite = Resources.Load<Sprite>("Images/Tutorial/tutorial0" + i);
            Set(tm, "tutorial0" + i, page);
            string[] names = { i == 4 ? "ButtonClose" : "ButtonNext", i == 1 ? "ButtonClose" : "ButtonPrev" };
            for (int k = 0; k < 2; k++)
            {
                GameObject b = Make(names[k], page);
                b.AddComponent<Image>();
                b.AddComponent<UIButton>().onClick.AddPersistentListener(buttons[i - 1][k]);
            }
        }
        return root;
    }

    // ---- TitleScene ----

    private void BuildTitle()
    {
        List<GameObject> order = Keepers();
        GameObject tables = Make("TitleTables", null);
        Add<StageDataStatus>(tables);
        Add<GrowthTypeStatus>(tables);
        GameObject data = Make("GameData", null);
        Add<PlayerData>(data);
        order.Add(tables);
        order.Add(data);
        if (RankingManager.GetInstance() == null)
        {
            GameObject ranking = Make("RankingManager", null);
            Add<RankingManager>(ranking);
            order.Add(ranking);
        }

        GameObject canvas = Named("CanvasTitle", null, false);
        named["canvasTitle"] = canvas;
        TitleManager tm = Add<TitleManager>(canvas);
        tm.IsBetaVersion = BetaVersion;
        const string T = "TitleManager.";

        GameObject first = Named("FirstSelect", canvas, false);
        Btn(first, "Normal", "textNormal", T + "OnClickStageSelect");
        foreach (string challenge in new[] { "ChallengeJapanStage", "ChallengeBlackKnight" })
        {
            // Takes taps only through its label, whose raycastTarget the title turns off until the tutorial is passed.
            GameObject b = Btn(first, "Button" + challenge, "text" + challenge, T + "OnClick" + challenge);
            b.GetComponent<Image>().enabled = false;
        }
        Btn(first, "Info", "textInfo", T + "OnClickInformation");
        Btn(first, "Tutorial", "textTutorial", T + "OnClickTutorial");
        Btn(first, "Ranking", "textRanking", T + "OnClickRanking");
        Btn(first, "Language", "textLanguage", T + "OnClickLanguage");

        GameObject stage = Named("StageSelect", canvas, false);
        Btn(stage, "Start", "textStart", T + "OnClickStart");
        Btn(stage, "Continue", null, T + "OnClickContinue");
        Btn(stage, "Coloseum1", "textColoseum1", T + "OnClickColoseum1");
        Btn(stage, "Coloseum2", "textColoseum2", T + "OnClickColoseum2");
        Btn(stage, "ExtraStage1", "textExtraStage1", T + "OnClickExtraStage1");
        Btn(stage, "ExtraStage2", "textExtraStage2", T + "OnClickExtraStage2");
        Btn(stage, "BackStageSelect", "textBackStageSelect", T + "OnClickBack");

        GameObject info = Named("Information", canvas, false);
        Btn(info, "StoryButton", "textStory", T + "OnClickStory");
        Btn(info, "StaffButton", "textStaff", T + "OnClickStaff");
        Btn(info, "PrivacyPolicy", "textPrivacyPolicy", T + "OnClickPrivacyPolicy");
        Btn(info, "DataResetButton", "textDataReset", T + "OnClickDataReset");
        Btn(info, "BackInformation", "textBackInfomation", T + "OnClickBack");
        Named("Story", canvas, false);
        GameObject staff = Blocker("Staff", canvas);
        Btn(staff, "BackStaff", null, T + "OnClickBackInformation");

        GameObject reset = Named("DataReset", canvas, false);
        Btn(reset, "DataResetYes", "textDataResetYes", T + "OnClickDataResetExecute");
        Btn(reset, "DataResetNo", "textDataResetNo", T + "OnClickBack");
        GameObject beta = Named("BetaPlayerReset", canvas, false);
        Btn(beta, "BetaReset", null, T + "OnClickAllResetExecute");
        GameObject jp = Named("ChallengeJapanStage", canvas, false);
        Btn(jp, "ChallengeJpYes", "textChallengeJpYes", T + "OnClickChallengeJapanStageYes");
        Btn(jp, "ChallengeJpNo", "textChallengeJpNo", T + "OnClickChallengeJapanStageNo");
        GameObject knight = Named("ChallengeBlackKnight", canvas, false);
        Btn(knight, "ChallengeYes", "textChallengeYes", T + "OnClickChallengeBlackKnightYes");
        Btn(knight, "ChallengeNo", "textChallengeNo", T + "OnClickChallengeBlackKnightNo");
        GameObject lang = Named("LanguageSetting", canvas, false);
        Btn(lang, "LanguageJapanese", "textLanguageJapanese", T + "OnClickLanguageJapanese");
        Btn(lang, "LanguageEnglish", "textLanguageEnglish", T + "OnClickLanguageEnglisth");
        Btn(lang, "BackLanguageSetting", "textBackLanguageSetting", T + "OnClickBack");

        GameObject entry = Blocker("NameEntry", canvas);
        InputField input = InputBox(entry, "inputField", s => tm.OnEditingName(), s => tm.OnEnterName());
        SensitiveWords words = Add<SensitiveWords>(input.gameObject, true);
        words.InputField = input;
        Btn(entry, "NameEntryButton", "NameEntryButtonText", T + "OnCkickNameEntryOk");
        Named("textToastMessage", canvas, false).AddComponent<Text>();

        named["prefabTutorial"] = HowTo();
        Pairs(place, "textStaffCredit=Staff textDataResetDesc=DataReset textChallengeJpDesc=ChallengeJapanStage " +
            "textChallengeDesc=ChallengeBlackKnight textLanguageSettingTitle=LanguageSetting textNameEntryTitle=NameEntry " +
            "textNameEntryDesc=NameEntry");
        order.Add(canvas);
        order.Add(FadeManager());
        Finish("Ranking", "NameEntry", "textToastMessage");
        Activate(order);
    }

    // ---- StoryScene ----

    private void BuildStory()
    {
        List<GameObject> order = Keepers();
        GameObject canvas = Named("CanvasStory", null, false);
        StoryManager sm = Add<StoryManager>(canvas, true);
        GameObject panel = null;
        foreach (string name in Enum.GetNames(typeof(Str)).Where(n => n.StartsWith("STORY_TEXT_")))
        {
            panel = Make(name, canvas);
            panel.AddComponent<Image>();
            Make("StoryText", panel).AddComponent<Text>();
            sm.listStoryData.Add(new StoryManager.StoryData { panelStory = panel, strId = (Str)Enum.Parse(typeof(Str), name) });
        }
        if (panel != null)
        {
            sm.listStoryData.Last().panelLastInput = Btn(panel, "CreditsButton", null, "StoryManager.OnClickCredits");
        }
        Set(sm, "panelForSkip", Blocker("SkipPanel", canvas));
        Wire(named["SkipPanel"], "StoryManager.OnClickForSkip");
        GameObject fade = FadeManager();
        Set(sm, "sceneFadeManager", fade.GetComponent<SceneFadeManager>());
        order.Add(canvas);
        order.Add(fade);
        Finish(panel != null ? new[] { "CreditsButton" } : new string[0]);
        Activate(order);
    }

    // ---- JapanTitleScene and EndingScene ----

    private void BuildJapanTitle()
    {
        List<GameObject> order = Keepers();
        GameObject canvas = Named("CanvasJapanTitle", null, false);
        Add<JapanTitleManager>(canvas);
        order.Add(canvas);
        order.Add(FadeManager());
        Finish();
        Activate(order);
    }

    private void BuildEnding()
    {
        List<GameObject> order = Keepers();
        GameObject canvas = Named("CanvasEnding", null, false);
        Add<EndingWindowController>(canvas);
        Btn(canvas, "EndingButton", null, "EndingWindowController.OnClick");
        order.Add(canvas);
        order.Add(FadeManager());
        Finish();
        Activate(order);
    }
}
