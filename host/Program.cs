// The host: does the part of the Unity player that the game needs. Builds the scenes and prefabs, runs the engine
// loop, takes typed commands and prints the text screen after each.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The first argument, if any, names the first scene. The screen is printed once at start and
    /// again after each command that succeeds; a failing command prints its message and no screen.
    /// The loop ends on quit, at end of input, or when the game asks to quit.
    /// </summary>
    public static int Main(string[] args)
    {
        Scenes.registerAll();
        EngineLoop.loadFirstScene(args.Length > 0 ? args[0] : "SplashScene");
        Console.Write(EngineLoop.screen());
        string line;
        while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Everything from '#' on is dropped, so "run 5 # settle" runs 5 frames and a line
            // holding only a comment is skipped.
            int comment = line.IndexOf('#');
            if (comment >= 0) line = line.Substring(0, comment);
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            try
            {
                execute(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                continue;
            }
            Console.Write(EngineLoop.screen());
        }
        if (EngineLoop.quitRequested) Console.WriteLine("(the game quit)");
        return 0;
    }

    // Runs one command; input commands run the frame that sees them.
    public static void execute(string[] words)
    {
        switch (words[0])
        {
            case "run": EngineLoop.run(number(words, 1, 1)); break;
            case "wait": EngineLoop.wait(real(words, 1)); break;
            case "tap": EngineLoop.tap(real(words, 1), real(words, 2)); EngineLoop.run(1); break;
            case "touch": EngineLoop.touch(number(words, 1, 0), real(words, 2), real(words, 3)); EngineLoop.run(1); break;
            case "release": EngineLoop.release(number(words, 1, 0)); EngineLoop.run(1); break;
            // key NAME 3 holds NAME for 3 frames and runs those 3 frames; with no count it holds
            // and runs one.
            case "key":
                int frames = number(words, 2, 1);
                EngineLoop.key(words[1], frames);
                EngineLoop.run(frames);
                break;
            case "tilt": EngineLoop.tilt(real(words, 1)); EngineLoop.run(1); break;
            // ui passes null when no value follows the name.
            case "ui": EngineLoop.ui(words[1], words.Length > 2 ? words[2] : null); EngineLoop.run(1); break;
            case "screen": break;
            default: throw new ArgumentException("unknown command " + words[0] + " (run N, wait S, tap X Y, touch F X Y, release F, key NAME [FRAMES], tilt X, ui NAME [VALUE], screen, quit)");
        }
    }

    /// <summary>
    /// A missing word gives the fallback; a word that is not an integer throws, and Main reports it
    /// as an error.
    /// </summary>
    private static int number(string[] words, int index, int fallback)
    {
        return words.Length > index ? int.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
    }

    /// <summary>
    /// Unlike number, a missing word throws here, so tap, touch and tilt always need all their
    /// coordinates.
    /// </summary>
    private static float real(string[] words, int index)
    {
        if (words.Length <= index) throw new ArgumentException(words[0] + " needs more numbers");
        return float.Parse(words[index], CultureInfo.InvariantCulture);
    }
}
