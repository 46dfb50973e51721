/// <summary>
/// Holds one monster's battle stats and tracks its HP, defense debuff and turn countdown during a
/// fight. The copy constructor builds a battle instance from a template and keeps a reference to
/// it, so ResetTurn can restore the template's starting turn count. MinusTurn counts down and
/// reports when the monster may act, while UpdateSkillParamByTurn decays the debuff through
/// PlayerData.
/// </summary>
public class MonsterData {
	public int Monsterid;
	public string Imagename;
	//画像
	public int MonsterAtt;
	//属性
	public int Monsterate;
	//先制率
	public int Turn;
	//ターン
	public int Monsterhp;
	//HP
	public int Monstermaxhp;
	//HP
	public int Monsteratk;
	//攻撃力
	public int Monsterdef;
	//防御力
	public int Monstermag;
	//魔力
	public int Monsteragi;
	//素早さ
	public int Actrate01;
	//行動パターン1
	public int Actrate02;
	//行動パターン2
	public int Actrate03;
	//行動パターン3
	public int Actrate04;
	//行動パターン4
	public int Actrate05;
	//行動パターン5
	public int Actrate06;
	//行動パターン6
	public int Actrate07;
	//行動パターン7
	public int Actrate08;
	//行動パターン8
	public int Actrate09;
	//行動パターン9
	public int Actrate10;
	//行動パターン10
	public int Monstergold;
	//GETゴールド
	public int Monsterexp;
	//GET経験値
	public int Monsterdrop;
	//ドロップ品
	public int Droprate;
	//ドロップ確率
	public string MonsterNameJp;
	public string MonsterNameEn;
	public MonsterData orgMonsterData;
	public float DownDefPercent; // 防御力低下の割合

	public MonsterData() {
	}

	/// <summary>
	/// DownDefPercent is not copied, so each copy starts with a debuff of 0.
	/// </summary>
	public MonsterData(MonsterData monsterData)
	{
		Monsterid = monsterData.Monsterid;
		MonsterNameJp = monsterData.MonsterNameJp;
		Imagename = monsterData.Imagename;
		MonsterAtt = monsterData.MonsterAtt;
		Monsterate = monsterData.Monsterate;
		Turn = monsterData.Turn;
		Monsterhp = monsterData.Monsterhp;
		// Max HP is set from the template's Monsterhp, so a new copy starts with IsHpFull true.
		Monstermaxhp = monsterData.Monsterhp;
		Monsteratk = monsterData.Monsteratk;
		Monsterdef = monsterData.Monsterdef;
		Monstermag = monsterData.Monstermag;
		Monsteragi = monsterData.Monsteragi;
		Actrate01 = monsterData.Actrate01;
		Actrate02 = monsterData.Actrate02;
		Actrate03 = monsterData.Actrate03;
		Actrate04 = monsterData.Actrate04;
		Actrate05 = monsterData.Actrate05;
		Actrate06 = monsterData.Actrate06;
		Actrate07 = monsterData.Actrate07;
		Actrate08 = monsterData.Actrate08;
		Actrate09 = monsterData.Actrate09;
		Actrate10 = monsterData.Actrate10;
		Monstergold = monsterData.Monstergold;
		Monsterexp = monsterData.Monsterexp;
		Monsterdrop = monsterData.Monsterdrop;
		Droprate = monsterData.Droprate;
		MonsterNameEn = monsterData.MonsterNameEn;
		// ResetTurn reads Turn through this reference; it is null on objects made by the
		// parameterless constructor.
		orgMonsterData = monsterData;
	}

	public string MonsterName => StringData.IsLangJp() ? MonsterNameJp : MonsterNameEn;

	public void AddDamage(int damage)
	{
		Monsterhp = UnityEngine.Mathf.Max(0, Monsterhp - damage);
	}

	public int AddHp(int plus)
	{
		int oldHp = Monsterhp;
		Monsterhp = UnityEngine.Mathf.Min(Monsterhp + plus, Monstermaxhp);

		// Returns the HP actually restored after the cap, e.g. 90 of 100 plus 30 becomes 100 and
		// returns 10.
		return Monsterhp - oldHp;
	}

	public bool IsDead()
	{
		return Monsterhp <= 0;
	}

	public int MaxHp => Monstermaxhp;

	/// <summary>
	/// Example: def 50 with 0.3 gives 50 - 15 = 35; a percent of 1 or more yields 0.
	/// </summary>
	public int DefCalced => UnityEngine.Mathf.Max(0, Monsterdef - (int)(Monsterdef * DownDefPercent));

	public void AddDownDefPercent(float percent)
	{
		// Each call adds 0.1 on top of percent, so 0.2 raises it by 0.3.
		DownDefPercent += percent + 0.1f;
	}

	public void UpdateSkillParamByTurn()
	{
		DownDefPercent = PlayerData.MinusSkillParamByTurn(DownDefPercent);
	UnityEngine.Debug.Log("UpdateSkillParamByTurn: DownDefPercent=" + DownDefPercent);
	}

	// MEMO: 引数が指定されなければ1ターン消費する
	public bool MinusTurn(int turn = 1)
	{
		// The countdown stops at 0, e.g. Turn 2 gives false, then true on the next call.
		Turn = UnityEngine.Mathf.Max(Turn - turn, 0);
		return IsMonsterTurn();
	}

	public void AddTurn(int turn)
	{
		Turn += turn;
	}

	public bool IsMonsterTurn()
	{
		return Turn == 0;
	}

	public void ResetTurn()
	{
		Turn = orgMonsterData.Turn;
	}

	public bool IsHpFull()
	{
		return Monstermaxhp == Monsterhp;
	}
}
