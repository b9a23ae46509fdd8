// The start: does what the Unity player does with this game's scenes. It starts the stand-in engine,
// registers one builder per scene, loads the first scene and runs frames. Each line of standard input
// is typed into the dev console (DebugConsole.ProcessCommandInput; on with "-devconsole 1"), and the game
// runs on for "-lineframes N" frames (default 50, one second of game time) after it; the program ends at
// the end of input or when the game quits. A line "click NAME" is instead the user's click on the active UI
// button of that name or path (e.g. "click (Button) Host LAN"), sent as the EventSystem sends a pointer click.
using System;
using BraleDor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace Selsarex
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int lineFrames = 50;
            int i = Array.IndexOf(args, "-lineframes");
            if (i >= 0 && i + 1 < args.Length) lineFrames = int.Parse(args[i + 1]);

            Scenes.Register();
            Engine.Start();
            Engine.Frames(lineFrames);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.StartsWith("click ")) Click(line.Substring(6));
                else TypeLine(line);
                Engine.Frames(lineFrames);
            }
            if (!Engine.QuitRequested) Application.Quit();
            return Environment.ExitCode;
        }

        /// <summary>Clicks the active object of that name or path; without one, logs a warning.</summary>
        static void Click(string _button)
        {
            var target = GameObject.Find(_button);
            if (target == null) Debug.LogWarning($"No active object to click: {_button}");
            else ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Types a line into the dev console and presses Enter; an exception is logged, as Unity logs one thrown by a UI callback.</summary>
        static void TypeLine(string line)
        {
            try { DebugConsole.ProcessCommandInput(line); }
            catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
        }
    }
}
