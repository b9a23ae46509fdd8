/*
 * Registers debug console commands through the Command attribute. They spawn and hold a utility,
 * give a utility to a player, discard the held utility, set the ending value and start the
 * delivery routine. Each public handler reads its arguments with CommandManager's TryParseNextArg
 * calls, in the order the arguments are expected, and validates them. On missing or bad input it
 * prints usage text from a local CommandInfo; otherwise it calls into GameLogic.Instance or static
 * state. The hold path runs as a fire-and-forget UniTask that waits one fixed update before using
 * the spawned utility.
 */
using BraleDor;
using Cysharp.Threading.Tasks;
using System;
using System.Linq;
using UnityEngine;
using XtraOps;
using static BraleDor.CommandManager;

public static class GameLogic_ConsoleCommands
{
    /// <summary>
    /// Has an empty body, so running this entry does nothing; only its attribute registers it.
    /// </summary>
    [Command("GameLogic_Solo", "CMD_HEADER")]
    static void CmdHeader()
    {
    }

    [Command("hold", "Spawn Utility and hold it.")]
    public static void ProcessCommand_SpawnHold()
    {
        var args = CommandManager.Args;

        // Parsing ignores case, so "foo" and "Foo" match alike, and a numeric string also parses
        // even when no member has that value; a missing argument short-circuits straight to the
        // error.
        if (
            CommandManager.TryParseNextArg_String(out string n_utilitytype) == false
            || Enum.TryParse(n_utilitytype, true, out UtilityType utilitytype) == false)
        {
            DebugConsole.LogError("\nERROR: Please provide a valid UtilityType!" +
                "\n*Correct usage: \"-give <UtilityType>\"");
            return;
        }

        // Forget discards the task, so the command returns at once and any exception is only seen
        // through the catch inside SpawnHold.
        SpawnHold(utilitytype).Forget();
    }

    private static async UniTask SpawnHold(UtilityType _utilitytype)
    {
        try
        {
            var utilityprefab =
                GameLogic.Instance.GetCurrentPlayerUtilityShelf()
                .GetUtilityPrefab(_utilitytype);
            var utilityInstance = FInitUtils.Instantiate(utilityprefab);
            DebugConsole.Log("Gave player GameObject: " + utilityInstance.name);

            // Waits one fixed update after instantiation before the Utility component is looked up
            // and used.
            await UniTask.WaitForFixedUpdate();

            // GetComponentInChildren searches the instance root as well as its children.
            var _utility = utilityInstance.GetComponentInChildren<Utility>();
            _utility.gameObject.SetActive(true);

            if (_utility != null)
            {
                _utility.Use();
            }
        }
        catch (Exception ex) { Debug.LogError($"{ex}"); }
    }

    [Command("give", "Spawn Utility in a player's locker.")]
    public static void ProcCmd_Give()
    {
        string CommandInfo()
        {
            string cmd = "give";
            TryGetCommandDesc(cmd, out string desc);
            return
                "<color=#ff5a5a>\"" + cmd + "\"</color>" +
                "\n - " +
                desc +
                "\n - Usage: " +
                "<color=#FFFFFF>" + cmd + " " + $"<player-number> <utility>" + "</color>" +
                "\n";
        }

        // With no arguments at all, only the usage text is printed and nothing is given.
        if (!CommandManager.AnyArgumentProvided())
        {
            DebugConsole.Log(CommandInfo());
            return;
        }
        
        #region -- TRY GET & VALIDATE ARGS --

        // Both arguments are read up front, and whether a second one exists picks the form: "give
        // Foo" targets the current-turn player, "give 2 Foo" targets player 2.
        bool valid = TryParseNextArg_String(out string fArg1);
        bool hasSecondArg =
            TryParseNextArg_String(out string fArg2);

        if (!valid)
        {
            DebugConsole.LogError("\nERROR: No player number or utility type provided!\n");
            DebugConsole.Log(CommandInfo());
            return;
        }

        #endregion

        // Only 1 argument provided so assume Arg1 is UtilityType and default target to local player
        if (!hasSecondArg)
        {
            if (
                Enum.TryParse(fArg1, true, out UtilityType utilitytype) == false
                )
            {
                DebugConsole.LogError("\nERROR: Invalid UtilityType!\n");
                DebugConsole.Log(CommandInfo());
                return;
            }

            // The current-turn player number is cast to byte to match the target parameter.
            GameLogic.Instance.TryGiveUtilityToPlayer(
                utilitytype,
                (byte)GameLogic.Instance.CurrentTurnPlayerNumber, out var outUtility);

            DebugConsole.Log($"Gave P{GameLogic.Instance.CurrentTurnPlayerNumber} utility: {utilitytype.ToString()}\n");

            return;
        }

        // Both args are provided. Arg1 is target player num and arg2 is UtilityType.
        if (
            Enum.TryParse(fArg2, true, out UtilityType utility) == false
            )
        {
            DebugConsole.LogError("\nERROR: Invalid UtilityType!\n");
            DebugConsole.Log(CommandInfo());
            return;
        }

        // The utility type is checked before the player number, so "give x Bad" reports an invalid
        // UtilityType even though x is also not a number.
        if (
            StrOps.TryParseInt(fArg1, out int playerNum) == false
            )
        {
            DebugConsole.LogError("\nERROR: Invalid Player Number!\n");
            DebugConsole.Log(CommandInfo());
            return;
        }


        // The int is cast to byte, so in C#'s default unchecked context 257 becomes 1 and -1
        // becomes 255.
        GameLogic.Instance.TryGiveUtilityToPlayer(
            utility,
            (byte)playerNum, out var _outUtility);

        DebugConsole.Log($"Gave P{playerNum} utility: {utility.ToString()}\n");
    }

