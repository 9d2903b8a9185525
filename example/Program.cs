// Example host: does the engine's part. It builds MainScene, puts the name into the menu's name
// field, presses the difficulty button (StartGame), then plays frames from standard input.
// Each line: an optional count of frames, then the KeyCode names held during them ("30 UpArrow
// LeftControl", "E"); a blank line is one frame with no key. A frame is 0.02 s of game time.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] p_args)
    {
        int l_difficulty = p_args.Length > 0 ? int.Parse(p_args[0]) : 1;
        MainScene.Register();
        Engine.LoadScene("MainScene");
        var l_hud = MainScene.Hud;
        MainScene.PlayerName.text = p_args.Length > 1 ? p_args[1] : "";
        MainScene.GameManager.StartGame(l_difficulty);

        string l_line;
        while (MainScene.Builds == 1 && (l_line = Console.ReadLine()) != null)
        {
            string[] l_words = l_line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int l_count = l_words.Length > 0 && int.TryParse(l_words[0], out int l_n) ? l_n : 1;
            KeyCode[] l_keys = l_words.Where(w => !int.TryParse(w, out _)).Select(w => Enum.Parse<KeyCode>(w, true)).ToArray();
            for (int i = 0; i < l_count && MainScene.Builds == 1; i++) Engine.Frame(l_keys);
        }

        Console.WriteLine(MainScene.Builds > 1 ? "== Run ended, back at the menu. HUD of the run:" : "== HUD:");
        foreach (var l_text in l_hud) Console.WriteLine($"{l_text.name}: {l_text.text.Replace("\n", "\\n")}");
    }
}
