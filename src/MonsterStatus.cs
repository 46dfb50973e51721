/*
 * Loads the monster table from a Resources asset at Awake and copies every row of the first sheet
 * into the public listMonster, in sheet order. Each copied row carries its stats, the ten action
 * rates, and the gold, experience and drop settings. GetMonsterData searches that list by id.
 * Unlike the item and growth type lookups, it falls back to the first monster instead of returning
 * null. The list is only filled once Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterStatus : MonoBehaviour
 {
	private Entity_MonsterData monsterData;

	public List<MonsterData> listMonster = new List<MonsterData> ();

	// 読み込むExcelファイルの指定
	private string data_file = "Data/MonsterData";

	void Awake () {
		GetExcelData ();
		// シートの行数分ループ
		for (int i = 0; i < monsterData.sheets [0].list.Count; i++) {
			// モンスター情報
			listMonster.Add (new MonsterData {
				Monsterid  	= monsterData.sheets [0].list [i].MonsterID,
                MonsterNameJp     = monsterData.sheets [0].list [i].MonsterName,
				Imagename  		= monsterData.sheets [0].list [i].MonsterImage,
				MonsterAtt 		= monsterData.sheets [0].list [i].MonsterAtt,
				Turn        = monsterData.sheets [0].list [i].MonsterTurn,
				Monsterhp    = monsterData.sheets [0].list [i].MonsterHp,
				Monsteratk     = monsterData.sheets [0].list [i].MonsterAtk,
				Monsterdef     = monsterData.sheets [0].list [i].MonsterDef,
				Monsteragi 		= monsterData.sheets [0].list [i].MonsterAgi,
				Monstermag 		= monsterData.sheets [0].list [i].MonsterMag,
				Actrate01 		= monsterData.sheets [0].list [i].ActRate01,
				Actrate02    	= monsterData.sheets [0].list [i].ActRate02,
				Actrate03    	= monsterData.sheets [0].list [i].ActRate03,
				Actrate04    	= monsterData.sheets [0].list [i].ActRate04,
				Actrate05    	= monsterData.sheets [0].list [i].ActRate05,
				Actrate06     	= monsterData.sheets [0].list [i].ActRate06,
				Actrate07     	= monsterData.sheets [0].list [i].ActRate07,
				Actrate08     	= monsterData.sheets [0].list [i].ActRate08,
				Actrate09 		= monsterData.sheets [0].list [i].ActRate09,
                Actrate10 		= monsterData.sheets[0].list[i].ActRate10,
                Monstergold     = monsterData.sheets[0].list[i].MonsterGold,
                Monsterexp      = monsterData.sheets[0].list[i].MonsterExp,
                Monsterdrop        = monsterData.sheets[0].list[i].MonsterDrop,
                Droprate        = monsterData.sheets[0].list[i].DropRate,
                MonsterNameEn     = monsterData.sheets [0].list [i].MonsterNameEn
				});

		}
        Debug.Log("モンスターの名前_" + listMonster[0].MonsterName);
        
	}
	
	// Update is called once per frame
	void Update () {}

	/// <summary>
	/// Returns the first entry whose Monsterid matches. For an id that is absent from the sheet, it
	/// logs an error naming that id and returns listMonster[0], the first row of the sheet, so
	/// callers get a monster rather than null.
	/// </summary>
	public MonsterData GetMonsterData (int monsterId) {
		
		foreach (var monsterData in this.listMonster)
		{
			if (monsterId == monsterData.Monsterid)
				return monsterData;
		}
		Debug.LogErrorFormat("MonsterID:{0} is invalidate! Return Dummy Monster.", monsterId);
        return this.listMonster[0];
	}

	// ExcelData取得
	private void GetExcelData () {
		// Resources.Load returns null when no asset exists at that path, and the as cast also
		// gives null for an asset of another type. Either case is logged below.
		monsterData = Resources.Load (data_file) as Entity_MonsterData;

		// Excelファイル読み込みエラー
		if (monsterData == null)
		{
			Debug.Log ("Excel Data Read Error!");
			return;
		}
	}

}
