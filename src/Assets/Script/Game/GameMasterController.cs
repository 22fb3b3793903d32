/*
 * Drives the game screen's opening and quit. While the fade-in runs it plays the opening sound,
 * and afterwards it enables input and opens the board. Quitting disables input, closes the board
 * (which saves it), fades out, and then exits the application, or only prints a message in the
 * editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// ゲーム画面全体を管理するクラス
/// </summary>
public class GameMasterController : MonoBehaviour
{
	[SerializeField] GameFieldController itsGameField;
	[SerializeField] UiButtonSwitcher    itsQuitButton;
	[SerializeField] UiButtonSwitcher    itsHelpButton;
	[SerializeField] UiButtonSwitcher    itsAudioButton;
	[SerializeField] UiButtonSwitcher    itsWinSizeButton;

	//--------------------------------------------------
	//    初期化処理
	//--------------------------------------------------

	void Awake()
	{
		// Passes the opening sound and the opening coroutine to the fader, along with a 0.5 s
		// time.
		GlobalFader.SetStartAction(0.5f, OpeningStart, () => StartCoroutine(OpeningSequence()));
	}

	void OpeningStart()
	{
		AudioClipPlayer.PlayOpening();
	}

	IEnumerator OpeningSequence()
	{
		//フェードアウトに併せ0.5秒間の待機
		yield return new WaitForSeconds(0.5f);

		//--------------------

		//全てのボタン操作を許可する
		GetComponent<MouseClickDispatcher>().SetActive(true);
		itsQuitButton.SetInteractable(true);
		itsHelpButton.SetInteractable(true);
		itsAudioButton.SetInteractable(true);
		itsWinSizeButton.SetInteractable(true);

		//--------------------

		itsGameField.OpenField();
	}

	//--------------------------------------------------
	//    終了時処理
	//--------------------------------------------------

	/// <summary>
	/// 画面終了ボタンを押した時の処理
	/// </summary>
	public void CommandQuit()
	{
		//ボタン操作を全て禁止する
		GetComponent<MouseClickDispatcher>().SetActive(false);
		itsQuitButton.SetInteractable(false);
		itsHelpButton.SetInteractable(false);
		itsAudioButton.SetInteractable(false);
		itsWinSizeButton.SetInteractable(false);

		StartCoroutine(QuitSequence1());
	}

	IEnumerator QuitSequence1()
	{
		//画面終了ボタン押下操作に応答する演出
		yield return new WaitForSeconds(0.1f);

		// CloseField saves the layout and then clears the board, so it runs before the fade and
		// the quit.
		itsGameField.CloseField();
		yield return new WaitForSeconds(0.2f);

		GlobalFader.FadeOut(0.5f, () => StartCoroutine(QuitSequence2()));
	}

	IEnumerator QuitSequence2()
	{
		//--------------------

		yield return new WaitForSeconds(0.2f);

		// Application.Quit has no effect in the editor, so only a message is printed there.
		if (Application.isEditor) {
			print("QUIT");
		} else {
			Application.Quit();
		}
	}
}
