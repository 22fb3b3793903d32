/*
 * Runs the board: it builds a 14×14 grid of cells whose outer ring stays empty, so paths can run
 * around the 12×12 playing area, and it routes clicks through a phase machine of RUN, SELECT1 and
 * SELECT2. Choosing a cell runs its path search and marks the reachable matches; choosing a match
 * plays a removal coroutine, pushes the pair onto the undo table and tests for a clear or a dead
 * end. A new game either loads a saved 144-character layout or is built by taking out connectable
 * pairs in random order. itsBusyFlag and the two guard objects block input while a coroutine runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 盤面を管理するクラス
/// </summary>
public class GameFieldController : MonoBehaviour
{
	[SerializeField] GameObject    itsCellPrefab;
	[SerializeField] PathLineDisplay itsPathLine;
	[SerializeField] GameObject    itsFieldGuard;
	[SerializeField] GameObject    itsUiGuard;
	[SerializeField] MouseClickReceiver itsBaseReceiver;
	[SerializeField] UiButtonSwitcher   itsStartButton;
	[SerializeField] UiButtonSwitcher   itsUndoButton;
	[SerializeField] UiButtonSwitcher   itsUndoAllButton;
	[SerializeField] UiButtonSwitcher   itsRedoButton;
	[SerializeField] UiButtonSwitcher   itsRedoAllButton;
	[SerializeField] ResultAction  itsResultAction;

	/// <summary>
	/// Every board cell, indexed by id = y*14 + x.
	/// </summary>
	GameCellController[] itsGameCell    = new GameCellController[14*14];
	/// <summary>
	/// The 144 playable cells in row order; active index 0 is board id 15 (x 1, y 1).
	/// </summary>
	GameCellController[] itsActiveCell  = new GameCellController[12*12];
	/// <summary>
	/// Maps a board id to its active index, or to -1 for a border cell; id 29 maps to 12.
	/// </summary>
	int[]  itsActiveCellTable           = new int[14*14];

	enumFieldPhase itsFieldPhase;
	/// <summary>
	/// Board ids of the first and second chosen cells; -1 when none is chosen.
	/// </summary>
	int    itsSelectCell1 = -1;
	int    itsSelectCell2 = -1;
	int    itsDifficultyLevel = 1;
	/// <summary>
	/// Number of removed pairs now applied; the entries from here up to itsUndoLimit can be redone.
	/// </summary>
	int    itsUndoPoint;
	int    itsUndoLimit;
	bool   itsClearFlag;
	bool   itsBusyFlag;

	(int, int)[] itsUndoTable = new (int, int)[12*12/2];

	/// <summary>
	/// 72 entries, one for each pair that MakeNewGame deals.
	/// </summary>
	RandomOrder  itsRandomOrder = new RandomOrder(12*12/2);

	/// <summary>
	/// Exponent for each difficulty; higher values push pair choices toward distant cells.
	/// </summary>
	readonly float[] itsDifficultyTable = new float[]{1.0f, 4.0f, 7.0f};
	/// <summary>
	/// A cell value v is stored as the character at index v, so each value from 0 to 35 has one
	/// character.
	/// </summary>
	readonly string itsCodeData = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	/// <summary>
	/// PlayerPrefs key of the saved layout; the value "*" means there is no saved game.
	/// </summary>
	readonly string itsPrefsKey = "UserPrefs_SaveGame";

	char[] itsEncodeTable;
	Dictionary<char,int> itsDecodeTable;

	/// <summary>
	/// 盤面の状態を表す列挙
	/// </summary>
	enum enumFieldPhase
	{
		INIT, STANDBY, RUN, SELECT1, SELECT2,
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		//--------------------
		//背後画面マウスクリック

		itsBaseReceiver.SetDelegate(BaseClicked);

		//--------------------
		//盤面のセル作成

		MakeField();

		//--------------------
		//マウスホイールデルゲート登録

		GetComponent<MouseWheelInput>().SetDelegate(MouseWheel);

		//--------------------

		itsFieldPhase = enumFieldPhase.STANDBY;
	}

	//========================================

	/// <summary>
	/// 【テストコード】最初のセルだけ初期化する
	/// </summary>
	void Start()
	{
		// Gives five cells of one row fixed values and shows them; StartGameSequence clears and
		// refills every active cell, so this layout lasts only until a game starts.
		itsActiveCell[121].SetValue(17); itsActiveCell[122].SetValue(14); itsActiveCell[123].SetValue(21); itsActiveCell[124].SetValue(21); itsActiveCell[125].SetValue(24);
		itsActiveCell[121].SetPresent(true); itsActiveCell[122].SetPresent(true); itsActiveCell[123].SetPresent(true); itsActiveCell[124].SetPresent(true); itsActiveCell[125].SetPresent(true);
	}

	//==================================================

	/// <summary>
	/// 盤面のセルとなるインスタンスの初期化
	/// </summary>
	void MakeField()
	{
		Transform tf = transform;

		//--------------------
		//背景のパラメータ設定

		var  posv = new Vector3(0.0f, 0.0f, 0.0f);
		
		var  fieldBaseR = tf.Find("FieldBase").GetComponent<SpriteRenderer>();
		fieldBaseR.sprite = GameSpriteProvider.GetBase();
		// The base sprite covers the whole 14×14 grid at one unit per cell.
		fieldBaseR.size = new Vector2(14.0f, 14.0f);

		//--------------------
		//セルの初期化(一括)

		GameCellController.SetupClass(CellClicked);
		// Border ids keep -1; the last loop below fills in the interior.
		Array.Fill(itsActiveCellTable, -1);

		//--------------------
		//セルの初期化(個別)

		for (var posy=0 ; posy < 14 ; posy++) {
			posv.y = posy;
			for (var posx=0 ; posx < 14 ; posx++) {
				var  cellIndex = posy * 14 + posx;
				posv.x = posx;
				var  cellObject = Instantiate(itsCellPrefab, tf);
				// The name holds the row and column; row 3, column 5 gives GameCell_0305.
				cellObject.name = "GameCell_" + (posy * 100 + posx).ToString("D4");
				cellObject.transform.localPosition = posv;
				itsGameCell[cellIndex] = cellObject.GetComponent<GameCellController>();
				itsGameCell[cellIndex].Setup(cellIndex);
			}
		}

		//--------------------
		//隣接情報の初期化

		for (var posy=0 ; posy < 14 ; posy++) {
			for (var posx=0 ; posx < 14 ; posx++) {
				var  cellIndex = posy * 14 + posx;
				var  nextCell = new GameCellController[4];
				// The neighbour order matches the cell's direction indices; cells on the outer
				// ring get null on their outward side, which ends a path branch there.
				nextCell[0] = (posy < 13) ? itsGameCell[cellIndex+14] : null;
				nextCell[1] = (posx < 13) ? itsGameCell[cellIndex+ 1] : null;
				nextCell[2] = (0 < posy) ? itsGameCell[cellIndex-14] : null;
				nextCell[3] = (0 < posx) ? itsGameCell[cellIndex- 1] : null;
				itsGameCell[cellIndex].SetNeighbor(nextCell);
			}
		}

		//--------------------
		//通常セルの作成と管理配列への挿入

		for (var posy=0 ; posy < 12 ; posy++) {
			var  fieldY = posy + 1;
			for (var posx=0 ; posx < 12 ; posx++) {
				var  fieldX = posx + 1;
				var  cellIndex = posy * 12 + posx;
				// The interior is offset by one on each axis, so the ring of border cells stays
				// empty and routes can go around the playing area.
				var  fieldIndex = fieldY * 14 + fieldX;
				itsActiveCell[cellIndex] = itsGameCell[fieldIndex];
				itsActiveCellTable[fieldIndex] = cellIndex;
			}
		}
	}

	//==================================================
	//    外部からの操作要求
	//==================================================

	/// <summary>
	/// SceneGameが[Open]（操作可能）になったと通知する
	/// </summary>
	public void OpenField()
	{
		itsStartButton.SetInteractable(true);
		// StartGame resumes a saved layout when there is one.
		StartGame();
	}

	/// <summary>
	/// SceneGameが[Close]になったと通知する
	/// </summary>
	public void CloseField()
	{
		itsStartButton.SetInteractable(false);
		// Saves before the board is cleared; a cleared game writes "*" instead of a layout.
		SaveGame();
		CleanGame();
	}

	/// <summary>
	/// ゲームをロードしセル配置する
	/// </summary>
	/// <returns>true=ロード成功</returns>
	bool LoadGame()
	{
		var  isSuccess = false;

		// A missing key returns "*", which fails the 144-length check.
		var  in_param = PlayerPrefs.GetString(itsPrefsKey, "*");
		if (in_param.Length == 144) {
			var  char_param = in_param.ToArray();

			var  decode = new int[144];
			var  statist = new int[36];
			var  result = true;

			if (itsDecodeTable == null)
				MakeCodeTable();

			Array.Fill(statist, 0);
			for (var index=0 ; index < 144 ; index++) {
				try {
					// A character that isn't in the table throws KeyNotFoundException and becomes
					// -1, which isn't counted, so the layout is rejected.
					decode[index] = itsDecodeTable[char_param[index]];
				} catch (Exception) {
					decode[index] = -1;
				}
				if ((0 <= decode[index]) && (decode[index] < 36)) {
					statist[decode[index]]++;
				}
			}
			// Accepts only a layout in which each of the 36 values appears exactly four times;
			// anything else falls back to a new game.
			for (var num=0 ; num < 36 ; num++) {
				if (statist[num] != 4) {
					result = false;
					break;
				}
			}

			if (result) {
				isSuccess = true;
				for (var st_index=0 ; st_index < 144 ; st_index++) {
					itsActiveCell[st_index].SetValue(decode[st_index]);
					itsActiveCell[st_index].SetPresent(true);
				}
			}
		}
		// The stored game is removed on every load attempt, so it can be resumed at most once.
		PlayerPrefs.SetString(itsPrefsKey, "*");

		return isSuccess;
	}

	/// <summary>
	/// ゲームをセーブする
	/// </summary>
	void SaveGame()
	{
		string  out_param;

		if (itsClearFlag) {
			out_param = "*";
		} else {
			var  char_param = new char[144];

			if (itsEncodeTable == null)
				MakeCodeTable();

			for (var i=0 ; i < 144 ; i++) {
				// Removed cells keep their value, so the string is the full layout as dealt, and
				// loading it shows all 144 cells again.
				char_param[i] = itsEncodeTable[itsActiveCell[i].RefValue()];
			}
			out_param = new string(char_param);
		}
		PlayerPrefs.SetString(itsPrefsKey, out_param);
	}

	/// <summary>
	/// SaveGame用のエンコードテーブルを初期化する
	/// </summary>
	void MakeCodeTable()
	{
		itsEncodeTable = itsCodeData.ToArray();
		itsDecodeTable = new Dictionary<char,int>();
		for (var i=0 ; i < 36 ; i++) {
			itsDecodeTable[itsEncodeTable[i]] = i;
		}
	}

	//==========

	/// <summary>
	/// [Start]ボタンのハンドラ
	/// </summary>
	public void CommangStart()
	{
		// Ignored while a coroutine holds the board.
		if (!itsBusyFlag)
			StartGame();
	}

	/// <summary>
	/// 新規ゲームを開始する。ゲーム継続時はこのメソッドを呼び出さない
	/// </summary>
	void StartGame()
	{
		itsFieldGuard.SetActive(true);
		itsUiGuard.SetActive(true);
		itsBusyFlag = true;

		itsUndoButton.SetInteractable(false);
		itsUndoAllButton.SetInteractable(false);
		itsRedoButton.SetInteractable(false);
		itsRedoAllButton.SetInteractable(false);

		// The guards stay up until StartGameSequence finishes, and the undo and redo buttons start
		// disabled.
		StartCoroutine(StartGameSequence());
	}

	/// <summary>
	/// 今回のゲームを新規に開始する
	/// </summary>
	IEnumerator StartGameSequence()
	{
		// Cleared first, so a save during this game writes the layout again.
		itsClearFlag = false;

		//--------------------
		//盤面に存在するセルを消去する

		CleanupCells();

		//--------------------
		//少し待つ

		yield return new WaitForSeconds(0.2f);

		//--------------------
		//開始ＳＥを再生

		AudioClipPlayer.PlayStart();

		//--------------------
		//前回中断ゲームの継続をロードする

		if (!LoadGame()) {
			//--------------------
			//新規にゲームを開始する
			MakeNewGame();
		}

		//--------------------
		//やり直し管理バッファの初期化

		itsUndoPoint = 0;
		// Empties both the undo and the redo history for the new layout.
		itsUndoLimit = 0;

		//--------------------
		//状態設定

		itsFieldPhase = enumFieldPhase.RUN;

		//--------------------
		//ゲーム開始に伴い下敷き遮断とＵＩ遮断を解除する

		itsFieldGuard.SetActive(false);
		itsUiGuard.SetActive(false);
		itsBusyFlag = false;
	}

	/// <summary>
	/// 盤面に存在するセルを消去する
	/// </summary>
	void CleanupCells()
	{
		foreach (var foundCell in itsActiveCell) {
			// ClearCell drops any highlight first, then SetPresent(false) hides the cell and makes
			// it ABSENT.
			foundCell.ClearCell();
			foundCell.SetPresent(false);
		}
	}

	/// <summary>
	/// 新規にゲームを開始するためにセルを初期配置する
	/// </summary>
	void MakeNewGame()
	{
		// With the default level 1 the exponent is 4.0.
		var  tailLevel = itsDifficultyTable[itsDifficultyLevel];
		var  foundSet = new int[144];

		//--------------------
		//ゲーム領域の整理

		foreach (var cell in itsActiveCell) {
			cell.SetValue(0);	//最終的には0-35が埋まるため不要
			cell.SetPresent(true);
		}

		//--------------------

		itsRandomOrder.ShuffleOrder();

		// Every cell holds value 0 during dealing, so SearchPath from the chosen cell treats every
		// reachable visible cell as a match. Each pass takes out two cells, so 72 passes empty all
		// 144.
		for (var pairCounter=0 ; pairCounter < 36*2 ; pairCounter++) {

			//--------------------
			//存在するセルの探索

			int  knobCount = 0;
			for (var cellIndex=0 ; cellIndex < 144 ; cellIndex++) {
				// Candidates are visible cells with at least one empty neighbour, so a path can
				// leave them.
				if (itsActiveCell[cellIndex].GetPresence() && (0 < itsActiveCell[cellIndex].GetOpenLevel())) {
					foundSet[knobCount] = cellIndex;
					knobCount++;
				}
			}

			//--------------------

			var  knob = foundSet[UnityEngine.Random.Range(0, knobCount)];
			itsActiveCell[knob].SearchPath();
			(int, int)[]  partList = new (int, int)[144];
			// Unused slots sort last because of distance 999; with no match, slot 0 still holds
			// cell 0 as its first item.
			Array.Fill(partList, (0, 999));

			int  partCount = 0;
			for (var bindex=0 ; bindex < knobCount ; bindex++) {
				// Matches are the other candidates that the search reached, with a level below 9.
				if ((foundSet[bindex] != knob) && (itsActiveCell[foundSet[bindex]].RefPathLevel() < 9)) {
					partList[partCount].Item1 = foundSet[bindex];
					partList[partCount].Item2 = itsActiveCell[foundSet[bindex]].RefPathDistance();
					partCount++;
				}
			}
			//partListはItem2で昇順ソートする
			int  bind;
			if (1 < partCount) {
				Array.Sort(partList, (x, y) => x.Item2.CompareTo(y.Item2));
				// Picks a rank in the distance order. For most r, r^tailLevel is near 0 when the
				// exponent is large, so the index lands near the far end. With 10 matches,
				// exponent 4 and r = 0.5: 0.99 − 0.0625·0.98 ≈ 0.929, which gives index 9; r = 1
				// gives index 0.
				bind = partList[Mathf.FloorToInt(partCount * (0.99f - Mathf.Pow(UnityEngine.Random.value, tailLevel) * 0.98f))].Item1;
			} else {
				bind = partList[0].Item1;
			}

			// Both cells get the same value from 0 to 35 out of the shuffled order, and both are
			// hidden so later passes can route through them.
			itsActiveCell[knob].SetValue(itsRandomOrder[pairCounter] % 36);
			itsActiveCell[knob].SetPresent(false);
			itsActiveCell[bind].SetValue(itsRandomOrder[pairCounter] % 36);
			itsActiveCell[bind].SetPresent(false);
		}

		//--------------------
		//ゲーム領域の整理

		foreach (var cell in itsActiveCell) {
			// All 144 cells are shown again with their final values.
			cell.SetPresent(true);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void CleanGame()
	{
		// The guards block input while the board sits empty after closing.
		itsFieldGuard.SetActive(true);
		itsUiGuard.SetActive(true);

		CleanupCells();
	}

	//==========

	/// <summary>
	/// ゲーム盤面のセル達がクリックされた時のハンドラ
	/// </summary>
	/// <param name="theId">クリックされたセル</param>
	void CellClicked(int theId)
	{
		// theId is a board id, and tableIndex is the active index of the same cell.
		var  tableIndex = itsActiveCellTable[theId];

		switch (itsFieldPhase) {
		case enumFieldPhase.RUN:
			AudioClipPlayer.PlayCell();
			//RUN -> SELECT1
			//クリックされたセルが選択中を示すように表示を強調する
			itsGameCell[theId].SetSelect();
			//入力状態を記録する
			itsSelectCell1 = theId;
			//クリック操作で選択したセルにつながるセル達に誘導表示を施す
			if (itsGameCell[theId].SearchPath()) {
				// Cells that the search reached with the same value become TARGET and stay
				// clickable; all others go OUT and ignore clicks.
				for (var i=0 ; i < 144 ; i++) {
					if (i != tableIndex) {
						if (itsActiveCell[i].RefPathLevel() < 9) {
							itsActiveCell[i].SetTarget();
						} else {
							itsActiveCell[i].SetOut();
						}
					}
				}
			} else {
				// With no match every other cell is OUT, so only the selected cell or the
				// background can cancel.
				for (var i=0 ; i < 144 ; i++) {
					if (i != tableIndex) {
						itsActiveCell[i].SetOut();
					}
				}
			}
			//背景画面クリックを有効にする
			itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.NORMAL);
			// From here a background click cancels through BaseClicked.
			itsFieldPhase = enumFieldPhase.SELECT1;
			break;

		case enumFieldPhase.SELECT1:
			// Clicking the selected cell again cancels; any other cell that gets here is a TARGET,
			// since OUT cells forward no clicks.
			if (theId == itsSelectCell1) {
				//SELECT1 -> RUN
				//1つ目として選択したセルの強調表示を解除する
				foreach (var ccell in itsActiveCell) { ccell.ClearCell(); }
				foreach (var ccell in itsGameCell) { ccell.VerifyCell(); }
				//選択セルの情報をクリアする
				itsSelectCell1 = -1;
				//背景画面クリックを無効にする
				itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
				//ゲームモードに遷移する
				itsFieldPhase = enumFieldPhase.RUN;
			} else {
				//SELECT1 -> SELECT2
				AudioClipPlayer.PlayCell();
				//2回目に選択したセル情報を記録する
				itsSelectCell2 = theId;
				//見えないブロックとして2つのセルを隠す
				for (var i=0 ; i < 144 ; i++) {
					// The chosen pair becomes HIT and every other visible cell becomes BLOCK, so
					// none of them take clicks during the effect.
					if ((i == itsActiveCellTable[itsSelectCell1])
					 || (i == itsActiveCellTable[itsSelectCell2])) {
						itsActiveCell[i].CellHit();
					} else {
						itsActiveCell[i].CellBlock();
					}
				}
				//背景画面をクリックしても反応しないようにする
				itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
				//セル消去の演出開始に伴いセル操作を封印する
				itsFieldPhase = enumFieldPhase.SELECT2;
				itsFieldGuard.SetActive(true);
				itsUiGuard.SetActive(true);
				itsBusyFlag = true;
				//セルが消える演出を行う
				StartCoroutine(CellHitSequence());
			}
			break;
		}
	}

	/// <summary>
	/// 2つのセルが消える演出を実施する
	/// </summary>
	IEnumerator CellHitSequence()
	{
		//--------------------
		//パスを破線表示する

		yield return null;
		// Reads the path that the first cell's search stored in the second cell; this must run
		// before ResultTest, whose searches overwrite it.
		itsPathLine.ShowPath(itsGameCell[itsSelectCell2].RefPathWork());

		//--------------------
		//少し待ってから演出を行う

		yield return new WaitForSeconds(0.2f);

		//--------------------
		//パス表示を消す

		AudioClipPlayer.PlayRemove();
		itsPathLine.HidePath();

		//--------------------
		//セルを消去する

		itsGameCell[itsSelectCell1].SetPresent(false);
		itsGameCell[itsSelectCell2].SetPresent(false);

		// Pushes the pair and drops any redo history beyond it.
		itsUndoTable[itsUndoPoint] = (itsSelectCell1, itsSelectCell2) ;
		itsUndoPoint++;
		itsUndoLimit = itsUndoPoint;

		itsSelectCell1 = -1;
		itsSelectCell1 = -2;
		foreach (GameCellController ccell in itsGameCell) { ccell.VerifyCell(); }
		// Returns the BLOCK cells to PRESENT so that ResultTest sees them as visible.
		foreach (GameCellController ccell in itsActiveCell) { ccell.ClearCell(); }
		foreach (GameCellController ccell in itsGameCell) { ccell.VerifyCell(); }
		yield return null;
		// Waits for the clear or dead-end check before the board is released.
		yield return ResultTest(0.4f);

		itsUndoButton.SetInteractable(true);
		itsUndoAllButton.SetInteractable(true);
		itsRedoButton.SetInteractable(false);
		itsRedoAllButton.SetInteractable(false);

		//--------------------
		//セル消去の演出を終了する

		itsFieldPhase = enumFieldPhase.RUN;
		itsFieldGuard.SetActive(false);
		itsUiGuard.SetActive(false);
		itsBusyFlag = false;
	}

	/// <summary>
	/// 残りのセルに操作余地がないかを見る
	/// </summary>
	IEnumerator ResultTest(float theDelayTime)
	{
		var  remainAccm = 0;
		var  successAccm = 0;

		// Walks all 196 ids; border cells are never visible, so only the active ones are counted.
		for (var cellIndex=0 ; cellIndex < 14*14 ; cellIndex++) {
			if (itsGameCell[cellIndex].GetPresence()) {
				remainAccm++;
				if (itsGameCell[cellIndex].SearchPath()) {
					successAccm++;
				}
			}
		}

		// A result appears only when no visible cell has a match: with none left it is a clear,
		// and otherwise no moves remain. itsClearFlag makes the next save write "*".
		if (successAccm == 0) {
			yield return new WaitForSeconds(theDelayTime);
			if (remainAccm == 0) {
				itsClearFlag = true;
				itsResultAction.ShowResult(true);
			} else {
				itsResultAction.ShowResult(false);
			}
		}
	}

	/// <summary>
	/// 背後の画面をクリックした時の処理
	/// </summary>
	/// <param name="theButton">参照しない</param>
	void BaseClicked(int theButton)
	{
		// Same cancel as clicking the selected cell again.
		if (!itsBusyFlag && (itsFieldPhase == enumFieldPhase.SELECT1)) {
			//SELECT1 -> RUN
			//1つ目として選択したセルの強調表示を解除する
			foreach (var ccell in itsActiveCell) { ccell.ClearCell(); }
			foreach (var ccell in itsGameCell) { ccell.VerifyCell(); }
			//選択セルの情報をクリアする
			itsSelectCell1 = -1;
			//背景画面クリックを無効にする
			itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
			//ゲームモードに遷移する
			itsFieldPhase = enumFieldPhase.RUN;
		}
	}

	//==========

	/// <summary>
	/// マウスホイールの上下回転による発火に応じた処理を行う
	/// </summary>
	/// <param name="theValue">(+)=上回転 (-)下回転</param>
	void MouseWheel(float theValue)
	{
		if (!itsBusyFlag) {
			// Wheel up redoes and wheel down undoes; at either end of the history a stop sound
			// plays instead.
			if (0 < theValue) {	//redo
				if (itsUndoPoint < itsUndoLimit) {
					CommandRedo();
				} else {
					AudioClipPlayer.PlayStop();
				}
			} else {	//undo
				if (0 < itsUndoPoint) {
					CommandUndo();
				} else {
					AudioClipPlayer.PlayStop();
				}
			}
		}
	}

	//==========

	public void CommandUndo()
	{
		if (!itsBusyFlag && (0 < itsUndoPoint)) {
			if ((itsFieldPhase == enumFieldPhase.RUN)
			 || (itsFieldPhase == enumFieldPhase.SELECT1)) {
				AudioClipPlayer.PlayUndo();

				// Any pending selection is cancelled first, so restored cells don't mix with
				// TARGET or OUT marks.
				if (itsFieldPhase == enumFieldPhase.SELECT1) {
					foreach (var ccell in itsActiveCell) { ccell.ClearCell(); }
					itsSelectCell1 = -1;
					//背景画面クリックを無効にする
					itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
					//ゲームモードに遷移する
					itsFieldPhase = enumFieldPhase.RUN;
				}

				// Steps back one pair and shows both cells again; itsUndoLimit stays, so the pair
				// can be redone.
				itsUndoPoint--;
				itsGameCell[itsUndoTable[itsUndoPoint].Item1].SetPresent(true);
				itsGameCell[itsUndoTable[itsUndoPoint].Item2].SetPresent(true);
				if (itsUndoPoint < 1) {
					itsUndoButton.SetInteractable(false);
					itsUndoAllButton.SetInteractable(false);
				}
				itsRedoButton.SetInteractable(true);
				itsRedoAllButton.SetInteractable(true);
			}
		}
	}

	public void CommandUndoAll()
	{
		if (!itsBusyFlag && (0 < itsUndoPoint)) {
			if ((itsFieldPhase == enumFieldPhase.RUN)
			 || (itsFieldPhase == enumFieldPhase.SELECT1)) {

				if (itsFieldPhase == enumFieldPhase.SELECT1) {
					foreach (var ccell in itsActiveCell) { ccell.ClearCell(); }
					itsSelectCell1 = -1;
					//背景画面クリックを無効にする
					itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
					//ゲームモードに遷移する
					itsFieldPhase = enumFieldPhase.RUN;
				}

				itsFieldGuard.SetActive(true);
				itsUiGuard.SetActive(true);
				itsBusyFlag = true;
				StartCoroutine(UndoAllSequence());
			}
		}
	}

	IEnumerator UndoAllSequence()
	{
		// Restores one pair every 0.14 s until the history is empty, with the guards up the whole
		// time.
		while (0 < itsUndoPoint) {
			yield return new WaitForSeconds(0.14f);
			AudioClipPlayer.PlayUndo();
			itsUndoPoint--;
			itsGameCell[itsUndoTable[itsUndoPoint].Item1].SetPresent(true);
			itsGameCell[itsUndoTable[itsUndoPoint].Item2].SetPresent(true);
		}

		itsUndoButton.SetInteractable(false);
		itsUndoAllButton.SetInteractable(false);
		itsRedoButton.SetInteractable(true);
		itsRedoAllButton.SetInteractable(true);

		itsFieldGuard.SetActive(false);
		itsUiGuard.SetActive(false);
		itsBusyFlag = false;
	}


	public void CommandRedo()
	{
		if (!itsBusyFlag && (itsUndoPoint < itsUndoLimit)) {
			if ((itsFieldPhase == enumFieldPhase.RUN)
			 || (itsFieldPhase == enumFieldPhase.SELECT1)) {
				AudioClipPlayer.PlayRedo();

				if (itsFieldPhase == enumFieldPhase.SELECT1) {
					foreach (var ccell in itsActiveCell) { ccell.ClearCell(); }
					itsSelectCell1 = -1;
					//背景画面クリックを無効にする
					itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
					//ゲームモードに遷移する
					itsFieldPhase = enumFieldPhase.RUN;
				}

				// Replays the pair at itsUndoPoint, which is the first one that was undone.
				itsGameCell[itsUndoTable[itsUndoPoint].Item1].SetPresent(false);
				itsGameCell[itsUndoTable[itsUndoPoint].Item2].SetPresent(false);
				itsUndoPoint++;
				if (itsUndoLimit <= itsUndoPoint) {
					itsRedoButton.SetInteractable(false);
					itsRedoAllButton.SetInteractable(false);
				}
				itsUndoButton.SetInteractable(true);
				itsUndoAllButton.SetInteractable(true);
				// A redo can leave no moves or an empty board, so the result check runs again.
				StartCoroutine(ResultTest(0.1f));
			}
		}
	}

	public void CommandRedoAll()
	{
		if (!itsBusyFlag && (itsUndoPoint < itsUndoLimit)) {
			if ((itsFieldPhase == enumFieldPhase.RUN)
			 || (itsFieldPhase == enumFieldPhase.SELECT1)) {

				if (itsFieldPhase == enumFieldPhase.SELECT1) {
					foreach (var ccell in itsActiveCell) { ccell.ClearCell(); }
					itsSelectCell1 = -1;
					//背景画面クリックを無効にする
					itsBaseReceiver.SetTargetType(MouseClickReceiver.enumTargetType.IGNORE);
					//ゲームモードに遷移する
					itsFieldPhase = enumFieldPhase.RUN;
				}

				itsFieldGuard.SetActive(true);
				itsUiGuard.SetActive(true);
				itsBusyFlag = true;
				StartCoroutine(RedoAllSequence());
			}
		}
	}

	IEnumerator RedoAllSequence()
	{
		while (itsUndoPoint < itsUndoLimit) {
			yield return new WaitForSeconds(0.14f);
			AudioClipPlayer.PlayRedo();
			itsGameCell[itsUndoTable[itsUndoPoint].Item1].SetPresent(false);
			itsGameCell[itsUndoTable[itsUndoPoint].Item2].SetPresent(false);
			itsUndoPoint++;
		}

		// Checks the result once, after all the pairs have been taken out.
		yield return ResultTest(0.2f);
		itsRedoButton.SetInteractable(false);
		itsRedoAllButton.SetInteractable(false);
		itsUndoButton.SetInteractable(true);
		itsUndoAllButton.SetInteractable(true);

		itsFieldGuard.SetActive(false);
		itsUiGuard.SetActive(false);
		itsBusyFlag = false;
	}
}
