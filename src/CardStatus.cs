/*
 * Holds one card's data on its GameObject, copied from a card table row by CopyCardData. Japanese
 * and English texts are kept side by side, and the CardComment, CardName and CardDesc getters pick
 * one of them by the current StringData language.
 */
using UnityEngine;

public class CardStatus : MonoBehaviour
{
	/// <summary>
	/// Values match CardEffect's integer by position: 0 is Dummy, 1 is Slash, and so on up to 6 for
	/// Guard.
	/// </summary>
	public enum Effect
	{
		Dummy,

		Slash,
		Stab,
		Blow,
		Spell,
		Heal,
		Guard,
	}

	public int CardID;

	public string CardImage;

	public int CardAnim;

	public int CardEffect;

	public float CardPower;

    public int EffectTurn;

    public string CardCommentJp;
	public string CardNameJp;
	public string CardDescJp;

    public string CardCommentEn;
    public string CardNameEn;
    public string CardDescEn;
    
    public string CardComment
    {
        get
        {
            return (StringData.IsLangJp()) ? CardCommentJp : CardCommentEn;
        }
    }
    public string CardName
    {
        get
        {
            return (StringData.IsLangJp()) ? CardNameJp : CardNameEn;
        }
    }
    public string CardDesc
    {
        get
        {
            return (StringData.IsLangJp()) ? CardDescJp : CardDescEn;
        }
    }

    public Effect EffectType
	{
		get
		{
			// A plain cast, so a table value outside 0 to 6 yields an Effect value that has no
			// name.
			return (Effect)CardEffect;
		}
	}

    public bool IsSkillDisable;

    void Start()
	{
	}

	public void CopyCardData(Entity_CardData.Param cardData)
	{
		// A null row resets the numbers to 0 and all texts to empty; CardImage and IsSkillDisable
		// keep whatever values they had before.
		if (cardData == null)
		{
			CardAnim = 0;
			CardID = 0;
            CardEffect = 0;
            CardPower = 0;
            EffectTurn = 0;

            CardCommentJp = string.Empty;
			CardCommentEn = string.Empty;
			CardNameJp = string.Empty;
			CardNameEn = string.Empty;
			CardDescJp = string.Empty;
			CardDescEn = string.Empty;
			return;
		}

		CardAnim = cardData.CardAnim;
		CardID = cardData.CardID;
		CardEffect = cardData.CardEffect;
		CardPower = cardData.CardPower;
        EffectTurn = cardData.EffectTurn;

        // The row's unsuffixed text fields fill the Japanese texts, and the fields ending in En
        // fill the English ones.
        CardCommentJp = cardData.CardComment;
		CardNameJp = cardData.CardName;
		CardDescJp = cardData.CardDesc;
        
        CardCommentEn = cardData.CardCommentEn;
        CardNameEn = cardData.CardNameEn;
        CardDescEn = cardData.CardDescEn;
    }
}
