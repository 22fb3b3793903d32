/*
 * Controls one square of a 14×14 board: it holds a face value, shows or hides its display, filters
 * mouse clicks by its phase, and runs the pair-matching path search. A static table of all 196
 * instances, filled by Setup, lets any cell reset the search data of every cell before a new
 * search starts. SetupClass must run before clicks or SetValue, since it supplies the shared click
 * callback and the face sprites, and SetNeighbor must link the neighbours before any search.
 * SearchPath writes its results into the matched cells, and the caller then reads them through the
 * Ref methods.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// ゲームのフィールド上に存在するセル(マス)を管理するクラス
/// </summary>
public class GameCellController : MonoBehaviour
{
	/// <summary>
	/// Child object that holds the sprites and the click receiver; its active flag is what shows or
	/// hides the cell.
	/// </summary>
	GameObject    itsDispObject;
	SpriteRenderer itsBaseRenderer;
	SpriteRenderer itsFaceRenderer;
	MouseClickReceiver itsMouseReceiver;
	/// <summary>
	/// Indexed by direction: 0 is id+14, 1 is id+1, 2 is id-14, 3 is id-1, with null off the board;
	/// a right turn is (d+1)%4 and a left turn is (d+3)%4.
	/// </summary>
	GameCellController[] itsNeighbor;

	/// <summary>
	/// Best path to this cell from the last search: the start id, then each turn cell, then this
	/// cell, with unused slots set to -1.
	/// </summary>
	int[] itsPathWork = new int[4];
	/// <summary>
	/// Number of straight segments in the best path; 9 means not reached and 0 marks the search
	/// origin.
	/// </summary>
	int   itsPathLevel = 9;
	/// <summary>
	/// Cells walked along the best path; 99 means not reached, and it breaks ties between paths
	/// with the same segment count.
	/// </summary>
	int   itsPathDistance = 99;

	int   itsId;
	int   itsValue = -1;
	/// <summary>
	/// Phases below PRESENT count as empty and let paths pass through; PRESENT and above are
	/// visible and block paths.
	/// </summary>
	enumCellPhase itsCellPhase;

	/// <summary>
	/// セルの状態を表す列挙
	/// </summary>
	enum enumCellPhase
	{
		/// <summary>
		/// The numeric order matters, because comparisons elsewhere use 2 for PRESENT and 3 for
		/// SELECT.
		/// </summary>
		INIT, ABSENT, PRESENT, SELECT, TARGET, HIT, OUT, BLOCK,
	}

	/// <summary>
	/// One slot per board id; every slot must be filled through Setup before ResetPathWorkAll runs.
	/// </summary>
	static GameCellController[] itsInstance = new GameCellController[196];
	static Sprite[] itsFaceSprites;

	/// <summary>
	/// 外部入力に応答するハンドラーを設定する
	/// </summary>
	static Action<int> itsClickSignal;
	static readonly Color itsBaseColorN = new Color(0.8f, 0.8f, 0.8f);
	static readonly Color itsBaseColorH = new Color(1.0f, 1.0f, 1.0f);

	//--------------------------------------------------

	//========== ゲーム開始時処理

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// The face starts empty and the display hidden, so a new cell stays ABSENT until
		// SetPresent(true).
		Transform  tf = transform.Find("CellDisp");

		//--------------------

		tf.Find("CellBase").GetComponent<SpriteRenderer>().sprite
				 = GameSpriteProvider.GetCell();
		itsBaseRenderer = tf.Find("CellBase").GetComponent<SpriteRenderer>();
		itsFaceRenderer = tf.Find("CellFace").GetComponent<SpriteRenderer>();
		itsFaceRenderer.sprite = null;

		//--------------------

		itsMouseReceiver = tf.GetComponent<MouseClickReceiver>();
		itsMouseReceiver.SetDelegate(MouseClicked);

		//--------------------

		itsDispObject = tf.gameObject;
		itsDispObject.SetActive(false);

		itsCellPhase = enumCellPhase.ABSENT;
	}

	//========== マウスクリック応答

	/// <summary>
	/// セルをクリックしたときの処理
	/// </summary>
	/// <param name="theButton">参照しない</param>
	void MouseClicked(int theButton)
	{
		// OUT, HIT and BLOCK cells swallow the click, so during a selection only the selected cell
		// and its matches reach the field.
		if ((itsCellPhase == enumCellPhase.PRESENT)
		 || (itsCellPhase == enumCellPhase.SELECT)
		 || (itsCellPhase == enumCellPhase.TARGET)) {
			itsClickSignal(itsId);
		}
	}

	//========== セルのパラメーターを設定

	/// <summary>
	/// 種類を設定し表示の顔画像を選択する
	/// </summary>
	/// <param name="theValue">0-35</param>
	public void SetValue(int theValue)
	{
		itsValue = theValue;
		// The value indexes the face sprite table directly, so it must be a valid index into it (0
		// to 35 as used).
		itsFaceRenderer.sprite = itsFaceSprites[itsValue];
	}

	/// <summary>
	/// ゲーム開始時にセルを配置する
	/// </summary>
	/// <param name="theValue">true=存在設定</param>
	public void SetPresent(bool theValue)
	{
		if (theValue) {
			//マウスでクリックを許可する
			itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.NORMAL);
			//セルの背景色を設定する
			itsBaseRenderer.color = itsBaseColorN;
			//表示を有効にする
			itsDispObject.SetActive(true);
			//状態遷移
			itsCellPhase = enumCellPhase.PRESENT;
		} else {
			//マウスでクリックを禁止する
			itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
			//表示を無効にする
			itsDispObject.SetActive(false);
			//状態遷移
			itsCellPhase = enumCellPhase.ABSENT;
		}
	}

	/// <summary>
	/// マウスカーソルが当たっているセルを強調表示にする
	/// </summary>
	public void SetSelect()
	{
		//セルの背景色を設定する
		itsBaseRenderer.color = itsBaseColorH;
		//マウスクリックを許可する
		itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.NORMAL);
		//状態遷移
		itsCellPhase = enumCellPhase.SELECT;
	}

	/// <summary>
	/// セルに繋がっているセルを強調表示にする
	/// </summary>
	public void SetTarget()
	{
		//マウスクリックを許可する
		itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.NORMAL);
		//状態遷移
		itsCellPhase = enumCellPhase.TARGET;
	}

	/// <summary>
	/// クリック対象外にする
	/// </summary>
	public void SetOut()
	{
		// Only visible cells change; empty cells stay ABSENT so paths can still run through them.
		if (2 <= (int)itsCellPhase) {
			//マウスクリックを禁止する
			itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
			//状態遷移
			itsCellPhase = enumCellPhase.OUT;
		}
	}

	/// <summary>
	/// 消去対象として強調表示にする
	/// </summary>
	public void CellHit()
	{
		//セルの背景色を設定する
		itsBaseRenderer.color = itsBaseColorH;
		//マウスクリックを禁止する
		itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
		//状態遷移
		itsCellPhase = enumCellPhase.HIT;
	}

	/// <summary>
	/// セルが消えスタンバイ状態にする
	/// </summary>
	public void CellBlock()
	{
		// Empty cells are skipped; visible ones become BLOCK and stop taking clicks during the
		// removal effect.
		if (2 <= (int)itsCellPhase) {
			//マウスクリックを禁止する
			itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
			//状態遷移
			itsCellPhase = enumCellPhase.BLOCK;
		}
	}

	/// <summary>
	/// セルを消去する
	/// </summary>
	public void ClearCell()
	{
		// Returns SELECT, TARGET, HIT, OUT and BLOCK cells to PRESENT and leaves PRESENT and empty
		// cells as they are, so it can be applied to the whole board.
		if (3 <= (int)itsCellPhase) {
			//セルの背景色を設定する
			itsBaseRenderer.color = itsBaseColorN;
			//マウスでクリックを許可する
			itsMouseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.NORMAL);
			//状態遷移
			itsCellPhase = enumCellPhase.PRESENT;
		}
	}

	/// <summary>
	/// 対象セル(自分)の隣接セルを起点としてパス検索処理を実施する
	/// </summary>
	/// <returns>true=セルにつながるセルが存在する</returns>
	public bool SearchPath()
	{
		var  isFound = false;
		// Shared scratch path: slot 0 is this cell, and deeper recursion overwrites slots 1–3 with
		// turn cells as it explores.
		var  pathWork = new int[]{itsId, -1, -1, -1};

		if (2 <= (int)itsCellPhase) {
			ResetPathWorkAll();
			// Level 0 on the origin means no path can beat it, so a path that loops back to the
			// start is never recorded as a match.
			itsPathLevel = 0;
			itsPathDistance = 0;
			for (var direction=0 ; direction < 4 ; direction++) {
				// Each first step is level 1 (one straight segment) at distance 1.
				isFound |= itsNeighbor[direction].SearchPathSub(
					pathWork, direction, 1, 1, itsValue
				);
			}
		}
		return isFound;
	}

	/// <summary>
	/// 再帰呼出しで対象点から最短距離のパスを探索する
	/// </summary>
	/// <param name="thePathWork">経由点の作業領域</param>
	/// <param name="theDirection">進行方向</param>
	/// <param name="theLevel">曲がった回数</param>
	/// <param name="theDistance">総移動距離</param>
	/// <param name="theValue">探索条件</param>
	/// <returns>ルートが見つかったらtrue</returns>
	bool SearchPathSub(int[] thePathWork, int theDirection, int theLevel, int theDistance, int theValue)
	{
		var  isFound = false;

		// An empty cell lets the path pass, and the search goes on straight at the same level.
		if ((int)itsCellPhase < 2) {
			if (itsNeighbor[theDirection] != null) {
				isFound |= itsNeighbor[theDirection].SearchPathSub(
					thePathWork, theDirection, theLevel, theDistance + 1, theValue
				);
			}
			// Turns are allowed only from levels 1 and 2, so a path has at most three segments,
			// which is two turns; heading 0 (+14), right is 1 (+1) and left is 3 (-1).
			if (theLevel < 3) {
				var  directionR = (theDirection + 1) % 4;
				var  directionL = (theDirection + 3) % 4;
				// Records this cell as the turn point before either turn, so a hit further down
				// copies it into its own path.
				thePathWork[theLevel] = itsId;
				if (itsNeighbor[directionR] != null) {
					isFound |= itsNeighbor[directionR].SearchPathSub(
						thePathWork, directionR, theLevel + 1, theDistance + 1, theValue
					);
				}
				if (itsNeighbor[directionL] != null) {
					isFound |= itsNeighbor[directionL].SearchPathSub(
						thePathWork, directionL, theLevel + 1, theDistance + 1, theValue
					);
				}
			}
		} else if (theValue == itsValue) {
			// A visible cell with the same value ends the path, and a visible cell with another
			// value just ends this branch. A result replaces the stored one only with fewer
			// segments, or equal segments and fewer steps: level 2 at distance 5 beats level 3 at
			// distance 3.
			if ((theLevel < itsPathLevel)
			 || ((theLevel == itsPathLevel) && (theDistance < itsPathDistance))) {
				for (var i=0 ; i < 4 ; i++) {
					// Copies the start and turn slots up to this level, and the next step puts
					// this cell in the last of them; from 30 going to 32 and turning there, a hit
					// at 60 on level 2 stores {30, 32, 60, -1}.
					itsPathWork[i] = (i <= theLevel) ? thePathWork[i] : -1;
				}
				itsPathWork[theLevel] = itsId;
				itsPathLevel = theLevel;
				itsPathDistance = theDistance;
				isFound = true;
			}
		}
		return isFound;
	}

	/// <summary>
	/// 中継点となる全てのセルのパス検索用ワークデータを初期化する
	/// </summary>
	static void ResetPathWorkAll()
	{
		// Clears every board cell, not only the ones reached, so results from an earlier search
		// can't be taken for current ones.
		foreach (var target in itsInstance) {
			target.ResetPathWork();
		}
	}

	/// <summary>
	/// パス検索用ワークデータを初期化する
	/// </summary>
	void ResetPathWork()
	{
		Array.Fill(itsPathWork, -1);
		itsPathLevel = 9;
		itsPathDistance = 99;
	}

	/// <summary>
	/// 隣りがパスを渡すことができるセルである個数を返す
	/// </summary>
	/// <returns>0-4</returns>
	public int GetOpenLevel()
	{
		var  accumulate = 0;

		for (var direction=0 ; direction < 4 ; direction++) {
			// Counts empty neighbours; all four neighbour entries must be non-null, which holds
			// for cells inside the border ring.
			if (!itsNeighbor[direction].GetPresence()) accumulate++;
		}
		return accumulate;
	}

	/// <summary>
	/// 有効なセルならtrueを返す
	/// </summary>
	public bool GetPresence() => (2 <= (int)itsCellPhase);

	/// <summary>
	/// 参照メソッド群
	/// </summary>
	public int   RefValue() => itsValue;
	/// <summary>
	/// Returns the live array, so the next search changes what the caller holds.
	/// </summary>
	public int[] RefPathWork() => itsPathWork;
	public int   RefPathLevel() => itsPathLevel;
	public int   RefPathDistance() => itsPathDistance;

	/// <summary>
	/// セル自体の初期化を実施する
	/// </summary>
	public void Setup(int theId)
	{
		itsId = theId;
		// Registers this cell in the shared table under its id, which must be 0 to 195.
		itsInstance[itsId] = this;
	}

	/// <summary>
	/// 周囲のセルのインスタンスを登録する
	/// </summary>
	public void SetNeighbor(GameCellController[] theNeighbor)
	{
		itsNeighbor = theNeighbor;
	}

	/// <summary>
	/// クラス共通の初期化
	/// </summary>
	public static void SetupClass(Action<int> theClickSignal)
	{
		// Shared by every cell; the callback receives the id of the clicked cell.
		itsClickSignal = theClickSignal;
		itsFaceSprites = FaceSpriteProvider.GetFaceSprites();
	}

	/// <summary>
	/// 表示状態とセル状態の整合性を検証する
	/// </summary>
	public void VerifyCell()
	{
		// Prints a cell whose display disagrees with its phase: shown while INIT or ABSENT, or
		// hidden while PRESENT or above.
		if (itsDispObject.activeSelf) {
			if ((int)itsCellPhase <= 1) {
				print("Verify " + itsId + " ON " + itsCellPhase);
			}
		} else if (1 < (int)itsCellPhase) {
			print("Verify " + itsId + " OFF " + itsCellPhase);
		}
	}
}
