// Each job of the game, played through the console example's own scene and commands; then the path rules.
// The scripts keep static state, so all tests stand in one class and run one after another.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : IDisposable
{
  /// <summary>
  /// The 36 characters a board string uses, one per face; DeadBoard picks from them by face number.
  /// </summary>
  private const string Codes = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

  /// <summary>
  /// Each test gets its own prefs file, because xUnit builds a new instance per test and then calls
  /// Dispose to delete it.
  /// </summary>
  private readonly string itsPrefsPath = Path.GetTempFileName();

  public void Dispose()
  {
    File.Delete(itsPrefsPath);
  }

  private GameHost Start(string theSave = null)
  {
    // With no save the file keeps whatever it holds, so a second Start in one test reads what an
    // earlier quit wrote; a save given here overwrites the whole file and drops other prefs.
    if (theSave != null) {
      File.WriteAllText(itsPrefsPath, "UserPrefs_SaveGame=" + theSave + "\n");
    }
    return new GameHost(itsPrefsPath);
  }

  /// <summary>
  /// A full board in which no two equal faces can be joined: face (x, y) = (12(y-1) + (x-1) + (y-1)/3) % 36.
  /// </summary>
  private static string DeadBoard() => new string(Enumerable.Range(0, 144).Select(i => Codes[(i + i / 36) % 36]).ToArray());

  private static string Line(string theScreen, string theLabel)
  {
    // Returns the text after "label: " on the first matching screen line, or null when the screen
    // has no such line; tests use null to show that a panel or the buttons are gone.
    return theScreen.Split('\n').FirstOrDefault(theLine => theLine.StartsWith(theLabel + ": "))?.Substring(theLabel.Length + 2);
  }

  /// <summary>
  /// The board as shown, in the save's order (from the bottom row up).
  /// </summary>
  private static string Board(string theScreen)
  {
    string[] theLines = theScreen.Split('\n');
    // The board rows follow the column header, with the top row (y = 12) first.
    int theTop = Array.FindIndex(theLines, theLine => theLine.StartsWith("   1 2 3")) + 1;
    // After a three-character prefix, each face is followed by one marker column, so the even
    // positions are faces; reversing the rows makes index (y-1)*12 + (x-1), the same as the save
    // and the Cell loops.
    return string.Concat(theLines.Skip(theTop).Take(12).Reverse().Select(theLine => string.Concat(theLine.Substring(3).Where((theChar, i) => i % 2 == 0))));
  }

  private static bool IsMarked(string theScreen, int theX, int theY)
  {
    string[] theLines = theScreen.Split('\n');
    int theTop = Array.FindIndex(theLines, theLine => theLine.StartsWith("   1 2 3")) + 1;
    // Row y sits 12 - y lines below the header, and column 3 + 2x - 1 is the marker just after
    // face x; for x = 6, the face is at 13 and the marker at 14.
    return theLines[theTop + 12 - theY][3 + theX * 2 - 1] == '*';
  }

  /// <summary>
  /// Makes (theX2, theY2) the same face as (theX1, theY1).
  /// </summary>
  private static void MakePair(GameHost theHost, int theX1, int theY1, int theX2, int theY2)
  {
    // Copying the face onto a neighbour gives the dead board one pair that can be joined at once.
    theHost.Cell(theX2, theY2).SetValue(theHost.Cell(theX1, theY1).RefValue());
  }

  [Fact]
  public void OpeningDressesTheUiFadesInAndBeginsAGame()
  {
    GameHost theHost = Start();
    Assert.Equal("Opening Start", Line(theHost.Opening, "sounds"));
    Assert.Equal("QuitButton HelpButton StartButton AudioButton WinSizeButton", Line(theHost.Opening, "buttons"));
    Assert.Equal("Ver. 1.0", Line(theHost.Opening, "version"));
    Assert.NotNull(theHost.Find("TitleImage").GetComponent<Image>().sprite);
    Assert.NotNull(theHost.Find("UndoButton").GetComponent<Button>().spriteState.disabledSprite);
    Assert.Equal(0f, theHost.Find("Fader").GetComponent<Image>().color.a);
    // A board with no '.' is full: no cell has been removed.
    Assert.DoesNotContain('.', Board(theHost.Opening));
  }

  [Fact]
  public void StartButtonDealsEachFaceFourTimesWithAPairToRemove()
  {
    // The dead save is loaded first, so the board that differs afterwards can only come from the
    // deal.
    GameHost theHost = Start(DeadBoard());
    string theScreen = theHost.Execute("press StartButton");
    Assert.Equal("Start", Line(theScreen, "sounds"));
    Assert.NotEqual(DeadBoard(), Board(theScreen));
    // 36 groups of exactly four cover all 144 cells.
    Assert.Equal(Enumerable.Repeat(4, 36), Board(theScreen).GroupBy(theCode => theCode).Select(theGroup => theGroup.Count()));
    // At least one cell's SearchPath must report true, so the deal always leaves a move; i maps to
    // x = i%12+1 and y = i/12+1, the save's order.
    Assert.Contains(Enumerable.Range(0, 144), i => theHost.Cell(i % 12 + 1, i / 12 + 1).SearchPath());
  }

  [Fact]
  public void ClicksSelectCancelAndRemoveAPair()
  {
    GameHost theHost = Start(DeadBoard());
    MakePair(theHost, 6, 6, 7, 6);

    string theScreen = theHost.Execute("click 6 6");
    Assert.Equal("Cell", Line(theScreen, "sounds"));
    Assert.True(IsMarked(theScreen, 6, 6));
    // A second click on the selected cell cancels the selection.
    Assert.False(IsMarked(theHost.Execute("click 6 6"), 6, 6));

    theHost.Execute("click 6 6");
    // A click outside the 1..12 board also cancels.
    Assert.False(IsMarked(theHost.Execute("click 0 0"), 6, 6));

    theHost.Execute("click 6 6");
    theScreen = theHost.Execute("click 1 1");
    // A different face cancels the first choice and leaves the new cell unmarked as well.
    Assert.False(IsMarked(theScreen, 6, 6));
    Assert.False(IsMarked(theScreen, 1, 1));

    theHost.Execute("click 6 6");
    theScreen = theHost.Execute("click 7 6");
    Assert.StartsWith("Cell Remove", Line(theScreen, "sounds"));
    Assert.Equal("(6,6) (7,6)", Line(theScreen, "path"));
    // Index 5*12+5 = 65 is (6,6) and 66 is (7,6), so both cells of the pair are now empty.
    Assert.Equal("..", Board(theScreen).Substring(5 * 12 + 5, 2));
  }

  [Fact]
  public void LastPairShowsClearAndEmptiesTheSaveElseDeadEnd()
  {
    GameHost theHost = Start(DeadBoard());
    MakePair(theHost, 6, 6, 7, 6);
    theHost.Execute("click 6 6");
    string theScreen = theHost.Execute("click 7 6");
    // The rest of the dead board has no pair to join, so removing the made pair ends in a dead
    // end.
    Assert.Equal("dead end", Line(theScreen, "result"));
    Assert.Equal("Cell Remove Deadend", Line(theScreen, "sounds"));

    theHost = Start(DeadBoard());
    MakePair(theHost, 1, 1, 2, 1);
    // Starting at i = 2 keeps only (1,1) and (2,1), so removing them clears the board.
    for (int i = 2; i < 144; i++) {
      theHost.Cell(i % 12 + 1, i / 12 + 1).SetPresent(false);
    }
    theHost.Execute("click 1 1");
    theScreen = theHost.Execute("click 2 1");
    Assert.Equal("clear", Line(theScreen, "result"));
    Assert.Equal("Cell Remove Clear", Line(theScreen, "sounds"));
    theHost.Execute("press QuitButton");
    // After a clear, quitting saves "*" instead of a board.
    Assert.Contains("UserPrefs_SaveGame=*", File.ReadAllLines(itsPrefsPath));
  }

  [Fact]
  public void UndoRedoButtonsAndWheelStepThroughTheRemovedPairs()
  {
    GameHost theHost = Start(DeadBoard());
    MakePair(theHost, 6, 6, 7, 6);
    MakePair(theHost, 6, 9, 7, 9);
    theHost.Execute("click 6 6");
    theHost.Execute("click 7 6");
    theHost.Execute("click 6 9");
    string theScreen = theHost.Execute("click 7 9");
    // Undo buttons only appear once a pair has been removed; Redo buttons stay hidden until
    // something is undone.
    Assert.Equal("QuitButton HelpButton StartButton UndoButton UndoAllButton AudioButton WinSizeButton", Line(theScreen, "buttons"));

    theScreen = theHost.Execute("press UndoButton");
    Assert.Equal("Undo", Line(theScreen, "sounds"));
    // One undo puts back one pair: of the four removed cells, two stay empty.
    Assert.Equal(2, Board(theScreen).Count(theCode => theCode == '.'));
    Assert.Equal("QuitButton HelpButton StartButton UndoButton UndoAllButton RedoButton RedoAllButton AudioButton WinSizeButton", Line(theScreen, "buttons"));

    theScreen = theHost.Execute("press UndoAllButton");
    Assert.DoesNotContain('.', Board(theScreen));
    Assert.Equal("QuitButton HelpButton StartButton RedoButton RedoAllButton AudioButton WinSizeButton", Line(theScreen, "buttons"));
    // The wheel steps back through the same history, and at its start plays "Stop" instead of
    // undoing.
    Assert.Equal("Stop", Line(theHost.Execute("wheel -1"), "sounds"));

    theScreen = theHost.Execute("wheel 1");
    Assert.Equal("Redo", Line(theScreen, "sounds"));
    Assert.Equal(2, Board(theScreen).Count(theCode => theCode == '.'));

    theScreen = theHost.Execute("press RedoAllButton");
    Assert.Equal(4, Board(theScreen).Count(theCode => theCode == '.'));
    // A button that isn't shown can't be pressed: the whole reply is this single line and nothing
    // changes.
    Assert.Equal("RedoButton can't be pressed\n", theHost.Execute("press RedoButton"));
    Assert.Equal("Stop", Line(theHost.Execute("wheel 1"), "sounds"));
    // Wheel -1 undoes one pair just as the Undo button does.
    Assert.Equal(2, Board(theHost.Execute("wheel -1")).Count(theCode => theCode == '.'));
  }

  [Fact]
  public void QuitSavesThePuzzleAndTheNextStartResumesIt()
  {
    GameHost theHost = Start();
    string theBoard = Board(theHost.Opening);
    theHost.Execute("press QuitButton");
    Assert.Contains("UserPrefs_SaveGame=" + theBoard, File.ReadAllLines(itsPrefsPath));
    // The second Start reads the same prefs file, so it resumes the board the quit wrote.
    Assert.Equal(theBoard, Board(Start().Opening));

    // One save is a cell short; in the other the first face '0' becomes '1', leaving three of one
    // face and five of another.
    foreach (string theBadSave in new[] { DeadBoard().Substring(1), "1" + DeadBoard().Substring(1) }) {
      string theResumed = Board(Start(theBadSave).Opening);
      // Both are rejected, and a fresh deal of four of each face replaces them.
      Assert.NotEqual(DeadBoard(), theResumed);
      Assert.Equal(Enumerable.Repeat(4, 36), theResumed.GroupBy(theCode => theCode).Select(theGroup => theGroup.Count()));
    }
  }

  [Fact]
  public void QuitClosesTheBoardFadesOutAndEnds()
  {
    GameHost theHost = Start();
    string theScreen = theHost.Execute("press QuitButton");
    Assert.True(theHost.HasEnded);
    Assert.Null(Line(theScreen, "buttons"));
    // Quitting empties every cell and hides the buttons.
    Assert.Equal(new string('.', 144), Board(theScreen));
    Assert.Equal(1f, theHost.Find("Fader").GetComponent<Image>().color.a);
  }

  [Fact]
  public void HelpOpensTurnsPagesAndCloses()
  {
    GameHost theHost = Start();
    string theScreen = theHost.Execute("press HelpButton");
    Assert.Equal("help page 1", Line(theScreen, "panel"));
    // The current page's own button is not offered, only the others and Close.
    Assert.Equal("PageButton2 PageButton3 PageButton4 CloseButton", Line(theScreen, "buttons"));
    Assert.Equal(0.33333f, theHost.Find("Fader").GetComponent<Image>().color.g);
    Assert.Equal("help page 3", Line(theHost.Execute("press PageButton3"), "panel"));
    Assert.Equal("help page 1", Line(theHost.Execute("press PageButton1"), "panel"));
    theScreen = theHost.Execute("press CloseButton");
    Assert.Null(Line(theScreen, "panel"));
    // Closing the panel brings back the same main buttons as at the opening.
    Assert.Equal("QuitButton HelpButton StartButton AudioButton WinSizeButton", Line(theScreen, "buttons"));
  }

  [Fact]
  public void VolumeSliderPlaysTheLoopSetsAndSavesTheVolume()
  {
    GameHost theHost = Start();
    Assert.Equal("audio", Line(theHost.Execute("press AudioButton"), "panel"));
    string theScreen = theHost.Execute("slide 500");
    Assert.Equal("AudioTest", Line(theScreen, "sounds"));
    Assert.Equal("50", Line(theScreen, "volume"));
    // Slider 500 shows as volume 50 and gives a listener volume of (sqrt(101) - 1) / 100, about
    // 0.0905, checked to four places.
    Assert.Equal((Math.Pow(101, 0.5) - 1) / 100, AudioListener.volume, 4);
    Assert.False(theHost.Find("Setting").GetComponent<AudioSource>().isPlaying);
    // The raw slider value is saved, and the next Start shows it again as 50.
    Assert.Contains("UserPrefs_AudioVolume=500", File.ReadAllLines(itsPrefsPath));
    Assert.Null(Line(theHost.Execute("press CloseButtonA"), "panel"));
    Assert.Equal("50", Line(Start().Opening, "volume"));
  }

  [Fact]
  public void WindowSizeToggleSetsTheScreenSize()
  {
    GameHost theHost = Start();
    Assert.Equal("window size", Line(theHost.Execute("press WinSizeButton"), "panel"));
    Assert.Equal("1920x1080", Line(theHost.Execute("press Size1920x1080"), "window"));
    // The size toggles act as a group: choosing one turns the other off.
    Assert.False(theHost.Find("Size1280x720").GetComponent<Toggle>().isOn);
    Assert.Equal("1280x720", Line(theHost.Execute("press Size1280x720"), "window"));
    Assert.Null(Line(theHost.Execute("press CloseButtonW"), "panel"));
  }

  [Fact]
  public void FaceSetIsCutFromTheChosenTextureFromTheNextBoardOn()
  {
    GameHost theHost = Start();
    Func<Texture2D> theFaceTexture = () => theHost.Cell(1, 1).transform.Find("CellDisp/CellFace").GetComponent<SpriteRenderer>().sprite.texture;
    Texture2D theFirst = theFaceTexture();
    try {
      theHost.Execute("face 0");
      // The board already dealt keeps its sprites; a new face set only shows from the next board
      // on.
      Assert.Same(theFirst, theFaceTexture());
      theHost.Execute("press StartButton");
      Assert.NotSame(theFirst, theFaceTexture());
    }
    finally {
      // The face choice is static and would carry into later tests, so it is always set back.
      theHost.Execute("face 1");
    }
  }

  /// <summary>
  /// On an empty board, puts two equal faces and the walls, searches from the first and gives the turns to the second plus one (9: no path).
  /// </summary>
  private static int PathLevel(GameHost theHost, (int, int) theFrom, (int, int) theTo, params (int, int)[] theWalls)
  {
    for (int i = 0; i < 144; i++) {
      // Clears every cell first, so only the pieces placed here can block or join.
      theHost.Cell(i % 12 + 1, i / 12 + 1).SetPresent(false);
    }
    foreach ((int theX, int theY) in theWalls.Append(theFrom).Append(theTo)) {
      // Walls get face 1 and the endpoints face 0, so a wall can never be joined to them and only
      // blocks.
      theHost.Cell(theX, theY).SetValue(theWalls.Contains((theX, theY)) ? 1 : 0);
      theHost.Cell(theX, theY).SetPresent(true);
    }
    theHost.Cell(theFrom.Item1, theFrom.Item2).SearchPath();
    return theHost.Cell(theTo.Item1, theTo.Item2).RefPathLevel();
  }

  [Fact]
  public void PathJoinsWithAtMostTwoTurnsThroughEmptySquaresAndTheRing()
  {
    GameHost theHost = Start();
    Assert.Equal(1, PathLevel(theHost, (3, 3), (3, 8)));
    Assert.Equal(2, PathLevel(theHost, (3, 3), (8, 8)));
    Assert.Equal(3, PathLevel(theHost, (2, 2), (2, 6), (2, 4)));
    // Each endpoint is boxed on three sides: (2,2) can only leave leftward and (5,5) only upward,
    // and joining them through the ring would take three turns, more than allowed.
    Assert.Equal(9, PathLevel(theHost, (2, 2), (5, 5), (3, 2), (2, 3), (2, 1), (4, 5), (6, 5), (5, 4)));
    // The wall at (5,12) blocks the straight row and the walls below both ends block going down,
    // so the path runs up to the ring row, across and down: two turns, level 3.
    Assert.Equal(3, PathLevel(theHost, (2, 12), (10, 12), (5, 12), (2, 11), (10, 11)));
    // The path corners are listed from (2,12), each as y*14 + x on the 14-wide grid that includes
    // the ring: (2,12), (2,13), (10,13), (10,12).
    Assert.Equal(new[] { 12 * 14 + 2, 13 * 14 + 2, 13 * 14 + 10, 12 * 14 + 10 }, theHost.Cell(10, 12).RefPathWork());
  }
}