    [Command("discard", "Discard held utility.")]
    public static void ProcessCommand_Discard()
    {
        // HeldUtility is static, so this checks the one held utility, not a per-player one.
        if (Utility.HeldUtility == null)
        {
            DebugConsole.Log("Not holding any Utility!");
            return;
        }

        // The type is logged before DiscardUtility runs, while the utility is still referenced as
        // held.
        DebugConsole.Log($"Discarded held utility: {Utility.HeldUtility.UtilityType}");
        Utility.HeldUtility.DiscardUtility();
    }

    /// <summary>
    /// Change gl_ending to change the title card type.
    /// </summary>
        [Command("gl_ending",
        "Change ending value to enforce a specific title screen.")]
    public static void ProcessCommand_EnforceEnding()
    {
        string CommandInfo()
        {
            string cmd = "gl_ending";
            TryGetCommandDesc(cmd, out string desc);
            // Shows the current Ending next to its default None and lists every Endings value,
            // each wrapped in its own color tag by the Join separator.
            return
                "<color=#ff5a5a>\"" + cmd + "\" = " +
                "\"" + GameLogic.Ending.ToString() + "\"" + "</color>" +
                " ( def. \"" + GameLogic.Endings.None.ToString() + "\" )" +
                "\n - " +
                desc +
                "\n - Usage: " +
                "<color=#FFFFFF>" + cmd + " " + "<ending-value>" + "</color>" +
                "\n - Endings: " +
                "[ <color=#b8d7a2>" + string.Join("</color>, <color=#b8d7a2>"
                , EnumOps.GetAllValues<GameLogic.Endings>()) + "</color>]" +
                "\n";
        }

        // Called without an argument, the command only prints usage, which includes the current
        // value, so it doubles as a query.
        if (TryParseNextArg_String(out string fArg1) == false)
        {
            DebugConsole.Log(CommandInfo());
            return;
        }

        if (
            Enum.TryParse(fArg1, true, out GameLogic.Endings parsedEnding) == false
            )
        {
            DebugConsole.LogError("\nERROR: Invalid ending value!\n");
            DebugConsole.Log(CommandInfo());
            return;
        }

        EnforceEnding(parsedEnding);
    }

    private static void EnforceEnding(GameLogic.Endings _ending)
    {
        try
        {
            // Ending is set before Instance is touched, so if the next line throws, the new Ending
            // stays in place and the exception is only logged.
            GameLogic.Ending = _ending;
            GameLogic.Instance.d_ForceEnding = GameLogic.Endings.None; // reset for next run
            DebugConsole.Log($"gl_ending set to: <color=#FFFFFF>{GameLogic.Ending.ToString()}</color>");
        }
        catch (Exception ex) { DebugConsole.LogError($"{ex}"); }
    }

    /// <summary>
    /// Call utility delivery routine.
    /// </summary>
    [Command("delivery",
        "Call utility delivery routine.")]
    public static void ProcCmd_Delivery()
    {
        string CommandInfo()
        {
            string cmd = "delivery";
            TryGetCommandDesc(cmd, out string desc);
            return
                "<color=#ff5a5a>\"" + cmd + "\"</color>" +
                "\n - " +
                desc +
                "\n - Usage: " +
                "<color=#FFFFFF>" + cmd + " " + $"<amount>" + "</color>" +
                "\n";
        }

        if (!CommandManager.AnyArgumentProvided())
        {
            DebugConsole.Log(CommandInfo());
            return;
        }

        #region -- TRY GET & VALIDATE ARGS --

        // Only a non-integer is rejected here; zero or negative amounts pass straight to the
        // delivery routine.
        if (CommandManager.TryParseNextArg_Int(out int amount) == false)
        {
            {
                DebugConsole.LogError("\nERROR: Invalid amount!\n");
                DebugConsole.Log(CommandInfo());
                return;
            }
        }

        #endregion


        // The log is written right after the routine is called and reports only the requested
        // amount, not any outcome.
        GameLogic.Instance.Cinematic_DeliverRandomUtility_Recursive(amount);
        DebugConsole.Log<GameLogic>(
            $"Calling delivery routine... (amount:{StrOps.Colored(amount)})\n");
    }
}
