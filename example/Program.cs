// The console example's start: dotnet run --project example [-- PREFS_FILE]
// Reads one command a line and prints the screen after each; ends at the end of input or when the game quits.
using System;

public static class Program
{
  public static void Main(string[] theArguments)
  {
    var theHost = new GameHost((0 < theArguments.Length) ? theArguments[0] : "game.prefs.txt");
    Console.Write(theHost.Opening);
    string theLine;
    while (!theHost.HasEnded && ((theLine = Console.ReadLine()) != null)) {
      Console.Write(theHost.Execute(theLine));
    }
  }
}
